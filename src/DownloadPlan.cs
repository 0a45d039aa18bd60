/*
 * Holds the settings of a download plan as strings plus a timer span, and can block until the
 * clock reaches a target. Start runs StartListen on a new thread. The waiting helpers re-read the
 * current date or time on each pass and loop while Earlier reports it is still before the target.
 * Earlier either parses whole dates or splits times on colons and compares the fields in turn
 * through SmallerThan, checking its SmallType codes by name. _currentDate and _currentTime are
 * instance fields rewritten by every wait, so waits running on one instance share them.
 */
using System;
using System.Timers;
using System.Threading;

namespace Spider
{
    /// <summary>
    /// 计划下载类，提供计划下载的功能
    /// </summary>
    public partial class DownloadPlan
    {
        #region 成员变量

        //声明时间到触发事件
        public event TimerMeetHandler onTimer_Meet;

        private PlanType _planType;
        /// <summary>
        /// 计划类型，枚举值，表明下载计划的类型
        /// </summary>
        public PlanType planType
        {
            get { return _planType; }
            set { _planType = value; }
        }

        private string _startDate;
        /// <summary>
        /// 计划定时下载的开始日期
        /// </summary>
        public string StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        private string _endDate;
        /// <summary>
        /// 计划定时下载的最后日期
        /// </summary>
        public string endDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
        private string _startTime;
        /// <summary>
        /// 计划定时下载的开始时间
        /// </summary>
        public string startTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        private string _endTime;
        /// <summary>
        /// 计划定时下载的最后时间
        /// </summary>
        public string endTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }
        private string _frequency;
        /// <summary>
        /// 下载任务的频率类型：day,week,month
        /// </summary>
        public string frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
        private string _dayFrequency;
        /// <summary>
        /// 天的频率
        /// </summary>
        public string dayFrequency
        {
            get { return _dayFrequency; }
            set { _dayFrequency = value; }
        }
        private string _weekFrequency;
        /// <summary>
        /// 周的频率
        /// </summary>
        public string weekFrquency
        {
            get { return _weekFrequency; }
            set { _weekFrequency = value; }
        }
        private string _monthFrequency;
        /// <summary>
        /// 月的频率
        /// </summary>
        public string monthFrequency
        {
            get { return _monthFrequency; }
            set { _monthFrequency = value; }
        }
        private string _lastDateFrom;
        /// <summary>
        /// 最后日期
        /// </summary>
        public string lastDateFrom
        {
            get { return _lastDateFrom; }
            set { _lastDateFrom = value; }
        }
        private string _lastDateTo;
        /// <summary>
        /// 上一次下载的日期
        /// </summary>
        public string lastDateTo
        {
            get { return _lastDateTo; }
            set { _lastDateTo = value; }
        }

        //计时器
        private System.Timers.Timer _timer;

        /// <summary>
        /// _currentTime receives long-time text with seconds and _currentDate short-date text, each
        /// rewritten on every pass of WaitingUntil.
        /// </summary>
        private string _currentTime;
        /// <summary>
        /// 当前的时间
        /// </summary>
        private string _currentDate;

        private System.TimeSpan _span;
        /// <summary>
        /// 附加上的计时
        /// </summary>
        public System.TimeSpan span
        {
            get { return _span; }
            set { _span = value; }
        }

        #endregion
        #region 成员函数

        //后台线程开始监听
        private System.Threading.Thread _timeThread;

        /// <summary>
        /// 相对于当前时间达到一定的时间，执行这个函数
        /// </summary>
        /// <param name="span">当计时器达到当前增加span时执行OnTimerMeet事件</param>
        private void WaitingUntilPast(System.TimeSpan span)
        {
            // Example: at 14:05:40 with a span of 10 minutes, p is 14:15:40; the short time text
            // drops the seconds (hh:mm under a 24-hour culture), so the wait ends at 14:15:00, up
            // to a minute before now plus span.
            DateTime p = DateTime.Now + span;
            String time = p.ToShortTimeString();
            WaitingUntil(time, DateEquelType.DATE_AND_TIME);
        }

