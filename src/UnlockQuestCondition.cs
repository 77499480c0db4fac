/*
 * Unlock condition that holds when a GameController exists and its MagicBox shop element with the
 * stored id is unlocked.
 */
using System;
using UnityEngine;

public class UnlockQuestCondition : UnlockConditionBase
{
	private string _elementId;

	public UnlockQuestCondition()
	{
	}

	public override bool IsFullfilled()
	{
		// With no GameController instance, this returns false without looking up the element.
		return MonoSingleton<GameController>.HasInstance && MonoSingleton<GameController>.Instance.MagicBox.GetShopElementByName(this._elementId).Unlocked;
	}

	public override bool ReadXml(System.Xml.XmlReader subtree)
	{
		try
		{
			this._elementId = subtree.GetAttribute("elementId");
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
		return false;
	}
}
