namespace Spider
{
    /// <summary>
    /// 爬虫下载过程的异常处理事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void WrongMsgHandler(object sender, WrongMsgArgs args);
}
