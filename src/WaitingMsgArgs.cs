/*
 * Event data carrying one URL, fixed in the constructor and exposed read-only through url, so
 * handlers cannot change it.
 */
using System;

namespace Spider
{
    /// <summary>
    /// 向UI层发送解析消息
    /// </summary>
    public class WaitingMsgArgs : EventArgs
    {
        #region 成员变量

        private string _url;
        public string url
        {
            get { return _url; }
        }
        private string _fileName;
        #endregion


        #region 构造函数


        /// <summary>
        /// 构造函数
        /// </summary>
        public WaitingMsgArgs(string url)
        {
            _url = url;
        }
        #endregion


    }
}
