namespace Spider
{
    /// <summary>
    /// Db任务解析器
    /// </summary>
    public class DbTaskParser:TaskParser
    {
    }
}
