using System;
using Renretro.HtmlParse;

namespace Renretro.Spider
{
    /// <summary>
    /// 页面访问器接口,定义了抓取程序所需要的访问数据的方法
    /// </summary>
    public interface IWebPageAccess
    {
        /// <summary>
        /// 保存页面
        /// </summary>
        /// <param name="webPage"></param>
        void SaveWebPage(WebPage webPage);

        /// <summary>
        /// 保存URL信息
        /// </summary>
        /// <param name="uri"></param>
        void SaveUrl(Uri uri);

        /// <summary>
        /// 获取未被分析的URL
        /// </summary>
        Uri GetAvailableUrl();
    }
}
