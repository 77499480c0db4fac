/*
 * Holds a request's sender, operation, key and localization name, with an id list that the
 * constructor creates empty.
 */
using System.Collections.Generic;

public class Request
{
    public Request()
    {
        Ids = new List<string>();
    }

    public List<string> Ids;

    public string SenderName;
    public string SenderId;
    public string Operation;
    public string Key;
    public string LocalizationName { get; set; }
}
