/*
 * Sets up and starts a crawl. The caller chooses the thread count, start list, crawl type, save
 * folder and database. Run then moves into the save folder and gives the workers and a LinkManager
 * loaded with the start list to a new SpiderManager. Customize and global runs differ only in the
 * task type passed on; nonSpiderWork and instation start nothing. Pause and Stop forward to the
 * current manager and do nothing before a run.
 */
namespace Spider
{
    public class WebSpider
    {

        int _threadNum;
        string _savePos;
        SpiderWorker[] _spiderWorker;
        WorkerType _type;
        System.Collections.ArrayList _startList;
        LinkManager _linkManager;
        SpiderManager _manager;
        TaskInformation _taskInfo;
        SpiderPlan _spiderPlan;
        Recorder _recorder;
        DBInformation _dbInformation;
        bool _recordDownloadLog;
        /// <summary>
        /// Captured once, before Run first changes the current directory, so every run resolves
        /// save folders from the same starting folder.
        /// </summary>
        static readonly string _startFolder = System.Environment.CurrentDirectory;

        public SpiderWorker[] spiderWorker
        {
            get
            {
                return _spiderWorker;
            }
        }

        public bool recordDownloadLog
        {
            get
            {
                return _recordDownloadLog;
            }
            set
            {
                _recordDownloadLog = value;
            }
        }

        public LinkManager linkManager
        {
            get
            {
                return _linkManager;
            }
        }

        public int threadNum
        {
            get
            {
                return _threadNum;
            }
        }

        public string savePos
        {
            get
            {
                return _savePos;
            }
        }

        public WorkerType type
        {
            get
            {
                return _type;
            }
        }

        public Recorder recorder
        {
            get
            {
                return _recorder;
            }
        }

        public DBInformation dbInfomation
        {
            get
            {
                return _dbInformation;
            }
        }

        public System.Collections.ArrayList startList
        {
            get
            {
                return _startList;
            }
        }

        /// <summary>
        /// _threadNum starts at 1, but no workers exist until SetThreadNum is called, so a run
        /// without it uses ten.
        /// </summary>
        public WebSpider()
        {
            _threadNum = 1;
            _type = WorkerType.customize;
            _recorder = new Recorder();
            _recordDownloadLog = true;
        }

        public void ImportInformation(TaskInformation info, SpiderPlan plan)
        {
            _taskInfo = info;
            _spiderPlan = plan;
        }

        /// <summary>
        /// Replaces the workers with n new ones; n of 0 leaves an empty array, which a run then
        /// keeps instead of making ten, and a negative n throws.
        /// </summary>
        public void SetThreadNum(int n)
        {
            _threadNum = n;
            _spiderWorker = new SpiderWorker[_threadNum];
            for (int i = 0; i < _threadNum; i++)
            {
                _spiderWorker[i] = new SpiderWorker();
            }
        }

        public void SetStartList(System.Collections.ArrayList links)
        {
            _startList = links;
        }

        public void SetSpiderType(WorkerType type)
        {
            _type = type;
        }

        public void SetSavePos(string savePos)
        {
            _savePos = savePos;
        }

        /// <summary>
        /// Opens SqlConn's shared connection through a new DBInformation, replacing any current
        /// one; a failure is not reported.
        /// </summary>
        public void ConnectDB(string serverName, string dbName, string userName, string passWord)
        {
            _dbInformation = new DBInformation(serverName, dbName, userName, passWord);

            SqlWorker.SqlConn.ConnectDB(_dbInformation);
        }

        public void Run()
        {
            // Pages are saved relative to the current folder, so the crawl works in its save folder;
            // a relative one, or none, is taken from the folder the program started in.
            System.IO.Directory.SetCurrentDirectory(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(_startFolder, _savePos ?? "")).FullName);

            // Path.Combine keeps an absolute savePos as given, while a relative one such as pages
            // is placed under the start folder; CreateDirectory leaves an existing folder alone.
            switch (_type)
            {
                case WorkerType.nonSpiderWork:
                    break;
                case WorkerType.customize:
                    ExcuteCustomizedWork();
                    break;
                case WorkerType.global:
                    ExcuteGlobalWork();
                    break;
                case WorkerType.instation:
                    break;
            }
        }

        public void Pause()
        {
            if (_manager != null) _manager.Pause();
        }

        public void Stop()
        {
            if (_manager != null) _manager.Stop();
        }

        private void ExcuteCustomizedWork()
        {
            // Ten workers are made only when SetThreadNum was never called.
            if (_spiderWorker == null) SetThreadNum(10);

            _manager = new SpiderManager();
            _linkManager = new LinkManager();
            // Each run builds a fresh LinkManager, so the linkManager property points at the
            // latest run's queue.
            _linkManager.ImportLinks(_startList);

            _manager.ImportLinkManager(_linkManager);
            _manager.ImportWorkers(_spiderWorker);
            _manager.SetTaskType(WorkerType.customize);
            // Excutask returns once the threads are started; the crawl continues on those threads.
            _manager.Excutask();
        }

        private void ExcuteGlobalWork()
        {
            if (_spiderWorker == null) SetThreadNum(10);

            _manager = new SpiderManager();
            _linkManager = new LinkManager();

            _linkManager.ImportLinks(_startList);

            _manager.ImportLinkManager(_linkManager);
            _manager.ImportWorkers(_spiderWorker);
            _manager.SetTaskType(WorkerType.global);
            _manager.Excutask();

        }
    }
}
