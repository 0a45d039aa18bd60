/*
 * Holds the plain records that carry task, page, link and file details between the crawler's
 * parts, a set of static URL helpers, and a queue of links to crawl. The URL helpers form a chain.
 * ProcessURL turns a link found in a page into an absolute URL, and GetFileName turns an absolute
 * URL into a relative local path. ExtNameLink gives folder-like paths an index.htm name, and
 * GetSavePos combines these with GetFilePath to write a link's path relative to the page that
 * refers to it. LinkManager keeps a pending list and a handed-out list, so a URL imported again
 * after OutputALink returned it is not queued twice.
 */
using System;
using System.Collections;


namespace Spider
{
	// task information
	public class TaskInformation
	{
		public string taskName;
		public string targetPos;
		public string searchType;
		public string taskNote;
		public int taskID;
		public int listID;
		public int planID;
		public int threadNum;
		public int searchDepth;
		public string savePos;
		public string dbInfo;
		public string customizedFileName;
		/// <summary>
		/// Unlike StartPosList, nothing here creates this list, so it stays null until a caller
		/// assigns one.
		/// </summary>
		public ArrayList startUrls;
	}

	/// <summary>
	/// 爬行路线结构
	/// </summary>
	public class StartPosList
	{
		public ArrayList startUrls;
		public int listID;
		/// <summary>
		/// Starts with an empty list, so callers can add URLs without checking for null.
		/// </summary>
		public StartPosList()
		{
			startUrls = new ArrayList();
		}
	}

    /// <summary>
    /// save information
    /// </summary>
    public class DBInformation
    {
        // user informaiton
        private string _userName;
        private string _passWord;
        private string _dbName;

        // database server
        private string _serverName;
        /// <summary>
        /// The values are set only here and the properties only read them, so other connection
        /// details need a new object.
        /// </summary>
        public DBInformation(string server, string db, string user, string pwd)
        {
            _serverName = server;
            _dbName = db;
            _userName = user;
            _passWord = pwd;
        }

        public string serverName
        {
            get
            {
                return _serverName;
            }
        }

        public string dbName
        {
            get
            {
                return _dbName;
            }
        }

        public string userName
        {
            get
            {
                return _userName;
            }
        }

        public string passWord
        {
            get
            {
                return _passWord;
            }
        }
    }

    /// <summary>
    /// This data structure records page information
    /// </summary>
    public class PageInformation
    {
        // page information
        private string _url;
        private string _localPos;
        private string _title;
        private string _updateDate;
        private string _threadName;
        private string _dlCostTime;

        // the size of page
        private long _size;

        // links and srcs access in page
        private ArrayList _links;
        private ArrayList _srcs;

        // the state of page downloading
        private PageState _state;
        /// <summary>
        /// Leaves every field at its default: the strings and both lists null, size zero and state
        /// at the PageState default value.
        /// </summary>
        public PageInformation()
        {

        }

        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public string localPos
        {
            get
            {
                return _localPos;
            }
            set
            {
                _localPos = value;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string updateDate
        {
            get
            {
                return _updateDate;
            }
            set
            {
                _updateDate = value;
            }
        }

        public string dlCostTime
        {
            get
            {
                return _dlCostTime;
            }
            set
            {
                _dlCostTime = value;
            }
        }


        /// <summary>
        /// The setter stores the given list object itself; SpiderWorker assigns the HtmlPage's list
        /// here.
        /// </summary>
        public ArrayList links
        {
            get
            {
                return _links;
            }
            set
            {
                _links = value;
            }
        }

        public ArrayList srcs
        {
            get
            {
                return _srcs;
            }
            set
            {
                _srcs = value;
            }
        }

        public long size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public PageState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public string threadName
        {
            get
            {
                return _threadName;
            }
            set
            {
                _threadName = value;
            }
        }
    }

    /// <summary>
    /// DataStructure of link
    /// </summary>
    public class LinkInformation
    {
        // link 's url
        private string _url;

		// link's save path
		private string _localPos;
		
        // link's type
        private string _type;

		// level of the link
		private int _level;
		
        // link's parent
        private string _parentLink;

		// the name of thread executing this link
		private string _threadName;

        public LinkInformation()
        {
        }

        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
		
		/// <summary>
		/// Backed by _localPos, the link's save path, despite the different property name.
		/// </summary>
		public string localInformation
		{
			get
			{
				return _localPos;
			}
			set
			{
				_localPos = value;
			}
		}


        public string type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
		
		public int level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
			}
		}

