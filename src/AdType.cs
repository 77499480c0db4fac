/// <summary>
/// Kinds of ads the game shows.
/// </summary>
public enum AdType
{
    RewardedVideo
}
