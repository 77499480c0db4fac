/*
 * Magic box window with wardrobe, pets and shop containers, switched by toggles that share a
 * toggle group. The containers are initialised once in CreateWindow and refreshed on every
 * OpenWindow, and characters are disabled while the window is open. Closing re-enables them,
 * restores the GameUI HUD if that window exists, and 0.7 s later asks DailyChallenges to show the
 * "dc_chest" tutorial. InputBlocker is switched by BlockInput and UnlockInput, and each open
 * starts unblocked.
 */
using Assets.Scripts.Quests;
using UnityEngine;
using UnityEngine.UI;

public class UIMagicBoxWindow : UIBaseWindow
{
    public UIWardrobeContainer wardrobeContainer;
    public UIPetsContainer petsContainer;
    public UIShopContainer shopContainer;

    [SerializeField] public Toggle _wardropeSkin = null;
    [SerializeField] public Toggle _gardenTab = null;
    [SerializeField] private Toggle _petsTab = null;
    [SerializeField] private Toggle _shopTab = null;

    public Transform giftLights;
    public GameObject InputBlocker;

    public CharacterSkin SelectedSkin;

    /// <summary>
    /// Tab state is read live from the toggles, so it reflects whichever tab the player last
    /// selected.
    /// </summary>
    public bool IsSkinsTabOpened
    {
        get { return _wardropeSkin.isOn; }
    }

    public bool IsPetsTabOpened
    {
        get { return _petsTab.isOn; }
    }

    public bool IsMyShopTabOpened
    {
        get { return _shopTab.isOn; }
    }

    /// <summary>
    /// GetComponent runs on every access; nothing is cached.
    /// </summary>
    public RectTransform MyShopTabTr
    {
        get { return _shopTab.GetComponent<RectTransform>(); }
    }

    public RectTransform PetsTabTr
    {
        get { return _petsTab.GetComponent<RectTransform>(); }
    }

    public RectTransform SkinsTabTr
    {
        get { return _wardropeSkin.GetComponent<RectTransform>(); }
    }

    protected override void CreateWindow()
    {
        base.CreateWindow();
        wardrobeContainer.Init();
        petsContainer.Init();
        shopContainer.Init();
    }

    /// <summary>
    /// Input is unlocked before the refresh, so a block left over from the last session never
    /// carries into a new open.
    /// </summary>
    public override void OpenWindow()
    {
        base.OpenWindow();

        UnlockInput();

        UpdateCharacterSkins();
        UpdatePets();
        UpdateShop();

        MonoSingleton<GameController>.Instance.DisableCharacters();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        if (UIMainController.Instance.HasWindow("GameUI"))
        {
            UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            if (gameWindow != null)
            {
                gameWindow.ShowHUD();
            }
        }

        MonoSingleton<GameController>.Instance.EnableCharacters();

        // The daily-challenge tutorial is delayed 0.7 s after closing; the second argument is
        // passed as null.
        InvokeHelper.Invoke(() =>
        {
            MonoSingleton<GameController>.Instance.DailyChallenges.ShowFUE("dc_chest", null);
        }, 0.7f);
    }

    /// <summary>
    /// Every toggle in the group is turned off first. Passing false therefore leaves no tab
    /// selected. The toggle is null-checked but its group is assumed to be set.
    /// </summary>
    public void OpenJournalWardrobeTab(bool open)
    {
        if (_wardropeSkin != null)
        {
            _wardropeSkin.group.SetAllTogglesOff();
            _wardropeSkin.isOn = open;
        }
    }

    public void OpenSuperGardenTab(bool open)
    {
        if (_gardenTab != null)
        {
            _gardenTab.group.SetAllTogglesOff();
            _gardenTab.isOn = open;
        }
    }

    public void OpenPetsTab(bool open)
    {
        if (_petsTab != null)
        {
            _petsTab.group.SetAllTogglesOff();
            _petsTab.isOn = open;
        }
    }

    public void OpenShopTab(bool open)
    {
        if (_shopTab != null)
        {
            _shopTab.group.SetAllTogglesOff();
            _shopTab.isOn = open;
        }
    }

    private void UpdateCharacterSkins()
    {
        wardrobeContainer.UpdateContainer();
    }

    private void UpdatePets()
    {
        petsContainer.UpdateContainer();
    }

    private void UpdateShop()
    {
        shopContainer.UpdateContainer();
    }

    /// <summary>
    /// Current day of the current chapter from the QuestSystem singleton; the chapter is assumed
    /// non-null.
    /// </summary>
    private Day GetCurrentDay()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        Chapter chapter = questSystem.GetCurrentChapter();
        Day day = chapter.GetCurrentDay();
        return day;
    }

    public void BlockInput()
    {
        InputBlocker.SetActive(true);
    }

    public void UnlockInput()
    {
        InputBlocker.SetActive(false);
    }
}
