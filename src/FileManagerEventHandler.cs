namespace Spider
{
    /// <summary>
    /// 保存一个待下载文件和文件名
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="msg"></param>
    public delegate void FileManagerEventHandler(object sender, string msg);
}
