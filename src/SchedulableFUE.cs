/*
 * Pairs a tutorial name with a schedule condition and a show condition, both run again on each
 * call, plus a flag, false by default, for delivering the tutorial through the event queue.
 */
using System;

public class SchedulableFUE
{
    private Func<bool> _shouldSheduleCondition;
    private Func<bool> _shouldLoadCondition;

    public SchedulableFUE(string fueName, Func<bool> shouldScheduleCondition, Func<bool> shouldLoadCondition, bool useQueue = false)
    {
        Name = fueName;
        _shouldSheduleCondition = shouldScheduleCondition;
        _shouldLoadCondition = shouldLoadCondition;
        UseQueue = useQueue;
    }

    public string Name { get; private set; }
    public bool UseQueue { get; private set; }

    public bool ShouldScheduleFUE()
    {
        return _shouldSheduleCondition();
    }

    public bool ShouldShowFUE()
    {
        return _shouldLoadCondition();
    }
}
