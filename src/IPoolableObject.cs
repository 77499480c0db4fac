/// <summary>
/// A UI element kept by UIPool: InitPool runs once when the copy is created, Reset when it is
/// returned to the pool.
/// </summary>
public interface IPoolableObject
{
    void InitPool();

    void Reset();
}
