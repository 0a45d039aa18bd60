/*
 * Runs a multi-threaded crawl. Crawl first passes the seed URLs through the filter into the store,
 * then starts Quantity threads. Each thread loops: it takes a URL from the store, downloads it,
 * saves the page, and feeds the page's links back through the filter. The threads share the store,
 * the filter and the counters. Filtrator and WebPageAccessor must be set before Crawl. A thread
 * ends when StopCrawling clears the flag or when the store stays empty through ten waits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Renretro.HtmlParse;

namespace Renretro.Spider
{
    /// <summary>
    /// 抓取器
    /// </summary>
    public class Crawler
    {
        private Filtrator filtrator;
        private List<Uri> seeds;
        private Uri savingUrl;
        private int quantity=10;
        private Thread[] crawlers;
        private int anchorCount = 0;
        private int pageCount = 0;
        private bool enabled=true;
        private IWebPageAccess webPageAccessor;
        /// <summary>
        /// 是否正在运行
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
        }
        /// <summary>
        /// 监听线程数
        /// </summary>
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        /// <summary>
        /// 注入过滤器
        /// </summary>
        public Filtrator Filtrator
        {
            set { filtrator = value; }
        }

        /// <summary>
        /// 收集到的链接数
        /// </summary>
        public int AnchorCount
        {
            get { return anchorCount; }
        }
        /// <summary>
        /// 收集到的页面数
        /// </summary>
        public int PageCount
        {
            get { return pageCount; }
        }
        /// <summary>
        /// 正在被保存链接
        /// </summary>
        public Uri SavingUrl
        {
            get { return savingUrl; }
        }

        /// <summary>
        /// 抓取种子队列
        /// </summary>
        public List<Uri> Seeds
        {
            get { return seeds; }
            set { seeds = value; }
        }

        public IWebPageAccess WebPageAccessor
        {
            get { return webPageAccessor; }
            set { webPageAccessor = value; }
        }

        /// <summary>
        /// 保存链接
        /// </summary>
        /// <param name="anchors"></param>
        private void SaveAnchors(List<Uri> anchors)
        {
            // Only links the filter lets through reach the store; the filter records each one it
            // passes, so the same address is never saved twice.
            foreach (Uri uri in anchors)
            {
                if (!filtrator.Filter(uri))
                    WebPageAccessor.SaveUrl(uri);
            }
        }

        /// <summary>
        /// 收集网页
        /// </summary>
        private void CollectWebPages()
        {
            int allowableOvertime = 0;
            Uri collectingUrl;
            do
            {
                // Sleeps 10 s between empty polls; after 10 of them, about 100 s with nothing
                // available, the thread breaks out.
                for (collectingUrl = WebPageAccessor.GetAvailableUrl(); collectingUrl == null && allowableOvertime < 10; allowableOvertime++)
                {
                    Thread.Sleep(10 * 1000);
                    collectingUrl = WebPageAccessor.GetAvailableUrl();
                }
                if (collectingUrl != null)
                {
                    // each wait for an empty queue is counted from the last page found
                    allowableOvertime = 0;
                    WebPage page = HtmlDownloader.GetWebPage(collectingUrl);
                    // A failed download carries the marker text set by HtmlDownloader; continue
                    // skips saving and goes to the enabled check.
                    if (page.HtmlSource == "404错误")
                        continue;
                    WebPageAccessor.SaveWebPage(page);
                    SaveAnchors(page.Anchors);
                    // Counts every link on the page, including those the filter rejected.
                    Interlocked.Add(ref anchorCount, page.Anchors.Count);
                    Interlocked.Increment(ref pageCount);
                    // Written by every thread without Interlocked, so it shows whichever page was
                    // saved last.
                    savingUrl = page.Uri;
                }
                else break;
            } while (enabled);
            Thread.CurrentThread.Abort();
        }

        /// <summary>
        /// 开始抓取任务
        /// </summary>
        public void Crawl()
        {
            enabled = true;
            if (seeds != null)
                SaveAnchors(seeds);
            // Quantity is read here, so changing it later affects only the next Crawl.
            crawlers = new Thread[quantity];
            for (int i = 0; i < quantity; i++)
            {
                ThreadStart crawl = new ThreadStart(CollectWebPages);
                crawlers[i] = new Thread(crawl);
                crawlers[i].Start();
            }
        }
        /// <summary>
        /// 停止抓取任务
        /// </summary>
        public void StopCrawling()
        {
            // Threads read the flag only after finishing their current page, so they stop then,
            // not at once.
            enabled = false;
        }
    }
}
