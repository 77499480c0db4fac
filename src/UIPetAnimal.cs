/*
 * Journal tile for one pet that shows its picture, lock state and feeding progress, and turns
 * clicks into feed and reward actions. The matching PetCharacter is looked up lazily from
 * GameController by character name. The tile subscribes to it in Start so that eat-state changes
 * redraw the icons, and unsubscribes in OnDestroy. Selection goes through the parent
 * UIPetsContainer, which deselects the other tiles and shows this pet's title text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPetAnimal : UILockedObject
{
    private PetCharacter _pCharacter;
    public GameObject NeedEatIcon;
    public GameObject GetRewardIcon;
    public GameObject BetweenEatIcon;
    public Image TimerLineImage;
    public Button GetRewardButton;
    public Button FeedPetButton;
    private bool isActive;
    
    private PetCharacter PCharacter
    {
        get
        {
            // Retries on each access while no character is found and GameController exists, so a
            // lookup made too early is repeated later.
            if (_pCharacter == null && MonoSingleton<GameController>.HasInstance)
            {
                _pCharacter = (PetCharacter)MonoSingleton<GameController>.Instance.GetCharacterByName(Origin.CharacterName);
            }
            return _pCharacter;
        }
        set
        {
            _pCharacter = value;
        }
    }

    public override void Awake()
    {
        base.Awake();
        GetRewardButton.onClick.AddListener(OnButtonTakeRewardClick);
        FeedPetButton.onClick.AddListener(OnButtonFeedPetClick);
    }

    public void Start()
    {
        if (PCharacter != null)
        {
            PCharacter.OnEatStateChange += PCharOnOnEatStateChange;
        }
    }

    private void OnDestroy()
    {
        if (PCharacter != null)
        {
            PCharacter.OnEatStateChange -= PCharOnOnEatStateChange;
        }
    }

    public void Update()
    {
        PetAnimal pAnimal = Origin as PetAnimal;
        if (pAnimal != null && PCharacter != null && pAnimal.CurrentEatState == PetAnimal.EatState.BetweenEating)
        {
            int remainingTime = PCharacter.GetRemainingTime();
            
                // The float cast avoids integer division, so 30 left of 120 gives 0.75; the lower
                // clamp keeps a sliver of the bar visible right after eating, when progress is 0.
                float progress = 1f - (float) remainingTime / pAnimal.TimeBetweenEating;
                TimerLineImage.fillAmount = Mathf.Clamp(progress, 0.05f, 1f);
        }
    }
    
    private void PCharOnOnEatStateChange(PetAnimal.EatState state)
    {
        ShowProgressIcon(state);
    }

    protected override void OnOriginSet()
    {
    }

    public override void UpdateImage()
    {
        
        PhotoImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>(
            "commonresources",
            "Pets",
            Origin.SpriteName, "png", true);
        
        // Only unlocked pets show the photo, normal text and eat-state icons; the locked branch
        // leaves the icons as they were.
        if (Origin.Unlocked)
        {
            PhotoImage.enabled = true;
            LockedSprite.SetActive(false);
            textElement.gameObject.SetActive(true);
            textElementWhenLocked.gameObject.SetActive(false);
            if (Origin as PetAnimal != null)
            {
                ShowProgressIcon((Origin as PetAnimal).CurrentEatState);
            }
        }
        else
        {
            textElement.gameObject.SetActive(false);
            textElementWhenLocked.gameObject.SetActive(true);
            LockedSprite.SetActive(true);
            ActiveSprite.SetActive(false);
        }

        SetBottomTextValue();
    }

    public void ShowProgressIcon(PetAnimal.EatState state)
    {
        // Each known state shows one icon; only NeedEat exposes the feed button and only GetReward
        // the reward button, and any other state hides everything.
        switch (state)
        {
            case PetAnimal.EatState.BetweenEating:
                BetweenEatIcon.SetActive(true);
                NeedEatIcon.SetActive(false);
                GetRewardIcon.SetActive(false);
                GetRewardButton.gameObject.SetActive(false);
                FeedPetButton.gameObject.SetActive(false);
                break;
            case PetAnimal.EatState.NeedEat:
                BetweenEatIcon.SetActive(false);
                NeedEatIcon.SetActive(true);
                GetRewardIcon.SetActive(false);
                GetRewardButton.gameObject.SetActive(false);
                FeedPetButton.gameObject.SetActive(true);
                break;
            case PetAnimal.EatState.GetReward:
                BetweenEatIcon.SetActive(false);
                NeedEatIcon.SetActive(false);
                GetRewardIcon.SetActive(true);
                GetRewardButton.gameObject.SetActive(true);
                FeedPetButton.gameObject.SetActive(false);
                break;
            default:
                BetweenEatIcon.SetActive(false);
                NeedEatIcon.SetActive(false);
                GetRewardIcon.SetActive(false);
                GetRewardButton.gameObject.SetActive(false);
                FeedPetButton.gameObject.SetActive(false);
                break;
        }
    }

    public override void OnIconSkinClick()
    {
        UIPetsContainer container = ParentContainer as UIPetsContainer;
        // Clicking the tile that is already selected skips the deselection pass but still
        // refreshes the title and state.
        if (container != null && container.SelectedPetElement != this)
        {
            container.SelectedPetElement = this;
            container.SwitchAllPetTabs(this);
        }

        if (container != null)
        {
            PetAnimal pet = Origin as PetAnimal;
            if (pet != null)
            {
                // The localized text takes the pet's time between meals, in hours, as {0}.
                container.ChangeTitleText(string.Format(Language.Get("PetsTabText." + pet.CharacterName, "Journal"),
                    pet.GetTimeBetweenEatingToHours()));
            }
        }
        
        SetState(true);
    }

    public void SetBottomTextValue()
    {
        if (textElement == null || textElementWhenLocked == null)
        {
            return;
        }
        
        string value;
        // Checks run in order: active first, then locked, then Available. An unlocked, Available
        // pet shows the already-got text, while an unlocked pet that is not Available shows its
        // character name.
        if (isActive)
        {
            value = string.Format(Language.Get("AppliedSkin", "Journal"));
        }
        else if (!Origin.Unlocked)
        {
            value = Language.Get("JournalFriends.Unavailable.Name", "Journal");
        }
        else if (Origin.Available)
        {
            value = string.Format(Language.Get("PetTab.AlreadyGet", "Common"));
        }
        else
        {
            value = Language.Get(Origin.CharacterName, "Journal");
        }

        textElementWhenLocked.text = value;
        textElement.text = value;
    }

    public void OnButtonFeedPetClick()
    {
        PetAnimal pet = Origin as PetAnimal;
        if (pet != null)
        {
            pet.GetFeedPet();
        }

        // Refreshes the character, then redraws the icons from the pet's eat state after feeding.
        PCharacter.UpdatePetInfo();
        ShowProgressIcon(pet.CurrentEatState);
    }

    private void OnButtonTakeRewardClick()
    {

        UIMainController controller = UIMainController.Instance;
        UIPetRewardPopup popup = controller.GetWindow<UIPetRewardPopup>("PetRewardPopup");
        PetAnimal pet = Origin as PetAnimal;
        if (pet != null)
        {
            // The reward is taken from the pet before the popup opens but applied only when the
            // popup's callback runs; the icons are redrawn at once from the state after taking.
            popup.SetData(pet);
            BaseReward rew = pet.TakePetReward();
            popup.SetData(rew);
            popup.OpenPopup(delegate(PopupCallbackParameters x){
                pet.ApplyPetReward(rew);
                PCharacter.UpdatePetInfo();
            });
            ShowProgressIcon(pet.CurrentEatState);
        }
    }
}
