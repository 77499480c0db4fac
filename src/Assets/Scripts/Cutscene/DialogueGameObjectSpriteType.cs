namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Layer of a dialogue object that a "changedialoguesprite" step replaces: the character's
    /// body or the face drawn over it.
    /// </summary>
    public enum DialogueGameObjectSpriteType
    {
        Body,
        Face
    }
}
