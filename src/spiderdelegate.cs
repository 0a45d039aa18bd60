/*
 * Declares the spider's shared types: enums for worker kind and state, link storage mode,
 * information kind and page outcome. It also declares delegate signatures for worker, buffer,
 * task, link and file events, and the SpiderPlan schedule record.
 */
using System;

namespace Spider
{
    public enum WorkerType
    {
        instation,
        global,
        customize,
        nonSpiderWork
    }

    public enum WorkerState
    {
        waiting,
        downloading
    }

    public enum LinkSaveMode
    {
        file,
        database,
        none
    }

    public enum InfoType
    {
        page,
        link,
        file
    }

    public enum PageState
    {
        succeed,
        failed
    }

    public delegate void WorkerStateChandedHandler(Object sender);

    public delegate void WaitingEventHandler(Object sender);

    public delegate void BufferOverFlowEventHandler(BufferFlowEventArgs bufEventArg);   //处理缓冲区满的事件

    public delegate void WorkerStartEntry();

    public delegate void TaskCompleteEventHandler();

    public delegate void LinksExtractedEventHandler(Object sender);   //处理处理线程提取新页面中的链接

    public delegate void NewFileEventHandler(Object sender);

    /// <summary>
    /// Schedule settings carried as plain data: start and end times, week day, month day and date
    /// bounds as strings; plan kind, frequencies and id as integers. Nothing here checks or
    /// interprets them.
    /// </summary>
    public struct SpiderPlan
    {
        public string exeStartTime;
        public string exeEndTime;
        public string exeWeekDay;
        public string exeMonthDay;
        public string lastDateFrom;
        public string lastDateTo;
        public int planType;
        public int frequency;
        public int dayFrequency;
        public int weekFrequency;
        public int monthFrequency;
        public int planID;
    }
}
