/// <summary>
/// Receives the parsed answer of a game-server request.
/// </summary>
public delegate void GameServerCallback(GameServerResponse response);
