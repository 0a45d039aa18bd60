namespace Spider
{
    /// <summary>
    /// 任务类型枚举类
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// Task scope values; the default value is instation.
        /// </summary>
        instation, global, customize
    }
    /// <summary>
    /// 爬虫状态枚举类
    /// </summary>
    public enum SpiderState
    {
        running,pause,stop
    }
}
