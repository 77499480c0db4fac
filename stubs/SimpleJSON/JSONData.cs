// Stand-in for the SimpleJSON library (classic API): JSONData, a single value kept as its text.
// It is written as a quoted string, whatever it holds; the As* getters parse it back.
using System.Globalization;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private string _data;

        public JSONData(string value)
        {
            _data = value;
        }

        public JSONData(int value)
        {
            AsInt = value;
        }

        public override string Value
        {
            get { return _data; }
            set { _data = value; }
        }

        public override string ToString()
        {
            return "\"" + Escape(_data ?? string.Empty) + "\"";
        }
    }
}
