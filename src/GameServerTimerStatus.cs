/// <summary>
/// How far a server time estimate can be trusted.
/// </summary>
public enum GameServerTimerStatus
{
    NotConnected,
    NotReliable,
    Reliable
}
