/*
 * Bundles several booster rewards; receiving the pack receives each one in list order, while the
 * pack's own amount stays 0.
 */
using System.Collections.Generic;

public class BoostsPackReward : BaseReward
{
    List<BoosterReward> _boosterRewards;

    public BoostsPackReward(List<BoosterReward> list)
    {
        _boosterRewards = list;
    }

    public override string GetUIPrefabName()
    {
        throw new System.NotSupportedException();
    }

    public override void ReceiveReward()
    {
        _boosterRewards.ForEach(x => x.ReceiveReward());
    }
}
