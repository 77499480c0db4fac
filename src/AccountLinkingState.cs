/// <summary>
/// Login state of a game-server account: None until a login starts, Linking while link.login is
/// in flight, Linked once the account holds a session.
/// </summary>
public enum AccountLinkingState
{
    None,
    Linking,
    Linked
}
