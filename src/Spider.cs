namespace Spider {
    /// <summary>
    /// 刷新进度.
    /// </summary>
    /// <param name="sender">The sender.</param>
    public delegate void RefreshHandler(object sender);

    /// <summary>
    /// 下载数据.
    /// </summary>
    /// <param name="sender">The sender.</param>
    public delegate void DownloadData(object sender);

    /// <summary>
    /// 解析数据.
    /// </summary>
    /// <param name="sender">The sender.</param>
    public delegate void ParsingData(object sender);
}
