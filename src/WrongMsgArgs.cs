/*
 * Carries one error text to WrongMsgHandler subscribers, fixed at construction and readable
 * through wrongMsg; TaskManager builds these texts as a Spider.TaskManager prefix plus details.
 */
using System;

namespace Spider
{
    /// <summary>
    /// 向UI层传送错误消息
    /// </summary>
    public class WrongMsgArgs : EventArgs
    {
        #region 成员变量

        private string _msg;
        /// <summary>
        /// 错误消息
        /// </summary>
        public string wrongMsg
        {
            get { return _msg; }
        }
        #endregion


        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public WrongMsgArgs(string wrongMsg)
        {
            _msg = wrongMsg;
        }
        #endregion
    }
}
