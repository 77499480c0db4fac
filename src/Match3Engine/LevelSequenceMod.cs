namespace Match3Engine
{
    /// <summary>
    /// None for a single level chosen by progress; Default for a daily challenge sequence.
    /// </summary>
    public enum LevelSequenceMod
    {
        None,
        Default
    }
}
