/// <summary>
/// Server time in unix seconds with its reliability.
/// </summary>
public class GameServerTimerResult
{
    public GameServerTimerStatus status;

    public int value;
}
