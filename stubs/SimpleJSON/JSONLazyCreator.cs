// Stand-in for the SimpleJSON library (classic API): the node handed out for a key or index that is
// not there (and for a JSON null). It == null and reads as empty; giving it a value (Value, As*, or
// a key/index of its own) puts that value into its parent under its key, or appends it when it came
// from an index.
namespace SimpleJSON
{
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode _parent;
        private readonly string _key;
        private JSONNode _created;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            _parent = parent;
            _key = key;
        }

        internal override bool IsMissing
        {
            get { return true; }
        }

        private T Set<T>(T node) where T : JSONNode
        {
            if (_key != null)
            {
                _parent[_key] = node;
            }
            else
            {
                _parent.Add(node);
            }
            _created = node;
            return node;
        }

        public override string Value
        {
            get { return string.Empty; }
            set
            {
                if (_created is JSONData && _key == null)
                {
                    _created.Value = value;
                }
                else
                {
                    Set(new JSONData(value));
                }
            }
        }

        public override JSONNode this[string key]
        {
            get { return _created != null ? _created[key] : new JSONLazyCreator(this, key); }
            set { (_created as JSONClass ?? Set(new JSONClass()))[key] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return _created != null ? _created[index] : new JSONLazyCreator(this, null); }
            set { (_created as JSONArray ?? Set(new JSONArray()))[index] = value; }
        }

        public override void Add(string key, JSONNode item)
        {
            if (key == null)
            {
                (_created as JSONArray ?? Set(new JSONArray())).Add(item);
            }
            else
            {
                (_created as JSONClass ?? Set(new JSONClass())).Add(key, item);
            }
        }
    }
}
