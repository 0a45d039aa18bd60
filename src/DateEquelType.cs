/*
 * Codes choosing how Earlier compares its strings: whole dates, or colon-separated time fields.
 */
namespace Spider
{
    /// <summary>
    /// 日期比较类型
    /// </summary>
    public class DateEquelType
    {
        public const int DATE = 1;
        public const int TIME = 2;
        public const int DATE_AND_TIME = 3;
    }
}
