// Stand-in for the SimpleJSON library (classic API): JSON.Parse, the reader of JSON text. Strings are
// unescaped; numbers, true and false are kept as their text (JSONData); null becomes a missing node
// (it == null, and is written back as null). Text that is not an object, array or string is taken
// whole as one value. Broken objects or arrays throw a FormatException.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Malformed text throws a FormatException that names a position. SimpleJSON's own parser
        /// throws a plain Exception, so a catch of Exception covers both.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            string trimmed = text.Trim();
            if (trimmed.Length == 0 || (trimmed[0] != '{' && trimmed[0] != '[' && trimmed[0] != '"'))
            {
                return new JSONData(trimmed);
            }
            int pos = 0;
            JSONNode root = ReadValue(trimmed, ref pos, null, null);
            SkipSpace(trimmed, ref pos);
            if (pos != trimmed.Length)
            {
                throw new FormatException("SimpleJSON: unexpected text at " + pos);
            }
            return root;
        }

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
                throw new FormatException("SimpleJSON: unexpected end of text");
            }
            return s[pos];
        }

        // parent and key are only used to place a JSON null as a missing node.
        private static JSONNode ReadValue(string s, ref int pos, JSONNode parent, string key)
        {
            SkipSpace(s, ref pos);
            char c = Peek(s, pos);
            if (c == '{')
            {
                pos++;
                var obj = new JSONClass();
                SkipSpace(s, ref pos);
                if (Peek(s, pos) == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (Peek(s, pos) != '"')
                    {
                        throw new FormatException("SimpleJSON: key expected at " + pos);
                    }
                    string name = ReadString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (Peek(s, pos) != ':')
                    {
                        throw new FormatException("SimpleJSON: ':' expected at " + pos);
                    }
                    pos++;
                    obj[name] = ReadValue(s, ref pos, obj, name);
                    SkipSpace(s, ref pos);
                    c = Peek(s, pos++);
                    if (c == '}')
                    {
                        return obj;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("SimpleJSON: ',' or '}' expected at " + (pos - 1));
                    }
                }
            }
            if (c == '[')
            {
                pos++;
                var arr = new JSONArray();
                SkipSpace(s, ref pos);
                if (Peek(s, pos) == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    arr.Add(ReadValue(s, ref pos, arr, null));
                    SkipSpace(s, ref pos);
                    c = Peek(s, pos++);
                    if (c == ']')
                    {
                        return arr;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("SimpleJSON: ',' or ']' expected at " + (pos - 1));
                    }
                }
            }
            if (c == '"')
            {
                return new JSONData(ReadString(s, ref pos));
            }
            int start = pos;
            while (pos < s.Length && ",:]} \t\r\n{[\"".IndexOf(s[pos]) < 0)
            {
                pos++;
            }
            if (pos == start)
            {
                throw new FormatException("SimpleJSON: value expected at " + pos);
            }
            string token = s.Substring(start, pos - start);
            if (token == "null")
            {
                return new JSONLazyCreator(parent, key);
            }
            return new JSONData(token);
        }

        private static string ReadString(string s, ref int pos)
        {
            pos++; // opening quote
            var sb = new StringBuilder();
            while (true)
            {
                char c = Peek(s, pos++);
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                c = Peek(s, pos++);
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length)
                        {
                            throw new FormatException("SimpleJSON: broken \\u escape at " + pos);
                        }
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    default: sb.Append(c); break; // \" \\ \/
                }
            }
        }
    }
}
