/*
 * Event payloads: the base keeps the source GameObject, fixed at construction, and settable
 * pointer data; the click and press subclasses each add a settable duration.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractArgs
{
    public InteractArgs(GameObject source)
    {
        Source = source;
    }

    public GameObject Source { get; private set; }
    public PointerEventData PointerData { get; set; }
}

public class InteractClickArgs : InteractArgs
{
    public InteractClickArgs(GameObject source) : base(source)
    {
    }

    public float ClickDuration { get; set; }
}

public class InteractPressArgs : InteractArgs
{
    public InteractPressArgs(GameObject source) : base(source)
    {
    }

    public float PressDuration { get; set; }
}
