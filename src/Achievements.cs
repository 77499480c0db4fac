/*
 * Reports player achievements through SocialServices and keeps the counters they depend on in
 * StorageController.Instance.Progress. Init subscribes LoseLife to GameController's OnLoseLife, so
 * a lost life resets the no-fail streak that LevelComleted builds up. Every report goes through
 * TryReportAchievement, which skips ids already listed as completed. Booster tracking treats
 * BoostsUsedCounter as a record of booster types already seen.
 */
using UnityEngine;
using Assets.Scripts.Core;

public class Achievements : MonoSingleton<Achievements>
{
	protected override void Init()
	{
		GameController.Instance.OnLoseLife.AddListener(LoseLife);
	}

	public void LevelComleted(int level)
	{
		// Completing the level that is already stored as last completed does nothing. For example,
		// with LastLevelCompleted 7, finishing 7 again is ignored, while finishing 8 stores 8 and
		// extends the streak.
		if (StorageController.Instance.Progress.LastLevelCompleted != level)
		{
			if(level == 20)
			{
				TryReportAchievement(SocialServices.AchievementIds.CompleteTutorial);
			}
		    StorageController.Instance.Progress.LastLevelCompleted = level;
		    StorageController.Instance.Progress.LevelsInRowWithOutFail++;
		    // Only these exact streak values report anything. Going from 4 to 5 reports the
		    // five-level achievement, and values 6 through 9 report nothing.
		    switch (StorageController.Instance.Progress.LevelsInRowWithOutFail)
		    {
		        case 3:		            
                    TryReportAchievement(SocialServices.AchievementIds.Complete3LevelWithOutFail);
		            break;
		        case 5:
                    TryReportAchievement(SocialServices.AchievementIds.Complete5LevelWithOutFail);
                    break;
                case 10:
                    TryReportAchievement(SocialServices.AchievementIds.Complete10LevelWithOutFail);
                    break;
                case 15:
                    TryReportAchievement(SocialServices.AchievementIds.Complete15LevelWithOutFail);
                    break;
            }
		}
	}

	public void TryReportAchievement(SocialServices.AchievementIds id)
	{
		// This only checks CompletedAchievements and never adds the id to it.
		if (!StorageController.Instance.Progress.CompletedAchievements.ContainsKey(id))
		{
			SocialServices.CompleteAchievement(id);
		}
	}

	public void LoseLife()
	{
		StorageController.Instance.Progress.LevelsInRowWithOutFail = 0;
	}

	public void TrackUseBooster(BoosterType type)
	{
		// The report fires on the second and later uses of the same booster type, because the
		// helper returns false the first time it sees a type.
		if (BoostFueIsCompleted(type))
		{
			TryReportAchievement(SocialServices.AchievementIds.UseAnyPowerOutsideTutorial);
		}
	}

	/// <summary>
	/// On first sight of a type, this records it with a count of 1 and returns false. Later calls
	/// return true and leave the count unchanged.
	/// </summary>
	bool BoostFueIsCompleted(BoosterType type)
	{		
		if (StorageController.Instance.Progress.BoostsUsedCounter.ContainsKey(type.ToString()))
		{
			return true;
		}
		else
		{
			StorageController.Instance.Progress.BoostsUsedCounter.Add(type.ToString(), 1);
		}
		return false;
	}

	public void BoosterUnlocked(BoosterType type)
	{
		// Bomb and TwoBombs share one achievement, and DynamiteAndLightning reports two. Types not
		// listed report nothing.
		switch (type)
		{
		case BoosterType.Bomb:
		case BoosterType.TwoBombs:
				TryReportAchievement(SocialServices.AchievementIds.UnlockWatermelon);
			break;
		case BoosterType.Dynamite:
				TryReportAchievement(SocialServices.AchievementIds.UnlockPumpkin);
			break;
		case BoosterType.Hammer:
				TryReportAchievement(SocialServices.AchievementIds.UnlockHammer);
			break;
		case BoosterType.Lightning:
				TryReportAchievement(SocialServices.AchievementIds.UnlockFruitMix);
			break;
		case BoosterType.Warhead:
				TryReportAchievement(SocialServices.AchievementIds.UnlockTnTbarre);
			break;
		case BoosterType.DynamiteAndLightning:
				TryReportAchievement(SocialServices.AchievementIds.UnlockFruitMix);
				TryReportAchievement(SocialServices.AchievementIds.UnlockPumpkin);

			break;
		}
	}
}
