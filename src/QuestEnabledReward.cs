/// <summary>
/// Reward that, when received, enqueues a RunZeroQuestsGameEvent on the garden-scene event queue.
/// QuestId is stored but not read here.
/// </summary>
public class QuestEnabledReward : BaseReward
{
    public QuestEnabledReward(string questId)
    {
        QuestId = questId;
    }
    public string QuestId { get; private set; }
    public override void ReceiveReward()
    {
        MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.Enqueue(
            new RunZeroQuestsGameEvent());
    }
}
