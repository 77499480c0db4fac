/// <summary>
/// How a daily challenge treats a lost level: Row starts the count again, ToFirstLoss fails the
/// challenge, Normal keeps the progress. Unknown is a type string the game does not know; None
/// marks a challenge that is not set up.
/// </summary>
public enum DailyChallengeType
{
    None,
    Unknown,
    Row,
    Normal,
    ToFirstLoss
}
