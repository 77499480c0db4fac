/*
 * Runs game events one at a time. Events are held by name. On each Update, while the queue is
 * activated and no action is running, a finished current event is cleared and open windows get a
 * completion notice. The next event is then started, and open windows get a start notice.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Cutscene;

public class GameEventsQueue : BaseGameUnit
{
	private Dictionary<string, BaseGameEvent> _dict = new Dictionary<string, BaseGameEvent>();
	private BaseGameEvent _currentEvent;
    private bool _activated;

    private UIEventsArgs _geStarted = new UIEventsArgs {eventType = UIEventType.GameEventStarted };
    private UIEventsArgs _geCompleted = new UIEventsArgs { eventType = UIEventType.GameEventCompleted };

    public bool IsActive { get { return _activated && _currentEvent != null; } }

    public void Enqueue(BaseGameEvent ge)
    {
        // Names are unique: an event whose name is already queued or currently running is dropped
        // without notice.
        if (IsExists(ge.GetName())) return;

        _dict.Add(ge.GetName(), ge);
    }

    public void Dequeue()
    {
        _currentEvent = GetNext();

        if (_currentEvent != null)
        {
            _currentEvent.Start();
            UIMainController.Instance.NotifyActiveWindows(_geStarted);
        }
    }

	public void Update()
    {
        if (!_activated) return;
        if (ActionManager.HasInstance && ActionManager.Instance.IsRunning) return;

        if (_currentEvent != null && _currentEvent.IsCompleted())
        {
            _currentEvent = null;
            UIMainController.Instance.NotifyActiveWindows(_geCompleted);
        }

        // Runs right after a completion, so the next event can start in the same Update.
        if (_currentEvent == null) Dequeue();
        
    }

    public override void OnLevelChanged(string levelName)
    {
        _activated = "GardenScene".Equals(levelName);
    }

    public override void OnGameReset()
    {
        _activated = true;
    }

    private bool IsExists(string name)
    {
	    return (_currentEvent != null && name.Equals(_currentEvent.GetName())) || _dict.ContainsKey(name);
    }

    private BaseGameEvent GetNext()
    {
        if (_dict.Count == 0) return null;

	    // Picks the highest priority value, then the lowest Index among those events. For values
	    // 2, 2, 1 with Indexes 5, 3, 7, the event with Index 3 wins.
	    var maxPriority = _dict.Values.Max(x => x.GetPriorityValue());

	    long minIndex = _dict.Values.Where(x => x.GetPriorityValue() == maxPriority).Min(x => x.Index);
        BaseGameEvent res = _dict.Values.First(x => x.Index == minIndex);

	    _dict.Remove(res.GetName());
        return res;
    }
}
