namespace Spider
{
    /// <summary>
    /// 爬虫线程状态
    /// </summary>
    public enum WorkerThreadState
    {
        /// <summary>
        /// 链接
        /// </summary>
        connecting,
        /// <summary>
        /// 保存
        /// </summary>
        saving,
        /// <summary>
        /// Members take implicit values in declaration order. Inserting or reordering members
        /// shifts every later value, which matters to anything that stores or compares the numbers.
        /// </summary>
        initializing,
        /// <summary>
        /// 下载
        /// </summary>
        downloading,
        /// <summary>
        /// 等待
        /// </summary>
        waiting,
        /// <summary>
        /// 解析
        /// </summary>
        parsing,
        /// <summary>
        /// 正在下载页面
        /// </summary>
        savingPage,
        /// <summary>
        /// 正在保存文件
        /// </summary>
        savingFiles,
        /// <summary>
        /// 结束
        /// </summary>
        finished,
        /// <summary>
        /// 失败
        /// </summary>
        failed
    }
}
