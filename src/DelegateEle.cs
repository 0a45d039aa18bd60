/*
 * Serves as one counter digit for address generation, holding a number, a start and an end given
 * as decimal strings, and a current value. Add steps the value from the start up to the end and
 * then raises the carry flag jinwei instead of wrapping. Reset puts the value back to the start
 * and clears the flag so the next step can begin again.
 */
using System;

namespace Spider
{
    public class DelegateEle
    {
        private int _eleNum;

        private string _from;

        private string _to;

        private int _currentValue;

        private Boolean _jinwei = false;

        private Boolean _lowest = false;

        private Boolean _hightest = false;

        public DelegateEle()
        {
        }

        public Int32 eleNum
        {
            get { return _eleNum; }
        }

        public Int32 currentValue
        {
            get { return _currentValue; }
        }

        public string from
        {
            get { return _from; }
        }

        public string to
        {
            get { return _to; }
        }

        public Boolean jinwei
        {
            get { return _jinwei; }
        }

        public Boolean lowest
        {
            get { return _lowest; }
        }

        public Boolean hightest
        {
            get { return _hightest; }
        }

        public void Init()
        {
            _currentValue = Convert.ToInt32(from, 10);
        }

        public void CreateEle(int x, string from, string to)
        {
            _eleNum = x;
            _from = from;
            _to = to;
        }

        public void Add()
        {
            // With an empty end Add does nothing: the value stays put and jinwei is never raised.
            if (to == "")
                return;

            // The end is inclusive: with from "1" and to "3" the values run 1, 2, 3, and the Add
            // after 3 raises jinwei while the value stays 3.
            if (_currentValue == Convert.ToInt32(to, 10))
                _jinwei = true;
            else
                _currentValue++;
        }

        public void Reset()
        {
            _jinwei = false;
            _currentValue = Convert.ToInt32(from, 10);
        }
    }
}
