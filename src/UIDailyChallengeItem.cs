/*
 * List entry for one daily challenge. When its challenge is assigned, it fills the description,
 * progress and button texts and the icon, and for timed offers it runs a countdown through
 * UIUpdater. Clicking opens the progress popup for the same challenge. When the countdown finds
 * the challenge expired, it calls ChallengeTimeIsUp and destroys the entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UIDailyChallengeItem : UIObject<DailyChallenge>
{
    public Image iconImage;
    public TMP_Text descriptionTextElement;
    public TMP_Text progressTextElement;
    public TMP_Text ButtonText;
    
    [SerializeField]
    private GameObject _timerElement;
    [SerializeField]
    private UIUpdater _timerUpdater;
    [SerializeField]
    private TMP_Text _timerTextElement;


    protected override void OnOriginSet()
    {
        if (Origin == null)
        {
            Debug.LogError("Origin null. UIDailyChallengeItem");
            return;
        }

        var description = string.Empty;
        if (!string.IsNullOrEmpty(Origin.DescriptionKey))
        {
            // The localized description is a format string whose argument is the number of match-3
            // levels.
            description = string.Format(Language.Get(Origin.DescriptionKey, "Journal"),
                Origin.Match3LevelListLength());
        }

        descriptionTextElement.text = description;

        // Shows the unlocked count against the level count, such as 2 and 5, in the
        // ProgressCounter format.
        progressTextElement.text = string.Format(Language.Get("ProgressCounter", "Journal"),
            Origin.GetCurrentMatch3UnlockCount(), Origin.Match3LevelListLength());

        ButtonText.text = Language.Get("Journal.QuestComplete", "Common");
        iconImage.sprite = AssetBundlesLoader.Instance.GetBundleAssetByName<Sprite>("commonresources", Origin.IconPath);

        UpdateTimerElemets();
    }

    public void OnButtonClick()
    {
        var window = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
        window.DailyChallenge = Origin;
        window.OpenWindow();
    }

    private void UpdateTimerElemets()
    {
        // Entries without a timer object skip the timer entirely.
        if (_timerElement != null)
        {
            if (Origin.IsTimedOffer())
            {
                _timerUpdater.StartUpdater(UpdateTimerText);
                _timerElement.SetActive(true);
            }
            else
            {
                _timerUpdater.StopUpdater();
                _timerElement.SetActive(false);
            }
        }
    }

    private void UpdateTimerText()
    {
        if (Origin.Expired)
        {
            Origin.ChallengeTimeIsUp();
            Destroy(gameObject);
            return;
        }

        var secondsLeft = Origin.GetSecondsLeft();

        // A negative value leaves the last shown text unchanged.
        if (secondsLeft >= 0)
        {
            TimeSpan time = new TimeSpan(0, 0, secondsLeft);

            // Whole hours come from TotalHours so times over a day keep counting; 90061 seconds
            // shows as 25:01:01.
            var hours = (int)Math.Floor(time.TotalHours);

            _timerTextElement.text = string.Format("{0:00}:{1:00}:{2:00}", hours, time.Minutes, time.Seconds);
        }
    }
}
