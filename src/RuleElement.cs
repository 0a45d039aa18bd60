/*
 * Holds one extraction rule as two free-form strings, tag and content, both writable and null
 * until a caller sets them.
 */
namespace Spider
{
    /// <summary>
    /// 提取规则单元列类
    /// </summary>
    public class RuleElement
    {
        private string _tag;
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        private string _content;
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }

        public RuleElement()
        {
        }
    }
}
