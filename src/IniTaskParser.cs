namespace Spider
{
    /// <summary>
    /// Ini任务解析器
    /// </summary>
    public class IniTaskParser:TaskParser
    {
    }
}
