/*
 * A highest-priority queued event that runs the zero quests and counts as done once the
 * ActionManager is no longer running.
 */
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;

public class RunZeroQuestsGameEvent : BaseGameEvent
{
    public RunZeroQuestsGameEvent() : base(GameEventsPriority.Highest)
    {
    }

    public override string GetName()
    {
        return "runzeroquests";
    }

    public override bool IsCompleted()
    {
        return !ActionManager.Instance.IsRunning;
    }

    public override void Start()
    {
        QuestSystem.Instance.RunZeroQuests();
    }
}