        public string parentLink
        {
            get
            {
                return _parentLink;
            }
            set
            {
                _parentLink = value;
            }
        }

		public string threadName
		{
			get
			{
				return _threadName;
			}
			set
			{
				_threadName = value;
			}
		}
    }

    /// <summary>
    /// data structure of file except html format file
    /// it includes:
    ///             jpg format file
    ///             gif format file
    ///             animate format file
    ///             etc
    /// </summary>
    public class FileInformation
    {
        // file's url
        private string _url;

        // file's save path
        private string _savePos;

        // file's type
        private string _type;

        // file's parent link, whom contains this file
        private string _parentLink;

        // file's size
        private long _size;

        public FileInformation()
        {
        }

        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public string savePos
        {
            get
            {
                return _savePos;
            }
            set
            {
                _savePos = value;
            }
        }

        public long size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public string type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string parentLink
        {
            get
            {
                return _parentLink;
            }
            set
            {
                _parentLink = value;
            }
        }
    }

    /// <summary>
    /// UrlParser class
    /// use for processing url information
    /// </summary>
    public class UrlParser
    {
        public UrlParser()
        {
        }

        /// <summary>
        /// True when the name ends with one of the listed page endings or with '/', and also when
        /// its last segment holds a dot; the EndsWith checks are case-sensitive.
        /// </summary>
        public static bool IsHtmllLink(string filename)
        {
            if (filename.EndsWith(".html") || filename.EndsWith(".shtml") ||
                filename.EndsWith(".htm") || filename.EndsWith(".com") ||
                filename.EndsWith(".cgi") || filename.EndsWith(".asp") ||
                filename.EndsWith(".aspx") || filename.EndsWith(".txt") ||
                filename.EndsWith("/"))
                return true;

            if (filename.LastIndexOf('/') <= filename.LastIndexOf('.'))
                return true;

            return false;
        }

