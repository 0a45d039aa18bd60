/*
 * Result codes SmallerThan returns when comparing two integer fields of a time.
 */
namespace Spider
{
    /// <summary>
    /// 返回大小的常量
    /// </summary>
    public class SmallType
    {
        public const int LESS_THAN = 1;
        public const int EQUEL = 2;
        public const int MORE_THAN = 0;
    }
}
