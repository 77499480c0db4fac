/// <summary>
/// Outcome of a game-server request: Ok, a transport failure (WWWError) or an error answered by the
/// server ("status":"error").
/// </summary>
public enum GameServerResponseStatus
{
    Ok,
    WWWError,
    GameError
}
