namespace Spider
{
    /// <summary>
    /// 显示页面下载状态事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="msg"></param>
    public delegate void PageParserEventHandler(object sender, string msg);
}
