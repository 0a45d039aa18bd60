/*
 * Expands an address pattern with numbered placeholders such as "[1]" and "[2]" into every address
 * its ranges allow. GetAddExp sets the pattern and AddAnFromToEle adds ranges. CreateAddrList
 * checks the placeholders, has Init order the ranges and give each a DelegateEle, then counts them
 * like an odometer. The last range changes fastest and carries pass leftwards. Results go to
 * urlList, which Init recreates on each call.
 */
using System;
using System.Collections;

namespace Spider
{
    /// <summary>
    /// One range: its placeholder name, its start and end as decimal strings, and the counter that
    /// Init attaches.
    /// </summary>
    public class FromToEle
    {
        public string n;

        public string from;

        public string to;

        public DelegateEle wei;

    }

    public class AddCreator
    {
        public string url;

        public int x;

        public ArrayList urlList;

        public ArrayList fromToList;

        public AddCreator()
        {
        }

        public void GetAddExp(string s)
        {
            url = s;
        }

        public void AddAnFromToEle(string sn, string sFrom, string sTo)
        {
            if (fromToList == null)
                fromToList = new ArrayList();

            FromToEle ele = new FromToEle();
            ele.from = sFrom;
            ele.to = sTo;
            ele.n = sn;
            fromToList.Add(ele);
        }

        public void ShowFromToEles(out string sEles)
        {
            string s = "";
            for (int i = 0; i < fromToList.Count; i++)
            {
                FromToEle ele = (FromToEle)fromToList[i];
                // Each range gives one line, e.g. "[1] From 1 to 10".
                s = s + "[" + ele.n + "] From " + ele.from + " to " + ele.to + "\r\n";
            }

            sEles = s;
        }

        /// <summary>
        /// Returns false if any range's placeholder "[n]" does not appear in the pattern.
        /// Otherwise it fills urlList with every combination. It throws if no ranges were added.
        /// </summary>
        public Boolean CreateAddrList()
        {
            bool isExpCorent = true;
            for (int i = 0; i < fromToList.Count; i++)
            {
                FromToEle ele = (FromToEle)fromToList[i];
                if (url.IndexOf("[" + ele.n + "]") == -1)
                    isExpCorent = false;
            }

            if (!isExpCorent)
                return false;

            Init();

            FromToEle fEle = (FromToEle)fromToList[0];
            // The loop ends only when the first range carries, after its value has reached its
            // end; with pattern "p[1][2]" and both ranges 1..2 it yields p11, p12, p21, p22 in
            // that order.
            while (!fEle.wei.jinwei)
            {
                string uu = url;
                for (int i = 0; i < fromToList.Count; i++)
                {
                    FromToEle ele = (FromToEle)fromToList[i];
                    string n = "[" + ele.n + "]";
                    string wei = ele.wei.currentValue.ToString();
                    uu = uu.Replace(n, wei);
                }
                this.urlList.Add(uu);
                //使第x个进位
                FromToEle eleX = (FromToEle)fromToList[fromToList.Count - 1];
                eleX.wei.Add();

                // Carries travel from the last range towards the first: a carrying range resets to
                // its start and the one before it advances, so a chain of carries passes along in
                // one sweep. With a single range this loop does not run, and that range's own
                // carry ends the outer loop.
                for (int i = 0; i < fromToList.Count - 1; i++)
                {
                    FromToEle eleX1 = (FromToEle)fromToList[fromToList.Count - 1 - i];
                    FromToEle eleX2 = (FromToEle)fromToList[fromToList.Count - 2 - i];
                    if (eleX1.wei.jinwei)
                    {
                        eleX2.wei.Add();
                        eleX1.wei.Reset();
                    }

                }
            }
            return true;
        }


        private void Init()
        {
            urlList = new ArrayList();
            //先算出传入的参数的值
            ArrayList fromToList2 = new ArrayList();
            int ss = 0;
            for (int jj = 0; jj < fromToList.Count; jj++)
            {
                // Only the one character after each "[" is read as a name, so only
                // single-character names match; the ranges are re-listed in the order their
                // placeholders appear.
                ss = url.IndexOf("[", ss);
                // no bracket is left for the ranges still to place
                if (ss < 0) break;
                ss++;
                string s2 = url.Substring(ss, 1);
                int ww = 0;
                FromToEle oldEle2 = (FromToEle)fromToList[ww];
                while (ww < fromToList.Count - 1 && oldEle2.n != s2)
                {
                    ww++;
                    oldEle2 = (FromToEle)fromToList[ww];
                }
                if (oldEle2.n == s2)
                    fromToList2.Add(oldEle2);
                else
                {
                    // 指定的不对: a bracket that is no range's placeholder is passed over, and the
                    // next one is read for this range
                    jj--;
                }
            }

            // Ranges whose placeholder is not reached before the brackets run out are dropped
            // here.
            fromToList = fromToList2;

            for (int i = 0; i < fromToList.Count; i++)
            {
                FromToEle oldEle = (FromToEle)fromToList[i];
                DelegateEle wei = new DelegateEle();

                oldEle.wei = wei;
                // The name becomes the counter's number through Convert.ToInt32, so a name that is
                // not decimal digits throws here.
                oldEle.wei.CreateEle(Convert.ToInt32(oldEle.n, 10), oldEle.from, oldEle.to);
                oldEle.wei.Reset();
            }

        }

    }
}
