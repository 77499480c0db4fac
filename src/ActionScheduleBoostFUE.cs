/*
 * Gives the player a starter amount of one booster type and schedules that booster's unlock
 * tutorial, but only when the type is unlocked and the player holds none. The booster type comes
 * from the XML "type" element. Start and ForceFinish both run the same check-and-grant step.
 */
using System;
using System.Xml;
using UnityEngine;

public class ActionScheduleBoostFUE : Assets.Scripts.Cutscene.ActionBase 
{
	public BoosterType boosterType;

	public ActionScheduleBoostFUE()
		:	base()
	{
	}


	public override void Start()
	{
		base.Start();
		Schedule();
	}

	public override void ForceFinish()
	{
		base.ForceFinish();
		Schedule();
	}

	private void Schedule()
	{
		// Both conditions must hold: the booster type is not locked and its count is zero or
		// below. If either fails, nothing is granted or scheduled.
		if (!MonoSingleton<GameController>.Instance.IsBoosterLocked(boosterType) &&
			MonoSingleton<GameController>.Instance.GetBoosterCount(boosterType) <= 0)
		{
			// The amount granted comes from the global game settings, not from the action's XML.
			MonoSingleton<GameController>.Instance.AddBooster(boosterType, ResourceManager.GetGameSettings().boosterRewardAmount);
			FUEController fue = MonoSingleton<GameController>.Instance.FUE;
			// The tutorial key is derived from the booster type, so each type schedules its own
			// unlock tutorial.
			fue.ScheduleFUE(fue.GetUnlockBoosterFUEKey(boosterType));
		}
	}

	public override bool ReadXml(XmlReader subtree, Assets.Scripts.Quests.Quest parent, Assets.Scripts.Cutscene.ActionStage stage)
	{
		base.ReadXml(subtree, parent, stage);
		string s = string.Empty;
		string value = string.Empty;
		try
		{
			subtree.MoveToContent();
			while (subtree.Read())
			{
				if (subtree.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				s = subtree.Name;
				subtree.Read();
				value = subtree.Value;
				switch (s)
				{
				case "type":
					// Parsing ignores case, so "Hammer" and "hammer" match the same member. An
					// unknown name throws, which makes ReadXml log it and return false.
					boosterType = (BoosterType)Enum.Parse(typeof(BoosterType), value, true);
					break;
				case "donotwaitforfinish":
					DoNotWaitForFinish = Convert.ToBoolean(value);
					break;
				default:
					Debug.LogFormat("Unknown parameter: {0} : {1}", new object[] { s, value });
					break;
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
			Debug.LogErrorFormat("{0} {1}", new object[] { s, value });
		}
		return false;
	}
}
