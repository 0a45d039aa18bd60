/*
 * Abstract base for task parsers. Private fields hold a manager factory, a spider manager, a time
 * manager and the task text, and the spider manager is exposed read-only. The classes after it are
 * empty.
 */
namespace Spider
{
    /// <summary>
    /// 解析器基类
    /// </summary>
    public abstract class TaskParser
    {
        private SpiderManagerFactory _smFactory;//爬虫任务管理器工厂
        private SpiderManager _sManager;//爬虫任务管理器
        private TimeManager _timeManager;//爬虫时间管理器
        private string _taskStr;//任务描述

        /// <summary>
        /// 获取爬虫任务管理器
        /// </summary>
        public SpiderManager sManager
        {
            // This getter is the only way to reach the manager, because the field is private even
            // to subclasses.
            get{ return _sManager;}
        
        }
        private void CreateSpiderManager()
        {

        }

        public void LoadTask(string taskStr)
        { }
        public void Parse()
        { }
    
    }
    //爬虫管理器工厂
    public class SpiderManagerFactory
    { }
    public class PageParser
    { }
    public class TimeManager
    { }
    public class TempLibManager
    { 
    }
}
