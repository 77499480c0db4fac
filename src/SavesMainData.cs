/// <summary>
/// The level and coins of one save, shown side by side when a save conflict is resolved.
/// </summary>
public class SavesMainData
{
    public int level;

    public int coins;
}
