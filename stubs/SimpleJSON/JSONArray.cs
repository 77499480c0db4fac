// Stand-in for the SimpleJSON library (classic API): JSONArray. Setting an index past the end
// appends; reading one gives a missing node.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < _items.Count)
                {
                    _items[index] = value;
                }
                else
                {
                    _items.Add(value);
                }
            }
        }

        // An array has no keys: a key lookup finds nothing, setting one appends.
        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, null); }
            set { _items.Add(value); }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override void Add(string key, JSONNode item)
        {
            _items.Add(item);
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[");
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Write(_items[i]));
            }
            return sb.Append(']').ToString();
        }
    }
}
