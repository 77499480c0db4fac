namespace Match3
{
    /// <summary>
    /// Progress of a daily challenge; saved as its number in the challenge history.
    /// </summary>
    public enum DailyChallengeState
    {
        None,
        Progress,
        Completed,
        Failed
    }
}
