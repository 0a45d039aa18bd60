/*
 * Fetches one web page, extracts its href and src values and its title with regular expressions,
 * and saves it locally, either as fetched or with those references rewritten to local save
 * positions, then can download the referenced files. LoadDocument comes first. By default it reads
 * the response into _sourceCode and calls Parse, which sets the local file name, its folder and
 * the link and src lists that the save and download methods read. With useMsHtml set, HParser
 * fills links, images, title, date and text instead. SaveWholePage chains saving and downloading
 * and sets state. Relative local names resolve against the process's current directory.
 */
using System;
using System.Text;

using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;

namespace Spider
{
    public class HtmlPage
    {
        private NewFileEventHandler _findNewFile;

        public event NewFileEventHandler findNewFile
        {
            add { _findNewFile += value; }
            remove { _findNewFile -= value; }
        }

        string _url;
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

        string _title;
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

        /// <summary>
        /// SrcEle entries from FetchSrcs, each pairing a src value as written with its resolved
        /// URL; only values whose resolved URL UrlParser.IsFileFormat accepts are kept.
        /// </summary>
        ArrayList _srcs;
        public ArrayList srcs
        {
            get
            {
                return _srcs;
            }
        }

        string _text;
        public string text
        {
            get
            {
                return _text;
            }
        }

        string _fileName;
        public string fileName
        {
            get
            {
                return _fileName;
            }
        }

        string _sourceCode;
        public string sourceCode
        {
            get
            {
                return _sourceCode;
            }
            set
            {
                _sourceCode = value;
            }
        }
        
        string _updateDate;
        public string updateDate
        {
            get
            {
                return _updateDate;
            }
        }

        /// <summary>
        /// LinkEle entries from FetchLinks in document order; SaveAsNativePage rewrites them in
        /// that same order, and the field is null when no source was loaded.
        /// </summary>
        ArrayList _links;
        ArrayList _internalLinks;
        /// <summary>
        /// Resolved href URLs only: created once in the constructor and appended to on every Parse,
        /// or replaced outright by HParser's anchor list in the useMsHtml branch.
        /// </summary>
        ArrayList _linkList;
        ArrayList _imgList;
        bool _usemshtml;
        WebClient _wc;
        long _size;
        PageState _state;
        string _path;
        /// <summary>
        /// Describes the file DownloadFile last started; it is overwritten on each call, including
        /// calls that then return false.
        /// </summary>
        FileInformation _currentFileInfo;

        public ArrayList linkList
        {
            get
            {
                return _linkList;
            }
        }

        public ArrayList imgList
        {
            get
            {
                return _imgList;
            }
        }

        public ArrayList internalLinks
        {
            get
            {
                return _internalLinks;
            }
        }

        public bool useMsHtml
        {
            get
            {
                return _usemshtml;
            }
            set
            {
                _usemshtml = value;
            }
        }

        public string innerText
        {
            get
            {
                return _text;
            }
        }

        public long size
        {
            get
            {
                return _size;
            }
        }

        public PageState state
        {
            get
            {
                return _state;
            }
        }

        public FileInformation currentFileInfo
        {
            get
            {
                return _currentFileInfo;
            }
        }

        LinkEle _linkEle;
        SrcEle _srcEle;

        UrlParser _urlParser;
        HParser _msHtmlParser;

        public HtmlPage(string url)
        {
            _url = url;
            _urlParser = new UrlParser();
            _linkList = new System.Collections.ArrayList();
            _currentFileInfo = new FileInformation();
        }


        //如果文件名含有特殊字符，则不能成功下载
        private void WriteToDisk(string fileName, string path, string text)
        {
            fileName = fileName.Replace("?", "");

            Directory.CreateDirectory(path);
            StreamWriter sw = new StreamWriter(fileName, true, Encoding.Default);
            sw.Write(text);
            sw.Close();
        }

