// Stand-in for the SimpleJSON library (classic API): JSONNode, the base of every node, with the
// members the game calls. Every value is kept as its text (JSONData); the As* properties parse that
// text, so a quoted "12" or "true" reads as a number or a bool. A key or index that is not there
// reads as a missing node: it == null, its Value is "", its As* give 0/false, its AsObject/AsArray
// give null, and assigning to it (Value, As*, or a key/index of it) puts the value into the parent.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set { throw new InvalidOperationException("SimpleJSON: this node has no keys"); }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set { throw new InvalidOperationException("SimpleJSON: this node has no items"); }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { throw new InvalidOperationException("SimpleJSON: this node holds no value"); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string key, JSONNode item)
        {
            throw new InvalidOperationException("SimpleJSON: this node has no items");
        }

        public virtual void Add(JSONNode item)
        {
            Add(null, item);
        }

        // True only for the node that stands for a missing key or index (or a JSON null).
        internal virtual bool IsMissing
        {
            get { return false; }
        }

        public int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public bool AsBool
        {
            get
            {
                bool b;
                return bool.TryParse(Value, out b) && b;
            }
            set { Value = value ? "true" : "false"; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? null : new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        // A missing node equals null; against a string, the node's text is compared.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null))
            {
                return false;
            }
            if (b == null)
            {
                return a.IsMissing;
            }
            string s = b as string;
            return s != null && a is JSONData && a.Value == s;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static JSONNode Parse(string text)
        {
            return JSON.Parse(text);
        }

        public static string Escape(string text)
        {
            var sb = new StringBuilder(text.Length + 8);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        // Writes a child inside an object or array; a missing node or a null child is JSON null.
        internal static string Write(JSONNode node)
        {
            return ReferenceEquals(node, null) || node.IsMissing ? "null" : node.ToString();
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
