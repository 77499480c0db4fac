namespace Assets.Scripts.UI.Windows
{
    /// <summary>
    /// Side from which the quest notification slides in.
    /// </summary>
    public enum QuestAnimationType
    {
        Left,
        Right
    }
}
