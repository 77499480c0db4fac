/*
 * Base for queued game events: each instance takes a creation-order Index from a shared static
 * counter and a priority, and subclasses supply a name, a start action and a completion check.
 */
using System;

public class GameEventArgs {}

public class MailEventArgs : GameEventArgs
{
    public string MailId { get; set; }
}

public class ValueChangedArgs<T> : GameEventArgs
{
    public T Old { get; set; }
    public T New { get; set; }
}

public abstract class BaseGameEvent
{
    private static int _counter;

    public BaseGameEvent(GameEventsPriority priority = default(GameEventsPriority))
    {
        // Index takes the counter before it is incremented, so the first event created gets 0.
        Index = _counter;
        Priority = priority;

        _counter++;
    }

	public GameEventsPriority Priority { get; private set; } 
    public long Index { get; private set; }

    /// <summary>
    /// Получить исходный приоритет эвента
    /// </summary>
    public int GetPriorityValue()
    {
        return (int) Priority;
    }

    public abstract string GetName();
    public abstract void Start();
    public abstract bool IsCompleted();

}
