namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Action played on a dialogue object by the "dialogueanimation" step. The window hides every
    /// object when its panel hides, so a later step shows an object again.
    /// </summary>
    public enum DialogueObjectActionType
    {
        Show,
        Hide
    }
}
