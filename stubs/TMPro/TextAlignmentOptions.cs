// Stand-in for TextMesh Pro: TextAlignmentOptions, where the text sits in its rectangle.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }
}
