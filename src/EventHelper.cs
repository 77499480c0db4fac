/*
 * Extension methods that let a callback that may be null be written as action.SafeCall(...), for
 * plain actions, one-argument actions and UnityAction<T>.
 */
using System;
using UnityEngine.Events;

/// <summary>
/// Calls a delegate only when it is set.
/// </summary>
public static class EventHelper
{
    public static void SafeCall(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public static void SafeCall<T>(this Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }

    /// <summary>
    /// UnityAction&lt;T&gt; is a delegate type separate from Action&lt;T&gt; and does not convert
    /// to it, so it needs its own overload.
    /// </summary>
    public static void SafeCall<T>(this UnityAction<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }
}
