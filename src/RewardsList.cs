/*
 * Builds a list of rewards from a JSON array. Each entry names a RewardType in fieldName and gives
 * a string amount. The list can then be received all at once, or searched for its first coin
 * reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class RewardsList {
    public List<BaseReward> Rewards;

    public RewardsList(JSONArray rewardsJSON, string fieldName = "id") {
        Rewards = new List<BaseReward>();

        for (int i = 0; i < rewardsJSON.Count; i++) {
            // The type name is matched case-insensitively. Enum.Parse and int.Parse throw on an
            // unknown name or a non-numeric amount, so one bad entry stops construction.
            RewardType type = (RewardType)Enum.Parse(typeof(RewardType), (string)rewardsJSON[i][fieldName], true);
            int amount = int.Parse((string)rewardsJSON[i]["amount"]);
            BaseReward reward = BaseReward.CreateRewardByType(type, amount);
            Rewards.Add(reward);
        }
    }

    public void ReceiveAllRewards()
    {
        Rewards.ForEach(x => x.ReceiveReward());
    }

    public CoinsReward GetCoinsReward()
    {
        // Returns null when the list has no CoinsReward.
        return Rewards.FirstOrDefault(x => x is CoinsReward) as CoinsReward;
    }
}
