/// <summary>
/// Reward that refills the hearts through the game controller when received. The amount goes to the
/// base but is not read here, and the UI uses the lives_refill prefab.
/// </summary>
public class LivesRefillReward : BaseReward {

    public LivesRefillReward(int amount) : base(amount) {
    }

    public override string ToString() {
        return "LivesRefillReward";
    }

    public override void ReceiveReward() {
        MonoSingleton<GameController>.Instance.RefillHearts();
    }

    public override string GetUIPrefabName() {
        return "lives_refill";
    }
}
