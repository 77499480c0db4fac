namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// How the "match3level" condition compares its level count with the player's level.
    /// </summary>
    public enum CompareType
    {
        Equal,
        Less,
        More
    }
}
