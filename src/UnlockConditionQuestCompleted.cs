/*
 * Unlock condition that holds when every quest named in a comma-separated "questname" XML
 * attribute is Complete.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Quests;
using UnityEngine;

public class UnlockConditionQuestCompleted : UnlockConditionBase
{
	private List<string> _questsNames;

	public UnlockConditionQuestCompleted()
	{
	}

	public override bool IsFullfilled()
	{
		for (int i = 0; i < this._questsNames.Count; i++)
		{
			Quest questByName = MonoSingleton<QuestSystem>.Instance.GetQuestByName(this._questsNames[i]);
			// A name that QuestSystem cannot find counts as not fulfilled. An empty list returns
			// true.
			if (questByName == null || questByName.Status != Quest.State.Complete)
			{
				return false;
			}
		}
		return true;
	}

	public override bool ReadXml(System.Xml.XmlReader subtree)
	{
		try
		{
			// The split is on commas only, so spaces stay in the names. A missing attribute throws
			// here, which is logged and returns false.
			this._questsNames = new List<string>(subtree.GetAttribute("questname").Split(new char[]
			{
				','
			}));
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
		return false;
	}
}
