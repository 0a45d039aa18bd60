/*
 * PageParser subclass whose only member is an empty constructor.
 */
namespace Spider
{
    /// <summary>
    /// 原始字符串提取器
    /// </summary>
    public class TextParser:PageParser
    {
        public TextParser()
        {

        }
    }
}
