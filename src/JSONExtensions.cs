/*
 * Extension methods that add fields to a JSONObject: one escapes string values first, and the
 * others skip the field when the value is zero, false, null or empty.
 */
using SimpleJSON;
using System;

public static class JSONExtensions
{
    public static void AddFieldEscaped(this JSONObject json, string name, string value)
    {
        // Null is passed through as it is; only non-null text goes through JSONNode.Escape.
        json.AddField(name, value == null ? null : JSONNode.Escape(value));
    }

    public static void AddFieldIfNotZero(this JSONObject json, string name, int value)
    {
        if (value != 0)
        {
            json.AddField(name, value);
        }
    }

    public static void AddFieldIfNotZero(this JSONObject json, string name, float value)
    {
        // The comparison is exact, so any nonzero float, however small, is written.
        if (value != 0f)
        {
            json.AddField(name, value);
        }
    }

    public static void AddFieldIfTrue(this JSONObject json, string name, bool value)
    {
        if (value)
        {
            json.AddField(name, value);
        }
    }

    public static void AddFieldIfNotNullAndNotEmpty(this JSONObject json, string name, string value)
    {
        if (!String.IsNullOrEmpty(value))
        {
            json.AddField(name, value);
        }
    }
}