        /// <summary>
        /// False for a null name, for a name whose folder part UrlParser.GetFilePath reports as
        /// null, or for a folder that cannot be created; true once the folder exists.
        /// </summary>
        private bool CreatePath(string fileName)
        {
            if (fileName == null) return false;

            string path = UrlParser.GetFilePath(fileName);
            
            if (path == null) return false;

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Streams one URL to the local name UrlParser.GetFileName gives it, reading at most 1024
        /// bytes at a time until Read returns 0; false when the folder cannot be made or the
        /// request, read or write throws.
        /// </summary>
        private bool DownloadFile(string url)
        {
            const int BUFFER_SIZE = 1024;

            String fileName = UrlParser.GetFileName(url);

            _currentFileInfo.url = url;
            _currentFileInfo.savePos = fileName;
            _currentFileInfo.type = UrlParser.GetFileType(fileName);
            _currentFileInfo.parentLink = this.url;

            if (!CreatePath(fileName)) return false;
            
            WebResponse reponse = null;
            FileStream vgif = null;
            try
            {
                WebRequest remoteFile = WebRequest.Create(url);
                reponse = remoteFile.GetResponse();

                Stream sIn = reponse.GetResponseStream();

                int BytesRead = 0;

                byte[] nByte = new byte[BUFFER_SIZE + 1];

                vgif = new FileStream(fileName, FileMode.Create);

                while ((BytesRead = sIn.Read(nByte, 0, BUFFER_SIZE)) > 0)
                {
                    vgif.Write(nByte, 0, BytesRead);
                }
                vgif.Close();
                sIn.Close();

                return true;
            }
            catch
            {
                // the file and the response are let go, so that the connection is free for the next request
                if (vgif != null) vgif.Close();
                if (reponse != null) reponse.Close();
                return false;
            }
        }

        /// <summary>
        /// Writes _sourceCode unchanged over _fileName; any exception, including one from a null
        /// _fileName or _path, is swallowed and nothing is reported.
        /// </summary>
        private void SavePage()
        {
            try
            {
                if (!Directory.Exists(_path))   Directory.CreateDirectory(_path);

                StreamWriter sw = new StreamWriter(_fileName, false, Encoding.Default);

                sw.Write(_sourceCode);

                sw.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rewrites each href and src value found in the source to the local position
        /// UrlParser.GetSavePos gives it, drops the http scheme and any base tag, and writes over
        /// _fileName; unlike SavePage, exceptions reach the caller.
        /// </summary>
        private void SaveAsNativePage()
        {
            // Each search starts one past the previous hit, so repeated values map to successive
            // occurrences; a miss leaves -1, so the next search restarts at index 0.
            int findposOfLink = 0;
            int findposOfSrc = 0;
            string textToSave = _sourceCode;

            string savePos;

            //Save all the links that we have found, and change all the links using relative links
            if (_links != null)
            {
                for (int i = 0; i < _links.Count; i ++)
                {
                    LinkEle ele = (LinkEle)_links[i];

                    savePos = UrlParser.GetSavePos(ele, _fileName);

                    findposOfLink = textToSave.IndexOf(ele.originlink, findposOfLink + 1);

                    if (findposOfLink != -1)
                    {
                        // A marker pins the replacement to this occurrence: with originlink a.htm
                        // found at 40, the text at 40 becomes ChangeHerea.htm and only that string
                        // is swapped for savePos.
                        textToSave = textToSave.Insert(findposOfLink, "ChangeHere");

                        string strToReplace = ele.originlink;
                        // An unquoted match runs to the next whitespace and can swallow the tag
                        // end, as in a.htm>Home</a>; cutting at '>' rewrites only a.htm and keeps
                        // >Home</a>, while a '>' at index 0 is not cut.
                        int pos = strToReplace.IndexOf(">");
                        if (pos > 0)    strToReplace = strToReplace.Substring(0, pos);

                        textToSave = textToSave.Replace("ChangeHere" + strToReplace, savePos);
                    }
                }
            }

            //Save all the Element Sources that we have found

            if (_srcs != null)
            {
                for (int i = 0; i < _srcs.Count; i++)
                {
                    SrcEle ele = (SrcEle)srcs[i];

                    savePos = UrlParser.GetSavePos(ele, _fileName);

                    findposOfSrc = textToSave.IndexOf(ele.originSrc, findposOfSrc + 1);
                    if (findposOfSrc != -1)
                    {
                        textToSave = textToSave.Insert(findposOfSrc, "ChangeHere");
                        textToSave = textToSave.Replace("ChangeHere" + ele.originSrc, savePos);
                    }
                }
            }

            //Save the HomePage 
            if (textToSave == null) return;

            textToSave = textToSave.Replace("http://", "");

            if (!Directory.Exists(_path)) Directory.CreateDirectory(_path);

            // A base href tag would make browsers resolve the rewritten paths against another
            // location, so the first one found is removed, along with any identical copies since
            // Replace is used.
            Match matchMeta = Regex.Match(textToSave, @"<base\s*href\s*=\s*[^>]*>", RegexOptions.IgnoreCase);

            if (matchMeta.Success)
            {
                textToSave = textToSave.Replace(matchMeta.Value, "");
            }

            StreamWriter sw = new StreamWriter(_fileName, false, Encoding.Default);

            sw.Write(textToSave);

            sw.Close();
        }

        /// <summary>
        /// Called only from LoadDocument's default branch, after _sourceCode is set; the file name
        /// and folder come from the URL alone, the lists and title from the source.
        /// </summary>
        private void Parse()
        {
            _fileName = UrlParser.GetFileName(_url);
            _fileName = UrlParser.ExtNameLink(_fileName);
            _path = UrlParser.GetFilePath(_fileName);

            _links = FetchLinks();
            _srcs = FetchSrcs();
            _title = FetchTitle();
        }

        private string FetchTitle()
        {
            if (_sourceCode == null) return "Null Page";

            // Empty string when no title element matches, which includes titles containing '<';
            // the match ignores case and may span lines.
            _title = Regex.Match(_sourceCode, @"<title>(?<title>[^<]+)</title>", RegexOptions.IgnoreCase).Groups["title"].ToString();

            return _title;
        }

        /// <summary>
        /// Takes every href= value, either the double-quoted text or the run of non-space
        /// characters after it, so single-quoted values keep their quotes and unquoted ones may
        /// include the rest of the tag; each is resolved against the page URL.
        /// </summary>
        private ArrayList FetchLinks()
        {
            if (_sourceCode == null) return null;

            ArrayList list = new ArrayList();

            Match match = Regex.Match(_sourceCode, @"href\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))", RegexOptions.IgnoreCase);

            while (match.Success)
            {
                _linkEle = new LinkEle();
                string link = match.Groups[1].ToString();
                _linkEle.originlink = link;

                link = UrlParser.ProcessURL(link, _url);

                _linkList.Add(link);

                _linkEle.link = link;

                list.Add(_linkEle);
                match = match.NextMatch();
            }

            _links = list;

            return list;
        }

        /// <summary>
        /// Same matching as FetchLinks but for src=, keeping only values UrlParser.IsFileFormat
        /// accepts; these are the files DownloadFiles fetches and SaveAsNativePage rewrites.
        /// </summary>
        private ArrayList FetchSrcs()
        {
            if (_sourceCode == null) return null;

            ArrayList list = new ArrayList();

            Match match = Regex.Match(_sourceCode, @"src\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            while (match.Success)
            {
                _srcEle = new SrcEle();

                string link = match.Groups[1].ToString();

                string strNew = UrlParser.ProcessURL(link, _url);

                if (UrlParser.IsFileFormat(strNew))
                {
                    _srcEle.originSrc = link;
                    _srcEle.src = strNew;

                    list.Add(_srcEle);
                }
                match = match.NextMatch();
            }

            return list;
        }

        /// <summary>
        /// Downloads each kept src in order; a file that returns false does not stop the loop, and
        /// _currentFileInfo ends up describing the last one.
        /// </summary>
        public void DownloadFiles()
        {
            if (_srcs != null)
            {
                for (int i = 0; i < _srcs.Count; i++)
                {
                    SrcEle ele = (SrcEle)_srcs[i];
                    DownloadFile(ele.src);
                }
            }
        }

        public void SavePage(bool native)
        {
            if (native) SaveAsNativePage();
            else    SavePage();
        }

        /// <summary>
        /// Creates the folder part of fileName and makes it the current directory, so the relative
        /// _fileName from Parse resolves under it; fileName itself is not the output name, and the
        /// directory change applies to every thread.
        /// </summary>
        public void SavePage(bool native, string fileName)
        {
            string path = UrlParser.GetFilePath(fileName);

            if (!Directory.Exists(path)) Directory.CreateDirectory(path);

            Directory.SetCurrentDirectory(path);

            if (native)
            {
                SaveAsNativePage();
            }
            else
            {
                SavePage();
            }
        }

        public void SaveToDataBase()
        {
        }
        
        /// <summary>
        /// Takes the first body span, drops script blocks and all tags, turns a fixed set of
        /// entities into spaces and collapses whitespace; without a body match the failed Match
        /// converts to an empty string, so the result is empty.
        /// </summary>
        public string FetchText()
        {
            if (_sourceCode == null) return null;

            string strOutput;

            strOutput = Convert.ToString(Regex.Match(_sourceCode, "<body.+?</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase));

            strOutput = Regex.Replace(strOutput, @"<script[^>]*?>.*?</script>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            strOutput = Regex.Replace(strOutput, @"<[^>]*>", "");
            // Only these entities are handled, in named or numeric form: a&nbsp;b becomes a b,
            // while others such as &eacute; stay as written.
            strOutput = Regex.Replace(strOutput, @"&(copy|#169);|&(quot|#34);|&(amp|#38);|&(lt|#60);|&(gt|#62);|&(nbsp|#160);|&(iexcl|#161);|&(cent|#162);|&(pound|#163);|&middot;", " ");

            strOutput = strOutput.Replace("\t", " ");
            strOutput = Regex.Replace(strOutput, @"([\r\n])+", " ");
            strOutput = Regex.Replace(strOutput, @"\s\s+", " ");

            return strOutput.Trim();
        }

        /// <summary>
        /// The default branch records Last-Modified and Content-Length, decodes the body and calls
        /// Parse; the useMsHtml branch copies HParser's lists, title, date and inner text, and
        /// Parse does not run there.
        /// </summary>
        public void LoadDocument()
        {
            if (!_usemshtml)
            {
                _updateDate = "";

                WebRequest remoteFile = WebRequest.Create(_url);
                WebResponse response = remoteFile.GetResponse();

                // The casts require an HTTP response; any other WebResponse type throws
                // InvalidCastException here, before the body is read.
                _updateDate = ((HttpWebResponse)response).LastModified.ToShortDateString();
                _size = ((HttpWebResponse)response).ContentLength;

                System.IO.Stream sIn = response.GetResponseStream();

                // the charset that the response names, else the system's
                Encoding encoding = response.ContentType.ToLower().Contains("charset=") ? Encoding.GetEncoding(((HttpWebResponse)response).CharacterSet) : Encoding.Default;
                System.IO.StreamReader sr = new StreamReader(sIn, encoding);
                _sourceCode = sr.ReadToEnd();
                sr.Close();

                Parse();
            }
            else
            {
                _msHtmlParser = new HParser();
                
                _msHtmlParser.LoadHtmlDocument(_url);

                object list;
                _msHtmlParser.GetAllAnchorLinks(out list);
                _linkList = (System.Collections.ArrayList)list;
                _msHtmlParser.GetAllImgLinks(out list);
                _imgList = (System.Collections.ArrayList)list;

                _title = _msHtmlParser.GetTitle();
                _updateDate = _msHtmlParser.GetLastModified();
                _text = _msHtmlParser.GetInnerText();
            }
        }

        /// <summary>
        /// Saves the rewritten page, then its src files; an exception from either step sets failed,
        /// but a single download that returns false still ends in succeed.
        /// </summary>
        public void SaveWholePage()
        {
            try
            {
                SavePage(true);
                DownloadFiles();
                _state = PageState.succeed;
            }
            catch
            {
                _state = PageState.failed;
            }
        }
    }

    /// <summary>
    /// Pairs an href value as written in the page (originlink) with its resolved URL (link).
    /// </summary>
    public class LinkEle
    {
        string _link;
        string _originlink;

        public LinkEle()
        {
        }

        public string link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
            }
        }

        public string originlink
        {
            get
            {
                return _originlink;
            }
            set
            {
                _originlink = value;
            }
        }
    }
}
