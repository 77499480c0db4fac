/// <summary>
/// Reward that adds GetAmount() hearts through the game controller when received. Its UI prefab is
/// oneliverefill.
/// </summary>
public class OneLiveRefillReward : BaseReward {

    public OneLiveRefillReward(int amount) : base(amount) {
    }

    public override string ToString() {
        return "OneLiveRefillReward";
    }

    public override string GetUIPrefabName() {
        return "oneliverefill";
    }

    public override void ReceiveReward() {
        MonoSingleton<GameController>.Instance.AddHearts(GetAmount());
    }
}
