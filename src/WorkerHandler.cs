namespace Spider
{
    /// <summary>
    /// 爬虫线程处理事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void WorkerEventHandler(object sender, WorkerEventArgs args);
}
