/// <summary>
/// Schemes of the Authorization header sent to the game server.
/// </summary>
public enum GameServerAuthType
{
    Session,
    Bearer,
    Facebook
}
