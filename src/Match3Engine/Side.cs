namespace Match3Engine
{
    /// <summary>
    /// A direction from a slot. Top is y + 1, Right is x + 1; Null is no direction.
    /// </summary>
    public enum Side
    {
        Null,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
