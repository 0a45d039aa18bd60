/*
 * Exposes the state of a temporary file library and a destination location: the library's length,
 * its lowest and highest remaining file numbers, and both positions. Those fields have getters
 * only, so only code inside the class can change them; asVirtuePath is the one setting callers can
 * write. Read returns null, so callers must be ready for a null result.
 */
namespace Spider
{
    /// <summary>
    /// 文件管理类，负责对下载文件的临时库的读写、文件的写入和文件的转义等。
    /// </summary>
    public class FileManager
    {
        #region 成员变量
        private int _temLibLength;
        public int temLibLength
        {
            get { return _temLibLength; }
        }

        private int _temLibMinNo;
        /// <summary>
        /// 临时库中剩余文件最小编号
        /// </summary>
        public int temLibMinNo {
            get { return _temLibMinNo; }
        }

        private int _temLibMaxNo;
        public int temLIbMaxNo
        {
            get { return _temLibMaxNo; }
        }
        private string _temLibPos;
        public string temLibPos
        {
            get { return _temLibPos; }
        }
        private string _destineLibPos;
        public string destingLibPos
        {
            get { return _destineLibPos; }
        }
        private bool _asVirtuePath;
        /// <summary>
        /// 是否将存储路径作为虚拟路径
        /// </summary>
        public bool asVirtuePath
        {
            get { return _asVirtuePath; }
            set { _asVirtuePath = value; }
        }
        #endregion



        #region 构造函数
        public FileManager() { }

        public void Save() { }
        public void Remove() { } 
        #endregion

        /// <summary>
        /// 读取一个临时库中的文件
        /// </summary>
        /// <returns></returns>
        public string Read()
        {
            return null;
        }
    }
}
