/*
 * Browser helpers, most of which throw NotSupportedException or do nothing here; only
 * GetAppRequestIds works, parsing ids out of the page query string.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public static class WebGLUtils
{
    private static Regex _requestIdRegex = new Regex(@"&request_ids=([\d,]+)");
    
    public static void AppFocus()
    {
    }

    public static string GetBrowserVersion()
    {
        throw new NotSupportedException("Not supported on this platform");
    }

    public static string GetOperatingSystem()
    {
        throw new NotSupportedException("Not supported on this platform");
    }

    public static string GetUserAgentString()
    {
        throw new NotSupportedException("Not supported on this platform");
    }

    public static string[] GetAppRequestIds()
    {
        var query = AppUtils.GetQueryString();
        // Unescaping twice also handles doubly encoded text, so "%252C" becomes "%2C" and then
        // ",".
        query = WWW.UnEscapeURL(query);
        query = WWW.UnEscapeURL(query);
        Debug.Log(query);
        // The pattern requires a preceding '&'; "&request_ids=12,34" yields ["12", "34"], and no
        // match yields null.
        Match match = _requestIdRegex.Match(query);
        if (match.Success)
        {
            return match.Groups[1].Value.Split(',');
        }
        else
        {
            return null;
        }
    }
}
