/*
 * Stores crawl results in SQL tables by subscribing to each imported SpiderWorker's events. Page
 * details are buffered and written to PageInfo once the buffer holds more than the set size.
 * Extracted links go to LinkList one row at a time when the save mode is database.
 * ImportSpiderWorker must precede Open, and SqlConn's shared connection must be open before events
 * fire, since SqlWriter writes through it.
 */
using System.Data.SqlClient;
using Spider.SqlWorker;

using System.Collections.Specialized;

namespace Spider
{
    public class Recorder
    {
        DBInformation _dbInfo;
        SpiderWorker[] _spiderWorkers;
        System.Collections.ArrayList _bufferList;
        /// <summary>
        /// Flush threshold: a batch is written once the count exceeds it, so with the default 2 the
        /// third buffered page writes all three.
        /// </summary>
        int _bufferSize;
        LinkSaveMode _saveMode;

        /// <summary>
        /// The constructor subscribes SaveToDB, which writes the batch and clears the buffer.
        /// </summary>
        BufferOverFlowEventHandler _bufferOverFlow;

        public event BufferOverFlowEventHandler bufferOverFlow
        {
            remove { _bufferOverFlow -= value; }
            add { _bufferOverFlow += value; }
        }

        public Recorder()
        {
            _bufferSize = 2;
            _bufferList = new System.Collections.ArrayList();
            _bufferOverFlow += new BufferOverFlowEventHandler(SaveToDB);
            _saveMode = LinkSaveMode.database;
        }

        public LinkSaveMode saveMode
        {
            get
            {
                return _saveMode;
            }
        }

        /// <summary>
        /// Opens the shared connection only when none is open; otherwise the given dbInfo is stored
        /// but the existing connection stays in use.
        /// </summary>
        public void ConnectDB(DBInformation dbInfo)
        {
            _dbInfo = dbInfo;

            if (!Spider.SqlWorker.SqlConn.connected)
            {
                Spider.SqlWorker.SqlConn.ConnectDB(_dbInfo);
            }
        }

        public void ImportSpiderWorker(params SpiderWorker[] workers)
        {
            _spiderWorkers = workers;
        }

        public void SetBufferSize(int n)
        {
            _bufferSize = n;
        }

        public void SetLinkSaveMode(LinkSaveMode mode)
        {
            _saveMode = mode;
        }

        /// <summary>
        /// Throws when ImportSpiderWorker was not called first; each call adds another pair of
        /// handlers to every worker.
        /// </summary>
        public void Open()
        {
            for (int i = 0; i < _spiderWorkers.Length; i++)
            {
                _spiderWorkers[i].stateChanged += new WorkerStateChandedHandler(SavePageInformation);
                _spiderWorkers[i].linksExtracted += new LinksExtractedEventHandler(SaveLinkInformation);
            }
        }

        public void Close()
        { 
        }

        /// <summary>
        /// In database mode, adds one LinkList row per link, with the page's URL as parent and
        /// UrlParser.GetFileName as the local position; file and none modes record nothing, and a
        /// false result from WriteItems is ignored.
        /// </summary>
        private void SaveLinkInformation(object sender)
        {
            SpiderWorker worker = (SpiderWorker)sender;

            switch (_saveMode)
            {
                case LinkSaveMode.database:
                    // Worker threads raise this concurrently, and SqlWriter keeps its adapter and
                    // data set in static fields, so writes are serialised here.
                    lock (this)
                    {
                        System.Collections.ArrayList links = worker.pageInfo.links;

                        for (int i = 0; i < links.Count; i++)
                        {
                            string parentLink = worker.pageInfo.url;
                            string url = (string)links[i];
                            string localPos = UrlParser.GetFileName(url);

                            NameValueCollection items = new NameValueCollection();
                            items.Add("url", url);
                            items.Add("parentLink", parentLink);
                            items.Add("localPos", localPos);

                            SqlWriter.WriteItems("LinkList", items);
                        }
                    }

                    break;
                case LinkSaveMode.file:
                    break;
                case LinkSaveMode.none:
                    break;
            }
        }

        private void SavePageInformation(object sender)
        {
            SpiderWorker worker = (SpiderWorker)sender;
            // Only state changes into waiting add a row; other states are ignored.
            if (worker.state == WorkerState.waiting)
            {
                lock (this)
                {
                    NameValueCollection items = new NameValueCollection();

                    string column = "url";
                    string value = worker.pageInfo.url;
                    items.Add(column, value);

                    column = "savePos";
                    value = worker.pageInfo.localPos;
                    items.Add(column, value);

                    column = "title";
                    value = worker.pageInfo.title;
                    items.Add(column, value);

                    column = "updateDate";
                    value = worker.pageInfo.updateDate;
                    items.Add(column, value);

                    _bufferList.Add(items);

                    // Flushed under the same lock, so that one thread at a time writes the buffer.
                    if (_bufferList.Count > _bufferSize)
                    {
                        BufferFlowEventArgs e = new BufferFlowEventArgs();

                        e.list = _bufferList;
                        e.tableName = "PageInfo";

                        if (_bufferOverFlow != null)
                        {
                            _bufferOverFlow.Invoke(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs inside SavePageInformation's lock, writes every buffered row to the given table
        /// while ignoring each result, then clears the list, which is the recorder's own buffer
        /// rather than a copy.
        /// </summary>
        private void SaveToDB(BufferFlowEventArgs e)
        {
            for (int i = 0; i < e.list.Count; i++)
            {
                NameValueCollection itemsToAdd = (NameValueCollection)e.list[i];

                SqlWriter.WriteItems(e.tableName, itemsToAdd);
            }

            e.list.Clear();
        }
    }
}
