/*
 * Downloads one web page, loads it into an MSHTML document and reads its links, image sources,
 * text, title and last-modified value. LoadHtmlDocument must succeed first, because it fills _doc
 * and keeps the page's address in _url. The link readers check _doc, while GetInnerText, GetTitle
 * and GetLastModified use it unchecked. Each link reader takes the page's scheme and authority
 * from _url and passes every raw address through ToStandardUrl. That method lowercases the address
 * and rebases any that start with about:blank.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Net;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Spider
{
    public class HParser
    {
        private string _standUrl = null;

        private string _innerText = null;

        private string _url = null;

        private string _title = null;

        private string _lastModified = null;

        private mshtml.HTMLDocumentClass _doc = null;

        private ArrayList _anchorLinks = null;

        /// <summary>
        /// COM persistence interface of the MSHTML document; only InitNew is called, to set the new
        /// document up before its body is written.
        /// </summary>
        [ComImport]
        [System.Runtime.InteropServices.Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
        [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPersistStreamInit
        {
            IntPtr GetClassID();
            void IsDirty();
            // IStream* pStm
            void Load(IntPtr pStream);
            // IStream* pStm, BOOL fClearDirty
            void Save(IntPtr pStream, bool fClearDirty);
            long GetSizeMax();
            void InitNew();
        }

        public HParser()
        { }

        private bool IsStandUrl(string url)
        {
            if (url == null)
                return false;

            url = url.ToLower();

            if (url.StartsWith("http://"))
                return true;
            else
                return false;

        }

        private string CombineUrl(string url1, string url2)
        {
            while (url1.EndsWith("/"))
            {
                url1 = url1.Remove(url1.Length - 1, 1);
            }

            while (url2.StartsWith("/"))
            {
                url2 = url2.Remove(0, 1);
            }

            return (url1 + "/" + url2);
        }

        private int GetEndPos(string str, params string[] endStr)
        {
            int endPos = str.Length;

            for (int i = 0; i < endStr.Length; i++)
            {
                int tmp = str.IndexOf(endStr[i]);
                if (tmp != -1 && tmp < endPos)
                    endPos = tmp;
            }

            if (endPos == str.Length)
                return -1;
            else
                return endPos;

        }

        private void ToStandardUrl(string domainUrl, string url, out string sUrl)
        {
            if (url == null)
            {
                sUrl = null;
            }
            else
            {
                string aboutBlank = "about:blank";
                string newUrl = url.ToLower();
                if (newUrl.StartsWith(aboutBlank))
                {
                    newUrl = newUrl.Remove(0, aboutBlank.Length);
                    newUrl = CombineUrl(domainUrl ?? "", newUrl);
                }

                if (newUrl.IndexOf("\\") != -1)
                {
                    newUrl = newUrl.Replace("\\", "/");
                }

                sUrl = newUrl;
            }
        }

        private bool GetDomainUrl(string url, out string domainUrl)
        {
            if (url == null)
            {
                domainUrl = null;
                return false;
            }

            string standUrl = url.ToLower();
            // Only addresses starting with http in any case, so https too, yield an authority;
            // others leave domainUrl null, which ToStandardUrl treats as empty.
            if (!standUrl.StartsWith("http"))
            {
                domainUrl = null;
                return false;
            }

            UriBuilder uri = new UriBuilder(url);
            domainUrl = uri.Uri.GetLeftPart(UriPartial.Authority);
            return true;

        }

        public bool LoadHtmlDocument(string url)
        {
            _url = url;
            _doc = new mshtml.HTMLDocumentClass();
            IPersistStreamInit psi = (IPersistStreamInit)_doc;
            psi.InitNew();

            WebClient wClient = new WebClient();

            try
            {
                Byte[] pageData = wClient.DownloadData(url);
                // The bytes are decoded with the charset that the response names, else with the
                // system's default code page.
                string contentType = wClient.ResponseHeaders?[HttpResponseHeader.ContentType] ?? "";
                Encoding encoding = contentType.ToLower().Contains("charset=") ? Encoding.GetEncoding(new System.Net.Mime.ContentType(contentType).CharSet) : Encoding.Default;
                _doc.body.innerHTML = encoding.GetString(pageData);
                return true;
            }
            catch
            {
                // Any failure in downloading, decoding or writing the body drops the document, so
                // the link readers then return false.
                _doc = null;
                return false;
            }
            finally
            {
                wClient.Dispose();
            }
        }

        public bool GetAllAnchorLinks(out Object oLinks)
        {
            if (_doc == null)
            {
                oLinks = null;
                return false;
            }

            string domainUrl;
            // The return value is ignored; a page address that yields no authority leaves
            // domainUrl null.
            GetDomainUrl(_url, out domainUrl);

            ArrayList sLinks = new ArrayList();
            for (int i = 0; i < _doc.links.length; i++)
            {

                // The links hold image maps' areas too, so each is read as an element.
                mshtml.IHTMLElement link =
                    (mshtml.IHTMLElement)_doc.links.item(i, i);
                string url = (string)link.getAttribute("href", 0);

                // Each address goes through the shared field _standUrl before being added, so that
                // field ends up holding the last link read.
                ToStandardUrl(domainUrl, url, out _standUrl);

                sLinks.Add(_standUrl);
            }

            // Only anchor links are kept in _anchorLinks; the same list is handed out through
            // oLinks.
            _anchorLinks = sLinks;
            oLinks = sLinks;
            return true;
        }

        public bool GetAllImgLinks(out Object oLinks)
        {
            if (_doc == null)
            {
                oLinks = null;
                return false;
            }

            string domainUrl;
            GetDomainUrl(_url, out domainUrl);

            mshtml.IHTMLElementCollection imgs = _doc.images;
            ArrayList sLinks = new ArrayList();
            for (int i = 0; i < imgs.length; i++)
            {
                mshtml.IHTMLImgElement img =
                    (mshtml.IHTMLImgElement)imgs.item(i, i);
                // Image sources come from each img element's src property and get the same
                // standardisation as anchors.
                string src = img.src;
                ToStandardUrl(domainUrl, src, out _standUrl);
                sLinks.Add(_standUrl);

            }
            oLinks = sLinks;
            return true;
        }

        public string GetInnerText()
        {
            return _doc.body.innerText;
        }

        public string GetTitle()
        {
            return _doc.title;
        }

        public string GetLastModified()
        {
            return _doc.lastModified;
        }
    }

}
