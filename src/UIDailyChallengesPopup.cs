/*
 * Lists the player's available daily challenges. The container is initialized before the base
 * window is created. On each open the container is refilled and the "dc_open" tutorial is
 * requested, both only when the controller returns a non-null dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Match3Engine;


public class UIDailyChallengesPopup : UIPopupWindow
{
    public UIChallengesInboxContainer ChallengesContainer;

    public UIDailyChallengesPopup()
	{
		
	}

    protected override void CreateWindow()
    {
        ChallengesContainer.Init();
        base.CreateWindow();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        Dictionary<string, DailyChallenge> challenges = GameController.Instance.DailyChallenges.GetAvailableDailyChallenges();
        if (challenges != null)
        {
            ChallengesContainer.UpdateContainer(challenges);

            ShowFue();
        }
    }

    private void ShowFue()
    {
        GameController.Instance.DailyChallenges.ShowFUE("dc_open");
    }

    public void Close()
	{
        CloseWindow();
	}

    public override void CloseWindow()
    {
        base.CloseWindow();
    }
    

	public void Process()
	{
		
	}

	public void ItemClicked(UIRequestItem info)
	{
				
	}
}