        /// <summary>
        /// 与传入的date日期值进行比较，一直到time时间，然后执行OnTimerMeet事件
        /// </summary>
        /// <param name="time">时间为hh:mm格式</param>
        private void WaitingUntil(string time, int type)
        {
            // A type that matches no case falls out of the switch, so the method returns at once
            // without waiting.
            switch (type)
            {
                case DateEquelType.DATE:
                    _currentDate = System.DateTime.Now.ToShortDateString();
                    // Re-reads the clock on every pass with no pause or timeout, holding the
                    // calling thread until the current date is no longer before the target; a
                    // target DateTime.Parse cannot read throws out of this method.
                    while (Earlier(_currentDate, time, DateEquelType.DATE))
                    {
                        _currentDate = System.DateTime.Now.ToShortDateString();
                    }
                    break;
                case DateEquelType.TIME:
                    // Long time text carries seconds, e.g. 14:05:30, while an hh:mm target has two
                    // fields, so only hours and minutes decide the result.
                    _currentTime = System.DateTime.Now.ToLongTimeString();
                    while (Earlier(_currentTime, time, DateEquelType.TIME))
                    {
                        _currentTime = System.DateTime.Now.ToLongTimeString();
                    }
                    break;
                case DateEquelType.DATE_AND_TIME:
                    _currentTime = System.DateTime.Now.ToLongTimeString();
                    // Same loop and strings as the TIME case, so the two types behave identically
                    // here.
                    while (Earlier(_currentTime, time, DateEquelType.DATE_AND_TIME))
                    {
                        _currentTime = System.DateTime.Now.ToLongTimeString();
                    }
                    break;
            }

        }

        /// <summary>
        /// 判断传入的两个参数
        /// </summary>
        /// <param name="time1">时间为hh:mm格式</param>
        /// <param name="time2">时间为hh:mm格式</param>
        /// <returns></returns>
        private bool Earlier(string time1, string time2, int type)
        {
            // DATE compares whole parsed values; every other type falls through to the
            // field-by-field path, which DATE_AND_TIME shares with TIME, since WaitingUntilPast
            // keeps only the time of its target.
            if (type == DateEquelType.DATE)
            {
                DateTime d1 = DateTime.Parse(time1);
                DateTime d2 = DateTime.Parse(time2);
                // A target equal to today gives false, so a DATE wait ends on the target day
                // itself.
                if (d1 < d2)
                    return true;
                else
                    return false;
            }
            else
            {
                bool flag = false;
                if (type == DateEquelType.TIME || type == DateEquelType.DATE_AND_TIME)
                {
                    // Example: Earlier("14:05:30", "14:06", TIME) finds the hours equal, then 5 <
                    // 6, and returns true; at 14:06:00 both shared fields are equal, the loop runs
                    // out and flag stays false.
                    string[] time1s = time1.Split(':'), time2s = time2.Split(':');
                    // Loops over the fields that both have, so an hh:mm target is reached in its
                    // minute, whatever the seconds of time1.
                    for (int i = 0; i < time1s.Length && i < time2s.Length; i++)
                    {
                        // Each field must be integer text or Convert.ToInt32 throws
                        // FormatException; leading zeros are accepted, so 05 reads as 5.
                        int d1 = Convert.ToInt32(time1s[i]), d2 = Convert.ToInt32(time2s[i]);
                        int sr = SmallerThan(d1, d2);
                        if (sr == SmallType.LESS_THAN)
                        {
                            flag = true;//表明time1要比time2小
                            break;
                        }
                        else if (sr == SmallType.MORE_THAN)
                        {
                            flag = false;//表明time1要比time2大
                            break;
                        }
                    }
                }
                // Equal times, and any type other than DATE, TIME or DATE_AND_TIME, return false,
                // meaning "not earlier".
                return flag;
            }
        }

        /// <summary>
        /// 返回值类型较小值
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        private int SmallerThan(int d1, int d2)
        {
            // Callers compare the result with the SmallType names rather than by size, since
            // MORE_THAN is 0 and LESS_THAN is 1.
            if (d1 < d2)
                return SmallType.LESS_THAN;
            else if (d1 > d2)
                return SmallType.MORE_THAN;
            else
                return SmallType.EQUEL;
        }

        /// <summary>
        /// 开始计划，用于一次计划和多次计划
        /// </summary>
        public void Start()
        {
            // IsBackground keeps its default, so this is a foreground thread that keeps the
            // process alive until StartListen returns; each call starts another thread and
            // replaces the reference held in _timeThread.
            _timeThread = new Thread(new ThreadStart(StartListen));
            _timeThread.Start();
        }

       
        #endregion
    }
}
