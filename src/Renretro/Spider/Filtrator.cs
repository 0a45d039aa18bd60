/*
 * Decides which links a crawl keeps. A link is kept only if the MD5 of its absolute URI is not yet
 * in the shared list, and keeping it adds that hash. The subclasses narrow this first, to links in
 * UriList or on a host in SiteList, and pass only those to the base check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renretro.HtmlParse;
namespace Renretro.Spider
{
    public class Filtrator
    {
        private List<string> urlMd5List;
        private List<Uri> siteList;
        private List<Uri> uriList;

        /// <summary>
        /// 要限定的站点
        /// </summary>
        public List<Uri> SiteList
        {
            get { return siteList; }
            set { siteList = value; }
        }
        /// <summary>
        /// 要限定的集合
        /// </summary>
        public List<Uri> UriList
        {
            get { return uriList; }
            set { uriList = value; }
        }

        /// <summary>
        /// 注入URL的MD5集合
        /// </summary>
        /// <param name="urlMd5List"></param>
        public Filtrator(List<string> urlMd5List)
        {
            this.urlMd5List = urlMd5List;
        }
        /// <summary>
        /// 該URL是否已分析
        /// </summary>
        /// <param name="urlMd5"></param>
        /// <returns></returns>
        public bool Contain(string urlMd5)
        {
            return urlMd5List.Contains(urlMd5);
        }
        /// <summary>
        /// 新增已分析URL的MD5
        /// </summary>
        /// <param name="uriMd5"></param>
        public void Add(string uriMd5)
        {
            urlMd5List.Add(uriMd5);
        }

        /// <summary>
        /// 是否过滤该URL
        /// </summary>
        /// <param name="uri">URL</param>
        /// <returns>True过滤False不过滤</returns>
        public virtual bool Filter(Uri uri)
        {
            // Hashing AbsoluteUri makes two Uri objects for the same address count as one. For
            // example, a link met on two pages is kept the first time and filtered the second.
            string uriMd5 = HtmlParser.GetMd5(uri.AbsoluteUri);
            // the crawler's threads share the list, so the check and the add are one step
            lock (urlMd5List)
            {
                if (!urlMd5List.Contains(uriMd5))
                {
                    urlMd5List.Add(uriMd5);
                    return false;
                }
            }
            return true;
        }
    }

    class UriFiltrator : Filtrator
    {
        public UriFiltrator(List<string> urlMd5)
            : base(urlMd5)
        {}

        public override bool Filter(Uri uri)
        {
            bool filtrate = true;
            // Uri equality decides membership; a link not in UriList is filtered without being
            // hashed or recorded.
            if (UriList.Contains(uri))
                filtrate = base.Filter(uri);
            return filtrate;
        }
    }

    class SiteFiltrator : Filtrator
    {
        public SiteFiltrator(List<string> urlMd5) : base(urlMd5)
        {}

        public override bool Filter(Uri uri)
        {
            bool filtrate = true;

            // Hosts are rebuilt on every call, so changes to SiteList take effect at once.
            // Matching is by host only, so any path on a listed site passes.
            List<string> hosts = new List<string>();
            foreach (Uri u in SiteList)
                hosts.Add(u.Host);
            if (hosts.Contains(uri.Host))
            {
                filtrate = base.Filter(uri);
            }
            return filtrate;
        }
    }
}
