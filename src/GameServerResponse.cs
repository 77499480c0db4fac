/*
 * Carries one call's outcome: status, error message and code, raw text, and parsed object or array
 * data.
 */
using SimpleJSON;
using UnityEngine;

public class GameServerResponse
{
    public GameServerResponseStatus status;
    public string gameErrorMessage;
    public int errorCode;
    public string responseString;
    public GameServerResponseDataType dataType;
    public JSONClass data;
    public JSONArray arrayData;
}
