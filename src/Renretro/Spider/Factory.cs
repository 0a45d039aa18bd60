/*
 * Builds the URL filter for a crawl from a strategy and a list of MD5 strings of URLs already
 * seen. The list is handed to the filter itself, so it can be preloaded, and it grows as the crawl
 * runs.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Renretro.Spider
{
    /// <summary>
    /// 生产Crawler的工厂类
    /// </summary>
    public class Factory
    {
        private IWebPageAccess webPageAccessor;

        private IWebPageAccess WebPageAccessor
        {
            get { return webPageAccessor; }
            set { webPageAccessor = value; }
        }

        /// <summary>
        /// 抓取过滤策略
        /// </summary>
        public enum Strategy
        {
            /// <summary>
            /// 站点优先,只限定站点
            /// </summary>
            SingleSite,
            /// <summary>
            /// 局部优先,只限定URI
            /// </summary>
            RangeFirst,
            /// <summary>
            /// URI优先,单个链接优先
            /// </summary>
            UriList,
        }

        /// <summary>
        /// 创建具体的URL过滤器
        /// </summary>
        /// <param name="filterStrategy"></param>
        /// <returns></returns>
        public static Filtrator CreatFiltrator(Strategy filterStrategy,List<string> urlMd5)
        {
            Filtrator filtrator;
            // SingleSite and UriList get scoped filters, and the caller must then set their
            // SiteList or UriList. RangeFirst falls to default, which only drops repeats.
            switch (filterStrategy)
            {
                case Strategy.SingleSite:
                    filtrator = new SiteFiltrator(urlMd5);
                    break;
                case Strategy.UriList:
                    filtrator = new UriFiltrator(urlMd5);
                    break;
                default:
                    filtrator = new Filtrator(urlMd5);
                    break;
            }
            return filtrator;
        }
    }
}
