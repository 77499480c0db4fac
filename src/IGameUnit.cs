/// <summary>
/// A part of the game that GameController resets and tells about scene changes.
/// </summary>
public interface IGameUnit
{
    void OnGameReset();

    void OnLevelChanged(string levelName);
}
