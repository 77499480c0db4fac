namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Side of the dialogue panel where the speaking character's name is shown.
    /// </summary>
    public enum DialogueNamePosition
    {
        Left,
        Right
    }
}
