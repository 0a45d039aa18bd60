using System.Collections;

namespace Spider
{
    /// <summary>
    /// 保存待爬取页面以及已爬取的数量
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="links"></param>
    public delegate void LinkManagerEventHandler(object sender, ArrayList links);
}
