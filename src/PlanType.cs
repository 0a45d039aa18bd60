namespace Spider
{
    /// <summary>
    /// 计划类型
    /// </summary>
    public enum PlanType
    {
        /// <summary>
        /// 立即下载
        /// </summary>
        immediately,
        /// <summary>
        /// 计划下载
        /// </summary>
        once,
        /// <summary>
        /// 频繁下载
        /// </summary>
        frequently
    }
}
