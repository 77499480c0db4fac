namespace Match3Engine
{
    /// <summary>
    /// Marks match-3 objects that are kept in pools.
    /// </summary>
    public interface IPoolable
    {
    }
}
