/// <summary>
/// Booster kinds. The names are read from saves and XML with Enum.Parse and name the resources
/// under "UI/Match3/Boosters/"; the values are stored in saves ("BoostsV3"), so they must not change.
/// </summary>
public enum BoosterType
{
    Lightning = 0,
    Hammer = 1,
    Bomb = 2,
    Dynamite = 3,
    Warhead = 4,
    TwoBombs = 5,
    DynamiteAndLightning = 6,
    Swap = 7,
    MegaBomb = 8,
    DepthBomb = 9
}
