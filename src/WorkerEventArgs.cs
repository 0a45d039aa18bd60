/*
 * Event data for WorkerEventHandler carrying one URL, set at construction and read-only
 * afterwards.
 */
using System;

namespace Spider
{
    /// <summary>
    /// 改变UI菜单的状态
    /// </summary>
    public class WorkerEventArgs : EventArgs
    {
        private string _url;
        public WorkerEventArgs(string url)
        {
            _url = url;
        }
        public string url
        {
            get { return _url; }
        }
    }
}
