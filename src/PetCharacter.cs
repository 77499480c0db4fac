/*
 * Scene character for a pet that mirrors its PetAnimal's eating state and turns it into UI icons
 * and clicks. Update polls server time each frame against a cached copy of the last eating time.
 * When the interval has passed it moves the pet to NeedEat or GetReward, and when it has not it
 * moves the pet back to BetweenEating, each time refreshing the icon and raising OnEatStateChange.
 * OnBuildingClick routes a click to feeding or to the reward popup, and UpdatePetInfo re-syncs the
 * cached time afterwards.
 */
using System;
using CharacterSystem;
using UnityEngine;

public class PetCharacter : BaseCharacter
{
    public bool Eat;
    public PetAnimal AnimalPet;

    /// <summary>
    /// Copied from AnimalPet.LastEatTime only by UpdatePetInfo, so a change to the pet's time takes
    /// effect here after that call.
    /// </summary>
    private int _lastEatTime;
    private PetAnimal.EatState _currentEatState;

    public event Action<PetAnimal.EatState> OnEatStateChange;

    public void UpdatePetInfo()
    {
        if (AnimalPet == null)
        {
            return;
        }
        _lastEatTime = AnimalPet.LastEatTime;
        if (OnEatStateChange != null)
        {
            OnEatStateChange(AnimalPet.CurrentEatState);
        }

        _currentEatState = AnimalPet.CurrentEatState;
        UpdateIcon();
    }


    /// <summary>
    /// Hides the base Start with new; if CreatePetCharacter has not linked a pet yet, the pet is
    /// found by character name in MagicBox.
    /// </summary>
    public new void Start()
    {
        if (AnimalPet == null)
        {
            AnimalPet = MonoSingleton<GameController>.Instance.MagicBox.GetPetAnimalByName(characterName);
        }
        UpdatePetInfo();
    }

    public int GetRemainingTime()
    {
        var timeResult = GameServer.Instance.GetServerTime();
        // Seconds left until the next meal, clamped at 0: last meal at 1000, an interval of 3600
        // and now 2000 give 2600.
        int time = _lastEatTime + AnimalPet.TimeBetweenEating - timeResult.value;
        return time > 0 ? time : 0;
    }

    public void Update()
    {
        if (AnimalPet != null)
        {
            var timeResult = GameServer.Instance.GetServerTime();

            if (_lastEatTime > timeResult.value)
            {
                _lastEatTime = timeResult.value;
            }

            if (_lastEatTime + AnimalPet.TimeBetweenEating <= timeResult.value)
            {
                // Only the resting states advance; NeedEat and GetReward are left as they are
                // until the player acts.
                if (AnimalPet.CurrentEatState == PetAnimal.EatState.BetweenEating ||
                    AnimalPet.CurrentEatState == PetAnimal.EatState.Unlocked)
                {
                    if (AnimalPet.CurrentEatingCount >= AnimalPet.EatingCount)
                    {
                        AnimalPet.SetEatState(PetAnimal.EatState.GetReward);

                    }
                    else
                    {
                        AnimalPet.CurrentEatState = PetAnimal.EatState.NeedEat;
                    }
                    UpdateIcon();
                    if (OnEatStateChange != null)
                    {
                        // UpdateIcon has just copied the pet's new state into _currentEatState, so
                        // listeners receive the new state.
                        OnEatStateChange(_currentEatState);
                    }
                }
            }

            // Covers a pet still in NeedEat after the cached time was moved forward, returning it
            // to BetweenEating.
            if (_lastEatTime + AnimalPet.TimeBetweenEating > timeResult.value
                && AnimalPet.CurrentEatState == PetAnimal.EatState.NeedEat)
            {
                AnimalPet.CurrentEatState = PetAnimal.EatState.BetweenEating;
                UpdateIcon();
                if (OnEatStateChange != null)
                {
                    OnEatStateChange(_currentEatState);
                }
            }
        }
    }

    public void FeedEat()
    {
        CharacterAI.RunRandomSpecialAction();
    }

    public void UpdateIcon()
    {
        if (AnimalPet != null)
        {
            _currentEatState = AnimalPet.CurrentEatState;
        }
        // NeedEat and GetReward show an icon; any other state removes it.
        switch (_currentEatState)
        {
            case PetAnimal.EatState.NeedEat:
                CharacterIconsContainer.AddCharacterIcon(this, PetAnimal.EatState.NeedEat);
                break;
            case PetAnimal.EatState.GetReward:
                CharacterIconsContainer.AddCharacterIcon(this, PetAnimal.EatState.GetReward);
                break;
            default:
                CharacterIconsContainer.RemoveCharacterIcon(this);
                break;
        }
    }

    public UICharacterIconsContainer CharacterIconsContainer
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").characterIconsContainer;
        }
    }

    public int GetCurrentTimestamp()
    {
        return DateTimeUtils.GetCurrentTime();
    }

    public override void OnBuildingClick(PetAnimal.EatState state)
    {
        switch (state)
        {
            case PetAnimal.EatState.NeedEat:

                AnimalPet.GetFeedPet();
                break;
            case PetAnimal.EatState.GetReward:
                var rewPopup = UIMainController.Instance.GetWindow<UIPetRewardPopup>("PetRewardPopup");
                rewPopup.SetData(AnimalPet);

                // The reward is drawn before the popup opens, but it is applied, and the timer
                // reset, only in the popup's callback.
                var rew = AnimalPet.TakePetReward();
                rewPopup.SetData(rew);
                rewPopup.OpenPopup(x =>
                {
                    AnimalPet.ApplyPetReward(rew);
                    UpdatePetInfo();
                });
                break;
        }

        UpdatePetInfo();
    }
}
