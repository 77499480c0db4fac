// Stand-in for the SimpleJSON library (classic API): JSONClass, a JSON object. Keys keep the order
// they were added in; foreach gives KeyValuePair<string, JSONNode> items (as objects).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> _items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return _items.TryGetValue(key, out node) ? node : new JSONLazyCreator(this, key);
            }
            set { _items[key] = value; }
        }

        public override JSONNode this[int index]
        {
            // An index outside the fields gives a missing node in this stub, whereas classic
            // SimpleJSON returns null there.
            get { return index >= 0 && index < _items.Count ? _items.GetAt(index).Value : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < _items.Count)
                {
                    _items.SetAt(index, value);
                }
                else
                {
                    // Setting an index outside the fields appends the value under a fresh key
                    // here, whereas classic SimpleJSON ignores the assignment.
                    Add(null, value);
                }
            }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        // A null or empty key gets a fresh unique one, so the item is never lost.
        public override void Add(string key, JSONNode item)
        {
            if (string.IsNullOrEmpty(key))
            {
                key = System.Guid.NewGuid().ToString();
            }
            _items[key] = item;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> item in _items)
            {
                yield return item;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> item in _items)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                sb.Append('"').Append(Escape(item.Key)).Append("\":").Append(Write(item.Value));
            }
            return sb.Append('}').ToString();
        }
    }
}
