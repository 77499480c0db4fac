namespace Match3Engine
{
    /// <summary>
    /// An effect or object that takes the colour of a chip id.
    /// </summary>
    public interface IPainter
    {
        void SetColor(int color);
    }
}
