/*
 * Downloads a chapter list page and then each chapter page over HTTP, and saves the results as
 * text files in an output folder. Main fetches the root page and pulls out the links whose text
 * matches a numbered section label. It splits those links among worker threads, and each thread
 * runs Run on its own share. Run fetches each page, cuts out the body text with AnalyseContent and
 * NoHTML, and records it in a shared dictionary. The processed counter and that dictionary are
 * guarded by one lock, and the thread that brings the counter up to the total writes the combined
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using System.Configuration;

namespace Spider
{
    class Program
    {
        /// <summary>
        /// Read once when the type initializes; threadCount is parsed with int.Parse, so a missing
        /// or non-numeric setting throws at that point.
        /// </summary>
        private static string systemName = ConfigurationManager.AppSettings["systemName"];
        private static string webUrl = ConfigurationManager.AppSettings["webUrl"];
        private static string rootUrl = ConfigurationManager.AppSettings["url"];
        private static int threadCount = int.Parse(ConfigurationManager.AppSettings["threadCount"]);
        private static Encoding encoding = Encoding.GetEncoding(ConfigurationManager.AppSettings["encoding"]);

        /// <summary>
        /// Maps a zero-padded section label to its extracted text, and is shared by every worker
        /// thread under lockObj.
        /// </summary>
        static Dictionary<string, string> dictContent = new Dictionary<string, string>();
        private static object lockObj = new object();
        /// <summary>
        /// totalCount is the number of distinct links found, and dealedCount counts pages finished
        /// whether they succeeded or failed; both are compared under lockObj.
        /// </summary>
        private static int totalCount = 0;
        private static int dealedCount = 0;

        static void Main(string[] args)
        {
            Console.WriteLine("starting...");
            string html = GetHtml(rootUrl);
            Write(html, string.Format("{0}_主页面.txt", systemName));

            Dictionary<string, string> dictUrls = GetAllUrl(html);
            StringBuilder urlBuilder = new StringBuilder();
            foreach (string url in dictUrls.Keys)
            {
                // Each entry is written as label:url, in the order the links were added.
                urlBuilder.AppendFormat("{0}:{1}", dictUrls[url], url);
            }
            Write(urlBuilder.ToString(), string.Format("{0}_目录.txt", systemName));

            totalCount = dictUrls.Count;
            Dictionary<int, Dictionary<string, string>> dealDictUrls = SplitUrl(dictUrls);
            // Prints how many non-empty buckets SplitUrl produced, which can be fewer than
            // threadCount.
            Console.WriteLine(dealDictUrls.Keys.Count);

            for (int i = 0; i < threadCount; i++)
            {
                int index = i;
                // SplitUrl can leave bucket 0 empty when there are fewer links than threads, so
                // indexes without a bucket are skipped.
                if (!dealDictUrls.ContainsKey(index)) continue;
                var dictRun = dealDictUrls[index];
                // The lambda captures index and dictRun, which are copied per iteration, rather
                // than the loop variable i.
                ThreadStart threadStart = () => { Run(dictRun, index); };
                new Thread(threadStart).Start();
            }
            // Blocks the main thread until a line is entered, while the worker threads keep
            // running.
            Console.ReadLine();
        }

        /// <summary>
        /// Processes one bucket of url-to-label pairs in order; a page counts as done even when
        /// fetching or extraction yields nothing.
        /// </summary>
        static void Run(Dictionary<string, string> dictUrls, int threadId)
        {
            bool reachedTotal = false;
            foreach (string url in dictUrls.Keys)
            {
                lock (lockObj)
                {
                    // The label is registered with an empty text before the fetch, so a failed
                    // page still shows up in the combined file under its label.
                    if (!dictContent.ContainsKey(dictUrls[url]))
                    {
                        dictContent.Add(dictUrls[url], "");
                    }
                }
                Console.WriteLine("Thread {0}，deal with {1}:{2}...", threadId, dictUrls[url], url);
                string html = GetHtml(url);
                if (html.Length > 0)
                {
                    html = AnalyseContent(html);
                }
                if (html.Length>0)
                {
                    lock (lockObj)
                    {
                        dictContent[dictUrls[url]] = html;
                    }
                    Write(html, string.Format("{0}_{1}.txt", systemName, dictUrls[url]));
                    Console.WriteLine("success");
                }
                else
                {
                    Console.WriteLine("failed");
                }
                lock (lockObj)
                {
                    dealedCount++;
                    // This value is overwritten on every pass, so after the loop it is true only
                    // if this thread's last increment made the count equal the total.
                    reachedTotal = dealedCount == totalCount;
                }
            }
            // The thread whose count, under the lock, reached the total writes the combined text file.
            if (reachedTotal)
            {
                WriteToTxt();
            }
        }

        private static void WriteToTxt()
        {
            Console.WriteLine("获取内容完成，生成TXT");

            // Sorting by label puts sections in numeric order because GetAllUrl pads the numbers
            // to three digits; numbers with four or more digits are not padded.
            var list = dictContent.OrderBy(t => t.Key).ToList();
            StringBuilder htmlBuilder = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in list)
            {
                Console.WriteLine("生成{0}", kvp.Key);
                // Labels whose page failed are still written, followed by empty text.
                htmlBuilder.AppendFormat("{0} {1}", kvp.Key, kvp.Value);
            }
            Write(htmlBuilder.ToString(), string.Format("{0}.txt", systemName));
            Console.WriteLine("生成TXT成功");
        }

        private static string GetHtml(string url)
        {
            string result = "";
            HttpWebResponse myRes = null;
            // Any network or read error is swallowed and yields an empty result, once the response
            // is let go.
            try
            {
                WebRequest myReq = WebRequest.Create(url);
                // Sends the current process's default credentials, and the body is decoded with
                // the configured encoding, not the one the response declares.
                myReq.Credentials = CredentialCache.DefaultCredentials;
                myRes = (HttpWebResponse)myReq.GetResponse();
                Stream receiveStream = myRes.GetResponseStream();
                StreamReader sr = new StreamReader(receiveStream, encoding);

                result = sr.ReadToEnd();

                sr.Close();
                receiveStream.Close();
                myRes.Close();
            }
            catch (Exception e)
            {
                // an error status comes with its own response
                WebResponse failed = myRes ?? (e as WebException)?.Response;
                if (failed != null) failed.Close();
            }
            return result;
        }

        private static Dictionary<string, string> GetAllUrl(string html)
        {
            string pattern = @"第(?<index>\d+)节";
            Dictionary<string, string> dictUrl = new Dictionary<string, string>();

            // The url group accepts a quoted or unquoted href, where the back-reference forces the
            // closing quote to match the opening one; the text group stops before any nested a
            // tag.
            string getA = @"<a[^>]*?href=(['""]?)(?<url>[^'""\s>]+)\1[^>]*>(?<text>(?:(?!</?a\b).)*)</a>";
            
            Regex regexA = new Regex(getA,RegexOptions.IgnoreCase);
            MatchCollection mcA = regexA.Matches(html);

            foreach (Match m in mcA)
            {
                // The link text is reduced to plain text before matching, so a label split by
                // markup or spaces can still match.
                string text = NoHTML(m.Groups["text"].Value).Replace("\n\r", "").Replace(" ", "");
                Match gn = Regex.Match(text, pattern);
                if (!gn.Success) continue;

                // For example, "第7节" becomes "第007节".
                text = string.Format("第{0}节", gn.Groups["index"].Value.PadLeft(3, '0'));
                string url = m.Groups["url"].Value;
                // A relative href such as "a/12.html" is joined to webUrl with a single slash
                // between them; absolute http and https links are kept as they are.
                url = url.StartsWith("http://") || url.StartsWith("https://") ? url : string.Format("{0}/{1}", webUrl.TrimEnd('/'), url);
                // When one url appears more than once, the label from its first link is kept.
                if (!dictUrl.ContainsKey(url))
                {
                    dictUrl.Add(url, text);
                }
            }
            return dictUrl;
        }

        private static string AnalyseContent(string content)
        {
            // The start marker is matched as a regular expression and is case-sensitive; the text
            // kept runs from the first start marker up to the first end marker after it.
            string startPattern = "<TD CLASS=ART>";
            string endPattern = @"请按\sCtrl\+D\s将本页加入书签";
            if (Regex.IsMatch(content, startPattern) && Regex.IsMatch(content, endPattern))
            {
                string tmp = content;
                var arr1 = Regex.Split(tmp, startPattern);
                tmp = arr1[1];

                var arr2 = Regex.Split(tmp, endPattern);
                tmp = arr2[0];

                return NoHTML(tmp);
            }
            else
            {
                return "";
            }
        }

        private static Dictionary<int, Dictionary<string, string>> SplitUrl(Dictionary<string, string> dictUrls)
        {
            Dictionary<int, Dictionary<string, string>> dictDealUrl = new Dictionary<int, Dictionary<string, string>>();
            int totalCount = dictUrls.Count;
            // Each bucket gets total / threadCount links, and the last bucket takes the remainder,
            // because the index stops advancing at threadCount - 1. For example, 10 links and 3
            // threads give buckets of 3, 3 and 4. With 2 links and 4 threads the quota is 0, so
            // the index moves to 1 on the first link, and bucket 1 ends up holding both links.
            int countEachDic = totalCount / threadCount;
            int index = 0;
            int indexCount = 0;
            foreach (string url in dictUrls.Keys)
            {
                if (indexCount == countEachDic && index < threadCount - 1)
                {
                    index++;
                    indexCount = 0;
                }
                if (!dictDealUrl.ContainsKey(index))
                {
                    dictDealUrl.Add(index, new Dictionary<string, string>());
                }
                dictDealUrl[index].Add(url, dictUrls[url]);
                indexCount++;
            }
            return dictDealUrl;
        }

        private static void Write(string html, string fileName)
        {
            try
            {
                string path = "output";
                // Files go into an "output" folder under the working directory, which is not
                // created here, and any existing file is overwritten using GB2312 encoding.
                string fileFullName = string.Format("{0}\\{1}", path, fileName);
                StreamWriter sw = new StreamWriter(fileFullName, false, Encoding.GetEncoding("gb2312"));
                sw.Write(html);
                sw.Close();
            }
            catch
            {
                // Any failure to create or write the file, including a missing folder, only prints
                // this message.
                Console.WriteLine("filename {0} is wrong.",fileName);
            }            
        }

        static string NoHTML(string html)
        {
            string strNoHtml = html;
            // Script and style blocks are removed as whole blocks before the general tag pattern
            // runs, so their contents do not survive as text.
            strNoHtml = Regex.Replace(strNoHtml, @"<script((.|\n)*?)</script>", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"<style((.|\n)*?)</style>", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"<[/!]*?[^<>]*?>", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"<!--[/!]*?[^<>]*?>", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // All whitespace is removed before entities are decoded, so the spaces produced from
            // &nbsp; are the only ones left in the result.
            strNoHtml = Regex.Replace(strNoHtml, @"\s+", "", RegexOptions.IgnoreCase);

            strNoHtml = Regex.Replace(strNoHtml, @"&(quot|#34);", "\"", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(amp|#38);", "&", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(lt|#60);", "<", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(gt|#62);", ">", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(nbsp|#160);", " ", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(iexcl|#161);", "\xa1", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(cent|#162);", "\xa2", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(pound|#163);", "\xa3", RegexOptions.IgnoreCase);
            strNoHtml = Regex.Replace(strNoHtml, @"&(copy|#169);", "\xa9", RegexOptions.IgnoreCase);
            // Numeric entities other than the ones decoded above are dropped entirely.
            strNoHtml = Regex.Replace(strNoHtml, @"&#(\d+);", "", RegexOptions.IgnoreCase);
            

            // Angle brackets left over after tag removal are stripped, which also removes any that
            // came from decoded &lt; and &gt;.
            strNoHtml = strNoHtml.Replace("<", "");
            strNoHtml = strNoHtml.Replace(">", "");
            strNoHtml = strNoHtml.Replace("\r", "");
            strNoHtml = strNoHtml.Replace("\n", "");
            strNoHtml = strNoHtml.Replace("\n\r", "");
            return strNoHtml;
        }
    }

}
