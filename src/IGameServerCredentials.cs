/// <summary>
/// Anything that can authorize a game-server request with the given scheme.
/// </summary>
public interface IGameServerCredentials
{
    bool IsAuthorized(GameServerAuthType authType);

    string GetAuthorizationString(GameServerAuthType authType);
}
