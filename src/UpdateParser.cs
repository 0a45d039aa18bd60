/*
 * Extends EleParser, and through it PageParser, with only an empty constructor.
 */
namespace Spider
{
    /// <summary>
    /// 更新提取器
    /// </summary>
    public class UpdateParser : EleParser
    {
        public UpdateParser()
        {
         
        }
    }
}
