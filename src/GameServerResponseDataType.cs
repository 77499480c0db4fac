/// <summary>
/// Expected shape of the "data" field of a game-server response.
/// </summary>
public enum GameServerResponseDataType
{
    Empty,
    JSONClass,
    JSONArray
}
