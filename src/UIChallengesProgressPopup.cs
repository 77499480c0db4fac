/*
 * Shows how far a daily challenge has progressed and starts its match-3 levels. On open it loads
 * the reward icon and picks the five, seven or ten-slot row that fits the level count. It hides
 * the other rows and marks slots completed up to the unlock count. Play registers the challenge as
 * current and sets the level sequence before any level loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Match3Engine;
using Match3;





public class UIChallengesProgressPopup : UIPopupWindow
{
	public DailyChallenge DailyChallenge;
    public Button PlayButton;
    public Image RewardImage;

    public List<UIChallengesProgressElement> ProgressAreaTenElements;
    public List<UIChallengesProgressElement> ProgressAreaSevenElements;
    public List<UIChallengesProgressElement> ProgressAreaFiveElements;

    protected override void CreateWindow()
    {
        if (PlayButton != null)
        {
            PlayButton.onClick.AddListener(OpenStartMarch3Window);
        }
        base.CreateWindow();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        RewardImage.sprite = AssetBundlesLoader.Instance.GetBundleAssetByName<Sprite>("commonresources", DailyChallenge.IconPath, true);
        
        GenerateProgressElements();
    }

    private void GenerateProgressElements()
    {
        int countLevelList = DailyChallenge.Match3LevelListLength();
        List<UIChallengesProgressElement> listCurrent;
        // 5 levels or fewer use the five-slot row, 6 to 7 the seven-slot row, and anything more
        // the ten-slot row. Each row is shown or hidden through the parent of its first element.
        if(countLevelList <= 5)
        {
            listCurrent = ProgressAreaFiveElements;
            ProgressAreaTenElements[0].transform.parent.gameObject.SetActive(false);
            ProgressAreaSevenElements[0].transform.parent.gameObject.SetActive(false);
        }
        else if(countLevelList > 5 && countLevelList <= 7)
        {
            listCurrent = ProgressAreaSevenElements;
            ProgressAreaTenElements[0].transform.parent.gameObject.SetActive(false);
            ProgressAreaFiveElements[0].transform.parent.gameObject.SetActive(false);
        }
        else
        {
            listCurrent = ProgressAreaTenElements;
            ProgressAreaSevenElements[0].transform.parent.gameObject.SetActive(false);
            ProgressAreaFiveElements[0].transform.parent.gameObject.SetActive(false);
        }
        listCurrent[0].transform.parent.gameObject.SetActive(true);
        int countCompletedMatch = DailyChallenge.GetCurrentMatch3UnlockCount();
        // Every slot is first marked incomplete, then slots below the unlock count are marked
        // complete. Example: 6 levels with 2 unlocked uses the seven-slot row, with slots 0 and 1
        // complete and slots 2 to 5 not.
        for(int i=0; i< countLevelList; i++)
        {
            if (listCurrent.Count > 0)
            {
                listCurrent[i].UpdateElement(false);
                if (i < countCompletedMatch)
                {
                    listCurrent[i].UpdateElement(true);
                }
            }
        }
    }

    public void Close()
	{
		CloseWindow();
	}

    public override void CloseWindow()
    {
        base.CloseWindow();
    }

	public void OpenStartMarch3Window()
	{
        if (DailyChallenge == null)
        {
            return;
        }

        GameController.Instance.DailyChallenges.SetCurrentPlayingChallenge(DailyChallenge);

        int[] matchLevels = DailyChallenge.GetMatch3Levels(true);

        LevelLoadController.SetLevelSequence(LevelSequenceMod.Default, matchLevels, DailyChallenge.Match3LevelListLength());

        // Levels are started only when no match-3 session is running. Without a SceneLoader the
        // scene is loaded directly, and the challenge state and end time are left untouched on
        // that path.
        if (SessionAssistant.main == null)
		{
            if (SceneLoader.Instance == null)
            {
                SceneManager.LoadScene("Match3Scene");
            }
            else
            {
                DailyChallenge.CurrentState = DailyChallengeState.Progress;
                DailyChallenge.SaveEndTime();

                SceneLoader.Instance.TryStartMatch3();
            }
		}
	}
}
