// Stand-in for the JSONObject library (global namespace), written from the game's calls: build an
// object or array with AddField/SetField/Add, read JSON text with new JSONObject(text), and print it
// with ToString(). Strings are printed as given, between quotes, with no escaping of their own: the
// callers escape what needs it (JSONExtensions.AddFieldEscaped), and strings read from text keep
// their escapes, so they print back unchanged. A new JSONObject() is null until a field (it becomes
// an object) or an item (it becomes an array) is added, and prints "null" while empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    public bool useInt;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
        }
    }

    public JSONObject(string json)
    {
        int pos = 0;
        CopyFrom(ReadValue(json, ref pos));
        SkipSpace(json, ref pos);
        if (pos != json.Length)
        {
            throw new FormatException("JSONObject: unexpected text at " + pos);
        }
    }

    // Items of an array, fields of an object; 0 for a value.
    public int Count
    {
        get { return list == null ? 0 : list.Count; }
    }

    private static JSONObject StringValue(string s)
    {
        return s == null ? new JSONObject() : new JSONObject(Type.STRING) { str = s };
    }

    private static JSONObject IntValue(long v)
    {
        return new JSONObject(Type.NUMBER) { i = v, n = v, useInt = true };
    }

    private static JSONObject FloatValue(float v)
    {
        // Goes through the float's shortest text, so 0.1f prints as 0.1.
        return new JSONObject(Type.NUMBER) { n = double.Parse(v.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) };
    }

    private static JSONObject BoolValue(bool v)
    {
        return new JSONObject(Type.BOOL) { b = v };
    }

    public void Add(string val)
    {
        Add(StringValue(val));
    }

    public void Add(JSONObject obj)
    {
        if (type == Type.NULL)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        if (type != Type.ARRAY)
        {
            throw new InvalidOperationException("JSONObject: Add on a " + type);
        }
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val)
    {
        AddField(name, StringValue(val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, IntValue(val));
    }

    public void AddField(string name, long val)
    {
        AddField(name, IntValue(val));
    }

    public void AddField(string name, float val)
    {
        AddField(name, FloatValue(val));
    }

    public void AddField(string name, bool val)
    {
        AddField(name, BoolValue(val));
    }

    // Not in the library, yet the game calls it (AnalyticsWeb): a SimpleJSON node goes in as the JSON it prints, any
    // other value as the JSON Json.NET writes for it.
    public void AddField(string name, object val)
    {
        AddField(name, new JSONObject(val is SimpleJSON.JSONNode ? val.ToString() : Newtonsoft.Json.JsonConvert.SerializeObject(val)));
    }

    public void AddField(string name, JSONObject obj)
    {
        if (type == Type.NULL)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        if (type != Type.OBJECT)
        {
            throw new InvalidOperationException("JSONObject: AddField on a " + type);
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    // Replaces the field when it is there, else adds it.
    public void SetField(string name, long val)
    {
        int index = keys == null ? -1 : keys.IndexOf(name);
        if (index < 0)
        {
            AddField(name, val);
        }
        else
        {
            list[index] = IntValue(val);
        }
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    private void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                sb.Append('"').Append(str).Append('"');
                break;
            case Type.NUMBER:
                sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                    {
                        sb.Append(',');
                    }
                    sb.Append('"').Append(keys[k]).Append("\":");
                    list[k].Print(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                    {
                        sb.Append(',');
                    }
                    list[k].Print(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private void CopyFrom(JSONObject o)
    {
        type = o.type;
        list = o.list;
        keys = o.keys;
        str = o.str;
        n = o.n;
        i = o.i;
        useInt = o.useInt;
        b = o.b;
    }

    // Reading JSON text. Strings keep their escapes as written (see the top of the file).
    private static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos]))
        {
            pos++;
        }
    }

    private static char Peek(string s, int pos)
    {
        if (pos >= s.Length)
        {
            throw new FormatException("JSONObject: unexpected end of text");
        }
        return s[pos];
    }

    private static JSONObject ReadValue(string s, ref int pos)
    {
        SkipSpace(s, ref pos);
        char c = Peek(s, pos);
        if (c == '{' || c == '[')
        {
            bool isObject = c == '{';
            char close = isObject ? '}' : ']';
            var result = new JSONObject(isObject ? Type.OBJECT : Type.ARRAY);
            pos++;
            SkipSpace(s, ref pos);
            if (Peek(s, pos) == close)
            {
                pos++;
                return result;
            }
            while (true)
            {
                SkipSpace(s, ref pos);
                if (isObject)
                {
                    if (Peek(s, pos) != '"')
                    {
                        throw new FormatException("JSONObject: key expected at " + pos);
                    }
                    string name = ReadRawString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (Peek(s, pos++) != ':')
                    {
                        throw new FormatException("JSONObject: ':' expected at " + (pos - 1));
                    }
                    result.AddField(name, ReadValue(s, ref pos));
                }
                else
                {
                    result.Add(ReadValue(s, ref pos));
                }
                SkipSpace(s, ref pos);
                c = Peek(s, pos++);
                if (c == close)
                {
                    return result;
                }
                if (c != ',')
                {
                    throw new FormatException("JSONObject: ',' or '" + close + "' expected at " + (pos - 1));
                }
            }
        }
        if (c == '"')
        {
            return StringValue(ReadRawString(s, ref pos));
        }
        int start = pos;
        while (pos < s.Length && ",:]} \t\r\n{[\"".IndexOf(s[pos]) < 0)
        {
            pos++;
        }
        string token = s.Substring(start, pos - start);
        switch (token)
        {
            case "true":
                return BoolValue(true);
            case "false":
                return BoolValue(false);
            case "null":
                return new JSONObject();
        }
        long l;
        if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
        {
            return IntValue(l);
        }
        double d;
        if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        {
            return new JSONObject(Type.NUMBER) { n = d };
        }
        throw new FormatException("JSONObject: value expected at " + start);
    }

    // Returns the text between the quotes as written, escapes included.
    private static string ReadRawString(string s, ref int pos)
    {
        int start = ++pos;
        while (Peek(s, pos) != '"')
        {
            pos += Peek(s, pos) == '\\' ? 2 : 1;
        }
        return s.Substring(start, pos++ - start);
    }
}
