/// <summary>
/// Marks a game object that turns pointer events into its own click and press callbacks.
/// </summary>
public interface IPointerEventsHandler
{
}
