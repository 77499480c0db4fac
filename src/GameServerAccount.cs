using Facebook.Unity;

/// <summary>
/// A game-server identity: id and token kept on the device, plus the session of the current login
/// and the date of the last save the server accepted (not persisted, so an account starts
/// unsynchronized).
/// </summary>
public class GameServerAccount : IGameServerCredentials
{
    public GameServerAccount(string id, string token, string session)
    {
        Id = id;
        Token = token;
        Session = session;
        // An account made from a login answer already holds its session, so it is linked.
        LinkingState = string.IsNullOrEmpty(session) ? AccountLinkingState.None : AccountLinkingState.Linked;
    }

    public string Id { get; private set; }

    public string Token { get; private set; }

    public string Session { get; private set; }

    public AccountLinkingState LinkingState { get; private set; }

    /// <summary>
    /// Server date of the last accepted save; 0 until the account is synchronized.
    /// </summary>
    public long SaveDate { get; set; }

    /// <summary>
    /// Body of the state.save request in flight, or null.
    /// </summary>
    public JSONObject InProgressSaveRequestBody { get; set; }

    /// <summary>
    /// Newest body waiting for the in-flight state.save to finish, or null.
    /// </summary>
    public JSONObject DelayedSaveRequestBody { get; set; }

    public void StartLinking()
    {
        LinkingState = AccountLinkingState.Linking;
    }

    public void Unlink()
    {
        LinkingState = AccountLinkingState.None;
        Session = null;
    }

    public void SetLinked(string session)
    {
        Session = session;
        LinkingState = AccountLinkingState.Linked;
    }

    public void UpdateSessionId(string session)
    {
        Session = session;
    }

    public bool IsSynchronized()
    {
        return SaveDate > 0;
    }

    public bool IsAuthorized(GameServerAuthType authType)
    {
        switch (authType)
        {
            case GameServerAuthType.Session:
                return !string.IsNullOrEmpty(Session);
            case GameServerAuthType.Bearer:
                return !string.IsNullOrEmpty(Token);
            case GameServerAuthType.Facebook:
                return FacebookActions.IsFacebookLoggedIn();
        }
        return false;
    }

    public string GetAuthorizationString(GameServerAuthType authType)
    {
        switch (authType)
        {
            case GameServerAuthType.Bearer:
                return ConstantsNetwork.BEARER_AUTH + " " + Token;
            case GameServerAuthType.Facebook:
                return ConstantsNetwork.FACEBOOK_AUTH + " " + AccessToken.CurrentAccessToken.TokenString;
            default:
                return ConstantsNetwork.SESSION_AUTH + " " + Session;
        }
    }
}
