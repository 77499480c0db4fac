/// <summary>
/// Gives every IGameUnit hook an empty virtual body for subclasses to override.
/// </summary>
public class BaseGameUnit : IGameUnit
{
    public virtual void OnGameReset()
    {
    }

    public virtual void OnGameStart()
    {
    }

    public virtual void OnLevelChanged(string levelName)
    {
    }
}
