/// <summary>
/// Reward kinds; the names are parsed case-insensitively from offers, store products, invitation
/// settings and magicbox.xml.
/// </summary>
public enum RewardType
{
    Coins,
    RandomCoins,
    LivesRefill,
    OneLiveRefill,
    BoosterHammer,
    BoosterTwoBombs,
    BoosterLightning,
    BoosterDynamiteAndLightning,
    BoosterSwap,
    BoosterDepthBomb,
    BoosterMegaBomb
}
