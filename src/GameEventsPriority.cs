/// <summary>
/// Priority of a queued game event; a larger value runs first.
/// </summary>
public enum GameEventsPriority
{
    Normal = 0,
    High = 1,
    Highest = 2
}
