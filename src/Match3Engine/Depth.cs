namespace Match3Engine
{
    /// <summary>
    /// Sorting order offsets for layers drawn over the field.
    /// </summary>
    public enum Depth
    {
        interactiveShell = 20
    }
}
