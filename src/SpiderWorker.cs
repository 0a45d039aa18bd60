/*
 * Downloads one page and reports its progress through events. GetAUrl must come before Run, since
 * it creates the HtmlPage that Run loads. Run marks the worker downloading, loads the page, copies
 * its links, sources, size, date, title and file name into pageInfo, raises linksExtracted for the
 * global worker type, and saves the page. Once loading starts, Run ends in the waiting state even
 * if a step throws, raises stateChanged and waitingBegin, and then drops pageInfo, so handlers
 * must read it while those events run.
 */
using System;
using System.Collections;

namespace Spider
{
	public class SpiderWorker
	{
		public SpiderWorker()
		{
			_pageInfo = new PageInformation();
			_mutitask = false;
			_type = WorkerType.global;
			_reportFileInfo = true;
		}
		
		#region Const

        public event WaitingEventHandler waitingBegin;

        public event WorkerStateChandedHandler stateChanged;

        public event LinksExtractedEventHandler linksExtracted;

        public event NewFileEventHandler newfileFound;
		
		#endregion 


		private HtmlPage _hPage;
	    private bool _mutitask;
		
        private ArrayList _urlList;

        private WorkerState _currentState;

        private string _url;
        private WorkerType _type;

        private PageInformation _pageInfo;
        private FileInformation _currentFileInfo;

		private bool _reportFileInfo;

		// the name of thread that is executing this object
		private string _threadName;

        public WorkerState state
        {
            get { return _currentState; }
        }

        public PageInformation pageInfo
        {
            get { return _pageInfo; }
        }

		public string threadName
		{
			get{ return _threadName;}
		}
		
		public WorkerType WorkerType
		{
			get{return _type;}
		}
		
		public FileInformation currentFileInfo
		{
			get{return _currentFileInfo;}
		}
		
        /// <summary>
        /// Copies the HtmlPage's current file details into _currentFileInfo, taking parentLink from
        /// the page URL, then raises newfileFound with this worker as sender.
        /// </summary>
        private void ReportNewFileFound(object sender)
        {
            _currentFileInfo.url = _hPage.currentFileInfo.url;
            _currentFileInfo.parentLink = _hPage.url;
            _currentFileInfo.savePos = _hPage.currentFileInfo.savePos;
            _currentFileInfo.type = _hPage.currentFileInfo.type;
            _currentFileInfo.size = _hPage.currentFileInfo.size;

            if(newfileFound != null)
                newfileFound(this);
        }
		
		public void GetAUrl(string url)
		{
			this._url = url;
            this._hPage = new HtmlPage(_url);
		}

        public void GetUrlList(ArrayList urls)
        {
            this._urlList = urls;
        }

		public void SetThreadName(string name)
		{
			this._threadName = name;
		}
		
		public void SetWorkerType(WorkerType type)
		{
			_type = type;
		}
		
		public void ReportFileInfo(bool report)
		{
			this._reportFileInfo = report;
		}

        public void Run()
        {            
			// A previous Run leaves _pageInfo null, so each run starts with a new record.
			if (_pageInfo == null)
				_pageInfo = new PageInformation();
			
			_currentState = WorkerState.downloading;

			// _pageInfo gets the URL, state and file name here only when a stateChanged listener
			// exists.
			if (stateChanged != null)
            {
                _pageInfo.url = _hPage.url;
                _pageInfo.state = _hPage.state;
                _pageInfo.localPos = _hPage.fileName;

                if (stateChanged != null)
                    stateChanged(this);
            }             
            
            if (!this._mutitask)
            {
                #region run
                // Any exception from loading, from a linksExtracted handler or from saving is
                // swallowed. Saving is skipped when an earlier step throws, and the finally block
                // still reports waiting.
                try
                {
                    // load document
                    _hPage.LoadDocument();
                
                    // get page information
                    _pageInfo.links = _hPage.linkList;
                    _pageInfo.srcs = _hPage.srcs;
                    _pageInfo.size = _hPage.size;
                    _pageInfo.updateDate = _hPage.updateDate;
                    _pageInfo.title = _hPage.title;
                    _pageInfo.localPos = _hPage.fileName;


					// Only the global type reports extracted links; customize and instation do
					// nothing at this step.
					switch(_type)
					{
						case(WorkerType.global):
							{
							// report found links
							if (linksExtracted != null)
							{
								linksExtracted(this);
							}
							}break;
						case(WorkerType.customize):
							break;
						case(WorkerType.instation):
							break;
						default:break;
					}
                    // save wholePage
                    _hPage.SaveWholePage();
                }
                catch
                {
                }
                finally
                {
                    // changed state
                    _currentState = WorkerState.waiting;
            
					if (stateChanged != null)
						stateChanged(this);

					// report a require link coming
					if (waitingBegin != null)
						waitingBegin(this);
            
                    // From here on the pageInfo property returns null until the next Run.
                    _pageInfo = null;
                }
                #endregion
            }
            else
            {
                // 多线程管理处理
            }
		}
	}
}
