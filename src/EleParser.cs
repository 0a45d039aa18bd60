/*
 * PageParser subclass with an empty constructor; UpdateParser builds on it.
 */
namespace Spider
{
    /// <summary>
    /// 正则表达式提取器
    /// </summary>
    public class EleParser:PageParser
    {
        public EleParser()
        {
      
        }
    }
}