        /// <summary>
        /// Tests whether a URL, ignoring any query string, ends with a known non-page file
        /// extension; the empty string returns false before any split.
        /// </summary>
        public static bool IsFileFormat(string sURL)
        {
            if (sURL == "")//各种文件的类型,可以根据要求添加
                return false;
            // ".txt" is also in IsHtmllLink's list, so a text URL passes both tests.
            string[] sExts = new string[]
				{ 
					// picture
					".gif", ".jpg", ".jpeg", ".bmp", 
					".tif", ".tiff", ".xbm", ".fif",
					".png", ".jpe", ".psd", ".psp", 
					".wmf",
					
					// icons and cursors
					".ico", ".cur", ".ani",
					
					// animte
					".swf", ".avi", ".mov",
					".mpg", ".mpeg", ".fli",
					".flc", ".viv", ".mpe", 
					".wml", ".swf", ".rm",

                    // audio
                    ".mp3", ".mp2", ".wav", ".mid", 
					".au", ".aif", ".pcm", ".vox", 
					".riff", ".snd", ".midi", ".ram", 
					".aiff", 
					
                    // document
                    ".pdf", ".doc", ".txt", ".text", 
					".xls" 
				};

            sURL = Convert.ToString(sURL.Split('?').GetValue(0));
            foreach (string ext in sExts)
            {
                if (sURL.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // 对传入的URL进行检查，判断其是否是JSP,ASP,HTML,PHP中的一个
        //若是，返回true，否则返回false
        public static bool CheckFormat(string sURL)
        {
            // Besides JSP, ASP, HTML and PHP pages, the .pl and .cfm endings also count.
            string[] sExts = new string[] 
			{
				".html", ".php", ".asp", ".htm", 
				".jsp",	".shtml", ".php3", ".aspx", 
				".pl", ".cfm" 
			}; // 各种文件的格式
            sURL = Convert.ToString(sURL.Split('?').GetValue(0));// 有些URL后缀那里有问号，要先去除
            foreach (string ext in sExts)
            {
                if (sURL.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // 对传入的链接文件的名称要进行处理，使其最后存储成为统一的格式
        public static string ExtNameLink(string url)
        {
            string filename = url.Trim();

            // When the last '/' comes after the last '.', the final segment has no extension and
            // is treated as a folder: "a.com/news" and "a.com/news/" both become
            // "a.com/news/index.htm".
            if (filename.LastIndexOf('/') > filename.LastIndexOf('.'))
            {
                if (filename.EndsWith("/"))
                    filename += "index.htm";
                else
                {
                    filename += "/index.htm";
                }
            }
            else
            {
                // Here the final segment has a dot, or the string has no '/' at all. Names not
                // ending in one of these case-sensitive page endings get "/index.htm" appended, so
                // "a.com" becomes "a.com/index.htm" and "a.com/run.pl" becomes
                // "a.com/run.pl/index.htm".
                if (!(filename.EndsWith(".html") || filename.EndsWith(".php") ||
                    filename.EndsWith(".shtml") || filename.EndsWith(".htm") ||
                    filename.EndsWith(".cgi") || filename.EndsWith(".asp") ||
                    filename.EndsWith(".jsp") || filename.EndsWith(".aspx")))
                {
                    filename += "/index.htm";
                }
            }

            return filename;
        }

        /// <summary>
        /// Returns the folder part of a path: a trailing '/' marks a folder and is trimmed, and a
        /// last segment with a dot is taken as a file name and removed.
        /// </summary>
        public static string GetFilePath(string parentLink)
        {
            if (parentLink.EndsWith("/"))
            {
                // TrimEnd removes every trailing '/', so "a.com/x//" gives "a.com/x".
                return parentLink.TrimEnd('/');
            }
            else
            {
                // "a.com/news/today.htm" gives "a.com/news", while "a.com/news" is returned
                // unchanged because its last segment has no dot. A path whose only '/' is at index
                // 0, or that has none, also comes back as it is.
                if (parentLink.LastIndexOf('/') > 0 && 
                    parentLink.LastIndexOf('.') > parentLink.LastIndexOf('/'))
                {
                    return parentLink.Substring(0, parentLink.LastIndexOf('/'));
                }
            }

            return parentLink;
        }

        // save file name
        public static string SaveFileName(string fileName)
        {
            string fn = fileName;
            // Names already ending in .htm, .html, .shtm or .shtml are returned as they are. Of
            // the rest, only those ending in '/' change: "a.com/x/" becomes "a.com/x/index.htm",
            // while "a.com/x" stays.
            if (fn.EndsWith(".htm") || fn.EndsWith(".html") ||
                fn.EndsWith(".shtm") || fn.EndsWith(".shtml"))
            {

            }
            else
            {
                if (fn.EndsWith("/"))
                    fn += "index.htm";
            }

            return fn;
        }

        // get file type
        public static string GetFileType(string fileName)
        {
            string fileType = fileName;
            // Takes everything from the last '.' on, dot included: "a/b.tar.gz" gives ".gz" and a
            // name without a dot gives "". "a.com/x" gives ".com/x", because its last dot sits in
            // the host.
            int i = fileType.LastIndexOf('.');
            fileType = i < 0 ? "" : fileType.Substring(i, fileType.Length - i);
            return fileType;
        }

        public static string GetFileName(string url)
        {
            string s = url;
            int pos = s.LastIndexOf("http://");
            if (pos > 0)
                s = s.Remove(0, pos);
            s = s.Remove(0, 7);

            // keep only real path segments, so the local name stays below the save folder
            ArrayList segments = new ArrayList();
            // Splits on both slash kinds and joins with '/', so backslashes come out as '/'. Dot
            // segments are dropped, not resolved, so "a.com/x/../y.htm" becomes "a.com/x/y.htm".
            // Empty segments are kept.
            foreach (string segment in s.Split('/', '\\'))
            {
                if (segment != ".." && segment != ".")
                    segments.Add(segment);
            }
            s = String.Join("/", (string[])segments.ToArray(typeof(string)));

            // Removes leading slashes left when the text after the scheme began with '/'.
            while (s.StartsWith("/"))
                s = s.Remove(0, 1);

            string[] splits = new string[3]
                {
                    ":",
                    ";",
                    "?",
                };

            // These characters are deleted rather than replaced, so "a.com:8080/p.asp?id=1" ends
            // as "a.com8080/p.aspid=1".
            foreach (string split in splits)
            {
                s = s.Replace(split, "");
            }

            return s;
        }


        /// <summary>
        /// sInput is a link as found in a page and sURL is the URL of that page; the result is
        /// meant to be an absolute URL.
        /// </summary>
        public static string ProcessURL(string sInput, string sURL)
        {
            string sReturn = "";
            if (sInput.IndexOf("http://") < 0) // 有的URL不完整，要加前面的不完整部分
            {
                // a link from the root is joined to the page's host, any other to the page's folder
                int cut = sInput.StartsWith("/") ? sURL.IndexOf('/', 7) : sURL.LastIndexOf('/') + 1;
                if (cut > 7) sURL = sURL.Substring(0, cut);

                // The three branches join the page part and the link with exactly one '/' between
                // them.
                if (!sInput.StartsWith("/") && !sURL.EndsWith("/"))
                {
                    sReturn = sURL + "/" + sInput;
                }
                else if (sInput.StartsWith("/") && sURL.EndsWith("/"))
                {
                    sReturn = sURL.Substring(0, sURL.Length - 1) + sInput;
                }
                else
                {
                    sReturn = sURL + sInput;
                }
            }
            else
            {
                sReturn = sInput;
            }

            int end = sReturn.IndexOf(">");
            if (end != -1)
            {
                sReturn = sReturn.Substring(0, end);
            }

            // delete "'"
            sReturn = sReturn.Replace("'", "");

            // "../" and "./" steps are resolved, so that a page has one address however it is reached
            Uri resolved;
            if (sReturn.Contains("/.") && Uri.TryCreate(sReturn, UriKind.Absolute, out resolved))
                sReturn = resolved.AbsoluteUri;
            return sReturn;
        }

        /// <summary>
        /// Builds the path, relative to the saving page's file, by which that page refers to a
        /// link's local copy; pageFileName must be in the form GetFileName produces for the prefix
        /// test to match.
        /// </summary>
        public static string GetSavePos(LinkEle linkEle, string pageFileName)
        {
            string savePos;

            //get back ../ 
            string backDir = "";
            // One "../" per '/' in pageFileName: "a.com/news/today.htm" has two, giving "../../",
            // which climbs from the page's folder to the folder holding the host folders.
            for (int i=0; i<pageFileName.Split('/').Length-1; ++i)
                backDir += "../";

            string tempLink = UrlParser.GetFileName(linkEle.link);

            // extended name
            tempLink = UrlParser.ExtNameLink(tempLink);

            // only one file; a link in the page's folder, or below it, is written from that folder
            string filePath = UrlParser.GetFilePath(pageFileName) + "/";
            if (!tempLink.StartsWith(filePath))
            {
                savePos = backDir + tempLink;
            }
            else
            {
                savePos = tempLink.Substring(filePath.Length);
            }
            return savePos;
        }

        /// <summary>
        /// Same idea for resources, but the URL keeps its own name with no index.htm added, and
        /// filePath here has no trailing '/'.
        /// </summary>
        public static string GetSavePos(SrcEle srcEle, string pageFileName)
        {
            string savePos;
            string filePath = UrlParser.GetFilePath(pageFileName);

            string backDir = "";
            for (int i=0; i<pageFileName.Split('/').Length-1; ++i)
                backDir += "../";


            string tempSrc = UrlParser.GetFileName(srcEle.src);

            // only one file
            if (tempSrc.IndexOf(filePath) == -1)
            {
                savePos = backDir + tempSrc;
            }
            else
            {
                savePos = tempSrc;
                while (savePos.StartsWith(filePath))
                {
                    savePos = savePos.Replace(filePath, "");
                }

                // remove leading "/"
                while (savePos.StartsWith("/"))
                    savePos = savePos.Remove(0, 1);
            }
            return savePos;
        }
    }
    
    /// <summary>
    /// SrcEle, contained begining with src
    /// </summary>
    public class SrcEle
    {
        private string _src;
        private string _originSrc;

        public SrcEle()
        {

        }

        public string src
        {
            get
            {
                return _src;
            }
            set
            {
                _src = value;
            }
        }

        public string originSrc
        {
            get
            {
                return _originSrc;
            }
            set
            {
                _originSrc = value;
            }
        }
    }

    /// <summary>
    /// Same fields and properties as PageInformation, except threadName and dlCostTime.
    /// </summary>
    public class PageInfo
    {
        // page information
        private string _url;
        private string _localPos;
        private string _title;
        private string _updateDate;

        // the size of page
        private long _size;

        // links and srcs access in page
        private ArrayList _links;
        private ArrayList _srcs;

        // the state of page downloading
        private PageState _state;
        public PageInfo()
        {

        }

        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public string localPos
        {
            get
            {
                return _localPos;
            }
            set
            {
                _localPos = value;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string updateDate
        {
            get
            {
                return _updateDate;
            }
            set
            {
                _updateDate = value;
            }
        }

        public ArrayList links
        {
            get
            {
                return _links;
            }
            set
            {
                _links = value;
            }
        }

        public ArrayList srcs
        {
            get
            {
                return _srcs;
            }
            set
            {
                _srcs = value;
            }
        }

        public long size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public PageState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
    } 

    public class LinkManager
    {
        /// <summary>
        /// Links waiting to be handed out, in the order they were imported.
        /// </summary>
        private ArrayList _urls;
        /// <summary>
        /// Links already returned by OutputALink; ImportLinks checks this list so they are not
        /// queued again.
        /// </summary>
        private ArrayList _finishedUrls;
        private string _state;
        private bool _multiThreadOpen;

        public LinkManager()
        {
            _urls = new ArrayList();
            _finishedUrls = new ArrayList();
            _state = "free";
        }

        public ArrayList urls
        {
            get { return _urls; }
        }

        public bool multiThreadOpen
        {
            get
            {
                return _multiThreadOpen;
            }

            set
            {
                _multiThreadOpen = value;
            }
        }
        /// <summary>
        /// New links are added only if they are neither waiting in the queue nor handed out
        /// before. Null or empty input is ignored.
        /// </summary>
        public void ImportLinks(ArrayList linkList)
        {
            if (linkList == null) return;
            if (linkList.Count == 0) return;

            // Each item is checked against the queue as it grows, so duplicates within linkList
            // are added only once. Contains compares with Equals, so for strings the match is
            // exact and case-sensitive, and both scans are linear in the list sizes.
            for (int i = 0; i < linkList.Count; i++)
            {
                if (!_urls.Contains(linkList[i]) && !_finishedUrls.Contains(linkList[i]))
                {
                    _urls.Add(linkList[i]);
                }
            }
        }

        /// <summary>
        /// Hands out links in first-in, first-out order and moves each one from the queue to the
        /// finished ones. Returns null when the queue is empty.
        /// </summary>
        public string OutputALink()
        {
            if (_urls.Count > 0)
            {
                // The cast needs queued items to be strings, since ImportLinks queues whatever
                // objects it is given.
                string s = (string)_urls[0];
                _urls.RemoveAt(0);
                _finishedUrls.Add(s);
                return s;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies up to linkNum links from the front of the queue without removing them or marking
        /// them finished, so repeated calls return the same links. With 3 queued and linkNum 5, the
        /// else branch returns all 3; a zero or negative count gives an empty list.
        /// </summary>
        public ArrayList OutputLinks(int linkNum)
        {
            ArrayList linkList = new ArrayList();

            if (_urls.Count > linkNum)
            {
                for (int i = 0; i < linkNum; i++)
                {
                    linkList.Add(_urls[i]);
                }
            }
            else
            {
                for (int i = 0; i < _urls.Count; ++i)
                {
                    linkList.Add(_urls[i]);
                }
            }

            return linkList;
        }
    }
}
