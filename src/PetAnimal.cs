/*
 * Models an unlockable pet's feeding cycle against server time. After unlocking, the pet moves
 * between BetweenEating and NeedEat as TimeBetweenEating seconds pass since LastEatTime. Each
 * feeding raises CurrentEatingCount, and reaching EatingCount switches to GetReward. A weighted
 * random reward is then drawn, and applying it restarts the count. CreatePetCharacter spawns the
 * scene character and links it back so the character can mirror these fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class PetAnimal : BaseLockedObject
{
    public enum EatState
    {
        Unlocked,
        BetweenEating,
        NeedEat,
        GetReward
    }

    public Vector3 StartPosition;
    public int EatingCount;
    public int TimeBetweenEating;
    public int LastEatTime;
    public int CurrentEatingCount;
    public EatState CurrentEatState;
    public List<RewardWithWeight> PetAnimalRewards = null;

    private PetCharacter petCharacter;

    public bool WasBorn { get; set; }

    /// <summary>
    /// Looked up lazily by CharacterName and cached; it stays null until the character exists in
    /// the scene, so callers check it.
    /// </summary>
    protected PetCharacter PCharacter
    {
        get
        {
            if (petCharacter == null)
            {
                petCharacter = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterName) as PetCharacter;
            }

            return petCharacter;
        }
    }

    public void ReadPetRewards(XmlReader reader)
    {
        PetAnimalRewards = new List<RewardWithWeight>();
        while (reader.ReadToFollowing("rewardwithweight"))
        {
            var weight = System.Convert.ToInt32(reader.GetAttribute("weight"));
            var amount = System.Convert.ToInt32(reader.GetAttribute("amount"));
            // Type names are matched case-insensitively; Enum.Parse throws on an unknown name.
            var type = System.Enum.Parse(typeof(RewardType), reader.GetAttribute("type"), true);
            var reward = BaseReward.CreateRewardByType((RewardType)type, amount);
            var rewardWithWeight = new RewardWithWeight { reward = reward, weight = weight };
            PetAnimalRewards.Add(rewardWithWeight);
            // Reads extra reward parameters from the current element after the reward has been
            // created.
            reward.ReadAdditionalParamsFromXml(reader);
        }
    }

    internal void UnlockPetAndCreateCharacter(bool fastCreate = false)
    {
        Unlocked = true;
        CreatePetCharacter(fastCreate);
    }

    void CreatePetCharacter(bool fastCreate = false)
    {
        // fastCreate places the character directly and caches it in storage; otherwise an
        // ActionAddCharacter cutscene action adds it with AI enabled.
        if (fastCreate)
        {
            MonoSingleton<GameController>.Instance.CreateCharacterInScene(CharacterName, StartPosition, new Vector3(0f, 180f, 0f), true);
            var result = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterName);
            if (result == null)
                return;

            var mainCharacterAi = result.CharacterAI;
            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.AddCharactersInCache(result);
        }
        else
        {
            new Assets.Scripts.Cutscene.ActionAddCharacter
            {
                characterName = CharacterName,
                characterPosition = StartPosition,
                AIEnabled = true
            }.Start();
        }

        WasBorn = true;

        if (PCharacter != null)
        {
            PCharacter.AnimalPet = this;
            PCharacter.UpdatePetInfo();
        }
        MonoSingleton<AnalyticsController>.Instance.TrackChallangePetUsed(CharacterName);
    }

    public int GetTimeBetweenEatingToHours()
    {
        // Integer division truncates, so 5400 seconds gives 1 hour.
        return TimeBetweenEating / 60 / 60;
    }

    public void SetEatState(EatState state)
    {
        CurrentEatState = state;
    }

    public void GetFeedPet()
    {
        var timeResult = GameServer.Instance.GetServerTime();
        // Without a reliable server time it only opens the lost-connection popup and leaves the
        // feeding state unchanged.
        if (timeResult.status != GameServerTimerStatus.Reliable)
        {
            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupActionRequireNetwork(
               (x) => { });
            return;
        }


        LastEatTime = timeResult.value;

        CurrentEatingCount++;

        // With EatingCount 3, the third feeding makes CurrentEatingCount 3 and switches to
        // GetReward; the first two go back to BetweenEating.
        if (CurrentEatingCount >= EatingCount)
        {
            CurrentEatState = EatState.GetReward;

        }
        else
        {
            SetEatState(EatState.BetweenEating);
        }

        if (PCharacter != null)
        {
            PCharacter.FeedEat();
            MonoSingleton<AnalyticsController>.Instance.TrackChallangePetFed(Id, CurrentEatingCount);
        }
    }

    public BaseReward TakePetReward()
    {
        // Weighted pick: with weights 5, 3, 2 the total is 10 and rndValue falls in 0..9. For 6
        // the running sum reaches 5 (no match) and then 8 (6 < 8), so the second reward is chosen.
        // Each entry's chance is its weight over the total.
        int randomWeight = PetAnimalRewards.Sum(x => x.weight);
        var rndValue = Random.Range(0, randomWeight);

        var aggr = 0;
        var result = PetAnimalRewards.Find(x =>
        {
            aggr += x.weight;
            return rndValue < aggr;
        });
        return result.reward;
    }

    public void ApplyPetReward(BaseReward reward)
    {
        var timeResult = GameServer.Instance.GetServerTime();
        if (timeResult.status != GameServerTimerStatus.Reliable)
        {
            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupActionRequireNetwork(
                (x) => { });
            return;
        }


        LastEatTime = timeResult.value;
        // Reset the count and restart the interval from now so the cycle begins again after the
        // reward.
        CurrentEatingCount = 0;
        SetEatState(EatState.BetweenEating);
        reward.ReceiveReward();
        MonoSingleton<AnalyticsController>.Instance.TrackChallangePetReward(reward.ToString(), reward.GetAmount());
    }


    public void RecalculateTimer()
    {
        var timeResult = GameServer.Instance.GetServerTime();
        CurrentEatState = EatState.BetweenEating;

        // A stored time later than the server's is pulled back to now, so the wait computed below
        // is at most one interval.
        if (LastEatTime > timeResult.value)
        {
            LastEatTime = timeResult.value;
        }

        if (LastEatTime + TimeBetweenEating <= timeResult.value)
        {
            CurrentEatState = EatState.NeedEat;
        }

        // GetReward is checked last so it overrides NeedEat once enough feedings are counted.
        if (CurrentEatingCount >= EatingCount)
        {
            CurrentEatState = EatState.GetReward;

        }
    }

}

public struct RewardWithWeight
{
    public BaseReward reward;
    public int weight;
}
