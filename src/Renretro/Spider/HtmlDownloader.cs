/*
 * Downloads one page into a WebPage. It unpacks a gzip body and decodes the bytes as gb2312,
 * whatever the page declares.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Renretro.HtmlParse;
using System.Security.Cryptography;
using System.IO.Compression;

namespace Renretro.Spider
{
    /// <summary>
    /// HTML下载器
    /// </summary>
    public class HtmlDownloader
    {
        /// <summary>
        /// 下载网页
        /// </summary>
        /// <param name="url"></param>
        /// <returns>页面对象</returns>
        public static WebPage GetWebPage(Uri url)
        {
            WebPage webPage = new WebPage();
            webPage.Uri = url;
            WebClient client = new WebClient();
            // only the encoding that is unpacked below is asked for
            client.Headers.Add("Accept-Encoding", "gzip");
            try
            {
                // WebClient throws for failed requests, including HTTP error statuses, so all of
                // these end in the catch below.
                byte[] sourceArray = client.DownloadData(url);
                string ce = client.ResponseHeaders["Content-Encoding"];
                if (ce == "gzip")
                {
                    MemoryStream ms = new MemoryStream(sourceArray);
                    GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);
                    MemoryStream decompress = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    int i = 0;
                    // Copies the unpacked stream in 4096-byte chunks until Read returns 0 at the
                    // end of the gzip data.
                    while ((i = gzip.Read(buffer, 0, buffer.Length)) != 0)
                        decompress.Write(buffer, 0, i);
                    sourceArray = decompress.ToArray();
                }
                webPage.HtmlSource = Encoding.GetEncoding("gb2312").GetString(sourceArray);
            }
            catch
            {
                // Any failure yields this marker instead of an exception. Crawler checks for
                // exactly this text to skip the page, so the two must stay identical.
                webPage.HtmlSource = "404错误";
                return webPage;
            }
            finally
            {
                // Runs on both paths, including the early return from catch.
                client.Dispose();
            }
            return webPage;
        }
    }
}
