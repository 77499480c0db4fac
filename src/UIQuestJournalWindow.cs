/*
 * Quest journal with quests, story photo, friends and historical photo tabs. Each open refreshes
 * every container and the match-3 level count and disables characters; closing restores the GameUI
 * HUD and re-enables them. UpdateQuests rebuilds the current day's list and progress bar, using
 * the static _prevQuestsDifference to tell whether the outstanding quest count changed since the
 * last refresh. Input blocking combines a plain block with per-quest-group blocks, and tutorial
 * arrows are recomputed whenever blocking or the quests tab changes.
 */
using Assets.Scripts.Quests;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIQuestJournalWindow : UISimpleWindow
{
    public UIQuestsContainer questsContainer;
    public UIProgressBar dailyQuestProgress;
    public TMP_Text DayNumberText;
    public TMP_Text QuestProgressText;
    public UIStoryPhotosContainer storyPhotosContainer;
    public UIJournalFriendsContainer journalFriendsContainer;
    public UIHistoricalPhotosContainer historicalPhotosContainer;

    /// <summary>
    /// The day whose quests the container currently holds; when the current day differs, the
    /// container is emptied.
    /// </summary>
    private Day _lastDay;

    public Toggle _journalStoryPhotoTab = null;
    public Toggle _journalQuestsTab = null;
    [SerializeField] private Toggle _journalHistoryPhotosTab = null;
    [SerializeField] private Toggle _journalFriendsTab = null;

    public Transform giftLights;

    [SerializeField] private GameObject _fueJournalQuestsButton = null;
    [SerializeField] private GameObject _fueJournalQuestElement = null;
    [SerializeField] private Button _m3Button = null;
    [SerializeField] private TMP_Text _m3LevelsCount = null;

    /// <summary>
    /// Static, so it is shared by every instance and kept for the whole session. Zero means no
    /// baseline has been recorded yet.
    /// </summary>
    private static int _prevQuestsDifference = 0;
    public GameObject InputBlocker;

    /// <summary>
    /// Group ids currently blocking input. Each id is stored once, no matter how many times its
    /// group blocks.
    /// </summary>
    private List<string> _questBlockers = new List<string>();

    protected override void CreateWindow()
    {
        base.CreateWindow();
        questsContainer.Init();
        storyPhotosContainer.Init();
        journalFriendsContainer.Init();
        historicalPhotosContainer.Init();

        _journalQuestsTab.onValueChanged.AddListener(OnQuestsTabValueChanged);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        UnlockInput();

        UpdateQuests();
        UpdateStoryPhotos();
        UpdateJournalFriends();
        UpdateHistoricalPhotos();

        _m3LevelsCount.text = MonoSingleton<GameController>.Instance.GetMatch3Level().ToString();


        MonoSingleton<GameController>.Instance.DisableCharacters();

        UpdateFUEElements();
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
    }

    public void OpenQuestsTab(bool open)
    {
        if (_journalQuestsTab != null)
        {
            _journalQuestsTab.group.SetAllTogglesOff();
            _journalQuestsTab.isOn = open;
        }
    }

    public void OpenHistoryPhotosTab(bool open)
    {
        if (_journalHistoryPhotosTab != null)
        {
            _journalHistoryPhotosTab.group.SetAllTogglesOff();
            _journalHistoryPhotosTab.isOn = open;
        }
    }

    public void OpenJournalFriendsTab(bool open)
    {
        if (_journalFriendsTab != null)
        {
            _journalFriendsTab.group.SetAllTogglesOff();
            _journalFriendsTab.isOn = open;
        }
    }

    public void OpenStoryPhotoTab(bool open)
    {
        if (_journalStoryPhotoTab != null)
        {
            _journalStoryPhotoTab.group.SetAllTogglesOff();
            _journalStoryPhotoTab.isOn = open;
        }
    }

    /// <summary>
    /// The quests-tab arrow shows only while that tab is not selected. The quest-element arrow
    /// shows only while InputBlocker is inactive.
    /// </summary>
    public void UpdateFUEElements()
    {
        var showTutorial = MonoSingleton<GameController>.Instance.FUE.ShouldShowCompleteQuestFUE();
        _fueJournalQuestsButton.SetActive(showTutorial && !_journalQuestsTab.isOn);
        _fueJournalQuestElement.SetActive(showTutorial && !InputBlocker.activeSelf);
    }

    /// <summary>
    /// Goes through the GameUI start handler so the ActionManager and level-limit checks apply here
    /// too.
    /// </summary>
    public void OnButtonMatch3Click()
    {
        UIGameWindow uiWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        uiWindow.OnStartMatch3ButtonClick();
    }

    public int GetAllEventPackQuestCount()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        int eventPackQuestCount = questSystem.GetUnlockedEventPackQuestsCount();

        return eventPackQuestCount;
    }

    public int GetAllCompletedEventPackQuestCount()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        int eventPackCompletedQuestCount = questSystem.GetUnlockedEventPackCompletedQuestsCount();
        return eventPackCompletedQuestCount;
    }

    private void UpdateQuests()
    {
        var day = GetCurrentDay();

        // need to check and refresh container only when day changed 
        if (_lastDay != day)
        {
            _lastDay = day;
            questsContainer.RemoveAllQuests();
        }

        // The localized key is built from the day id; id 3 gives "Day.3" in the "Quests" table.
        DayNumberText.text = Language.Get(string.Format("Day.{0}", _lastDay.Id), "Quests");

        var completeEventCount = GetAllCompletedEventPackQuestCount();
        // Outstanding quests across the day and unlocked event packs. A day with 5 quests and 2
        // done, plus 3 event-pack quests with 1 done, gives 5 + 3 - (2 + 1) = 5.
        var incompleteQuestCount = day.GetTotalQuestsCount() + GetAllEventPackQuestCount()
            - (day.GetCompletedQuestsCount() + completeEventCount);
        var previosQuestCompleted = PreviosQuestCompleted(incompleteQuestCount);

        // Texts are refreshed before completed quests are removed and new ones added. Adding is
        // told whether the outstanding count changed since the last refresh.
        questsContainer.UpdateAllTexts();
        questsContainer.RemoveCompletedQuests();
        questsContainer.AddAvalailableQuests(previosQuestCompleted);

        var completedQuestCount = day.GetCompletedQuestsCount();
        // The bar's previous value is one less than the completed count, or 0 when nothing is done
        // yet.
        float prevCompletePercent = 0;

        if (completedQuestCount > 0)
        {
            prevCompletePercent = completedQuestCount - 1;
        }

        var totalQuestCount = day.GetTotalQuestsCount();

        // With exactly one quest left, the gift lights turn on and the bar counts that quest as
        // done in advance, capped at the day total. With a total of 5 and 4 done, the display
        // reads 5 and 100%.
        if (incompleteQuestCount == 1)
        {
            giftLights.gameObject.SetActive(true);
            if (completedQuestCount < totalQuestCount)
            {
                completedQuestCount++;
            }
        }
        else
        {
            giftLights.gameObject.SetActive(false);
        }

        dailyQuestProgress.SetData(totalQuestCount, completedQuestCount, prevCompletePercent,
            previosQuestCompleted);

        // Integer arithmetic truncates: 1 done of 3 shows 33%.
        QuestProgressText.text = string.Format("{0}%", ((completedQuestCount) * 100) / totalQuestCount);
    }

    private void UpdateStoryPhotos()
    {
        storyPhotosContainer.UpdateContainer();
    }

    private void UpdateJournalFriends()
    {
        journalFriendsContainer.UpdateContainer();
    }

    private void UpdateHistoricalPhotos()
    {
        historicalPhotosContainer.UpdateContainer();
    }

    private Day GetCurrentDay()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        Chapter chapter = questSystem.GetCurrentChapter();
        Day day = chapter.GetCurrentDay();
        return day;
    }

    /// <summary>
    /// The first call (or any call while zero is stored) records the count and returns false. An
    /// unchanged count returns false; a new count is stored and returns true. For example, stored 4
    /// and now 3 gives true and stores 3.
    /// </summary>
    private bool PreviosQuestCompleted(int needQuests)
    {
        if (_prevQuestsDifference == 0)
        {
            _prevQuestsDifference = needQuests;
            return false;
        }

        if (_prevQuestsDifference == needQuests)
        {
            return false;
        }
        _prevQuestsDifference = needQuests;
        return true;
    }

    /// <summary>
    /// This block is not recorded in _questBlockers, so UnlockInputByQuest clears it too once no
    /// quest blockers remain.
    /// </summary>
    public void BlockInput()
    {
        InputBlocker.SetActive(true);
        UpdateFUEElements();
    }

    /// <summary>
    /// Also forgets every quest-group block.
    /// </summary>
    public void UnlockInput()
    {
        _questBlockers.Clear();
        InputBlocker.SetActive(false);
        UpdateFUEElements();
    }

    public void BlockInputByQuest(QuestGroup questGroup)
    {
        if (!_questBlockers.Contains(questGroup.GroupId))
        {
            _questBlockers.Add(questGroup.GroupId);
        }

        InputBlocker.SetActive(true);
        UpdateFUEElements();
    }

    /// <summary>
    /// Input unlocks only after the last blocking group has been removed.
    /// </summary>
    public void UnlockInputByQuest(QuestGroup questGroup)
    {
        _questBlockers.Remove(questGroup.GroupId);

        if (_questBlockers.Count == 0)
        {
            InputBlocker.SetActive(false);
            UpdateFUEElements();
        }
    }

    /// <summary>
    /// Arrows are recomputed only once GameController exists and the game has started.
    /// </summary>
    private void OnQuestsTabValueChanged(bool value)
    {
        if (MonoSingleton<GameController>.HasInstance && MonoSingleton<GameController>.Instance.GameStarted)
        {
            UpdateFUEElements();
        }
    }
}
