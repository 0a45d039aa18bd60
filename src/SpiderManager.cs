/*
 * Runs SpiderWorker objects on their own threads, feeding them URLs from a LinkManager. Each
 * worker that gets a first URL starts Run on a new thread. When it raises waitingBegin,
 * WorkerWaiting gives it the next URL and calls Run again from inside the handler, so the chain
 * deepens by one call per page until the queue is empty or Stop has been called. Global mode also
 * feeds each worker's extracted links back into the LinkManager. ImportWorkers, ImportLinkManager
 * and SetTaskType must precede Excutask.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Spider
{
    /// <summary>
    /// Carries the buffered rows and the target table from Recorder to its bufferOverFlow handlers.
    /// </summary>
    public class BufferFlowEventArgs : EventArgs
    {
        public System.Collections.ArrayList list;
        public string tableName;
    }

    public class SpiderManager
    {
        WorkerType _taskType;
        /// <summary>
        /// Indexed like _workers; an entry stays null when the queue was empty for that worker.
        /// </summary>
        Thread[] _thread;
        SpiderWorker[] _workers;
        LinkManager _linkManager;
        Recorder _recorder;

        TaskCompleteEventHandler _taskComplete;
        public event TaskCompleteEventHandler taskComplete
        {
            remove { _taskComplete -= value; }
            add { _taskComplete += value; }
        }

        bool _recordDownloadLog;
        /// <summary>
        /// Written by Stop and read by worker threads in WorkerWaiting, so volatile keeps the write
        /// visible without a lock.
        /// </summary>
        volatile bool _stopped;

        public SpiderManager()
        {
            _recordDownloadLog = true;
        }

        private void ExcecuteCustomizedWork()
        {
            _thread = new Thread[_workers.Length];

            for (int threadInd = 0; threadInd < _workers.Length; threadInd ++)
            {
                _workers[threadInd].waitingBegin += new WaitingEventHandler(WorkerWaiting);

                _workers[threadInd].SetWorkerType(WorkerType.customize);

                // The name "thread" plus the index is parsed back in WorkerWaiting to find this
                // worker's Thread, so the prefix must stay six characters long.
                _workers[threadInd].SetThreadName("thread" + threadInd.ToString());

                if (_linkManager.urls.Count != 0)
                {
                    _workers[threadInd].GetAUrl(_linkManager.OutputALink());

                    _thread[threadInd] = new Thread(new ThreadStart(_workers[threadInd].Run));

                    _thread[threadInd].Name = _workers[threadInd].threadName;

                    _thread[threadInd].Start();
                }
            }
        }

        /// <summary>
        /// With URLs left, hands the worker the next one and runs it; with none, suspends that
        /// worker's thread.
        /// </summary>
        private void WorkerWaiting(object sender)
        {
            SpiderWorker worker = (SpiderWorker)sender;

            // After Stop the worker is given no next page, so its chain ends with the page in hand.
            if (_stopped) return;

            if (_linkManager.urls.Count != 0)
            {
                string targetUrl = _linkManager.OutputALink();
                worker.GetAUrl(targetUrl);
                worker.Run();
            }
            else
            {
                try
                {
                    // Strips the "thread" prefix, so thread3 gives 3, the index into _thread; a
                    // parse or index failure is ignored and the thread is left running.
                    string indexStr = worker.threadName.Remove(0, 6);
                    int inde = Convert.ToInt32(indexStr, 10);
                    _thread[inde].Suspend();
                }
                catch
                {
                }
            }
        }

        private void ExecuteGlobalWork()
        {
            _thread = new Thread[_workers.Length];

            for (int threadInd = 0; threadInd < _workers.Length; threadInd++)
            {
                _workers[threadInd].waitingBegin += new WaitingEventHandler(WorkerWaiting);

                // Only global mode subscribes this; customize mode does not add extracted links to
                // the queue here.
                _workers[threadInd].linksExtracted += new LinksExtractedEventHandler(ImportExtractedLinks);

                _workers[threadInd].SetWorkerType(WorkerType.global);

                if (_linkManager.urls.Count != 0)
                {
                    _workers[threadInd].GetAUrl(_linkManager.OutputALink());

                    _workers[threadInd].SetThreadName("thread" + threadInd.ToString());

                    Thread thread = new Thread(new ThreadStart(_workers[threadInd].Run));
                    _thread[threadInd] = thread;

                    thread.Name = _workers[threadInd].threadName;

                    thread.Start();
                }
            }
        }

        private void ImportExtractedLinks(object sender)
        {
            SpiderWorker worker = (SpiderWorker)sender;
            _linkManager.ImportLinks(worker.pageInfo.links);
        }

        public void SetTaskType(WorkerType type)
        {
            _taskType = type;
        }

        public void ImportWorkers(params SpiderWorker[] workers)
        {
            _workers = workers;
        }

        public void ImportLinkManager(LinkManager linkManager)
        {
            _linkManager = linkManager;
        }

        /// <summary>
        /// Threads start before the Recorder subscribes, so events raised before Open runs are not
        /// recorded; an unknown task type starts nothing.
        /// </summary>
        public void Excutask()
        {
            switch (_taskType)
            {
                case WorkerType.customize:
                    ExcecuteCustomizedWork();
                    break;
                case WorkerType.global:
                    ExecuteGlobalWork();
                    break;
            }

            if (_recordDownloadLog)
            {
                _recorder = new Recorder();
                // Rows are written in batches of 11, once the buffer exceeds 10.
                _recorder.SetBufferSize(10);
                _recorder.ImportSpiderWorker(_workers);
                _recorder.Open();
            }

        }

        public void RecordDownloadLog(bool record)
        {
            _recordDownloadLog = record;
        }

        /// <summary>
        /// Suspends every started thread; does nothing before Excutask.
        /// </summary>
        public void Pause()
        {
            if (_thread == null) return;

            for (int i = 0; i < _thread.Length; i++)
            {
                if (_thread[i] != null) _thread[i].Suspend();
            }
        }

        /// <summary>
        /// The flag is set before the aborts, so a worker that reaches WorkerWaiting in between
        /// takes no new URL.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            if (_thread == null) return;

            for (int i = 0; i < _thread.Length; i++)
            {
                if (_thread[i] != null) _thread[i].Abort();
            }
        }
    }
}
