/*
 * PageParser subclass that adds only an empty parameterless constructor.
 */
namespace Spider
{
    /// <summary>
    /// 源代码提取器
    /// </summary>
    public class SourceParser:PageParser
    {
        public SourceParser()
        {

        }
    }
}
