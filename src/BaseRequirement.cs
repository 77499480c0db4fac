/// <summary>
/// Base for requirement checks; each subclass reports completion through IsCompleted.
/// </summary>
public abstract class BaseRequirement
{
    public abstract bool IsCompleted();
}
