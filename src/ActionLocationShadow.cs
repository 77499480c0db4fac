/*
 * Switches the shadow of a named location to one of two states, given by the side flag, through
 * the game controller's location manager. Start applies the change and finishes at once, and
 * ForceFinish applies it too, so skipping the action gives the same result.
 */
using System.Xml;
using System;
using UnityEngine;

public class ActionLocationShadow : Assets.Scripts.Cutscene.ActionBase 
{
	public string locationName;
	/// <summary>
	/// Passed straight to ChangeLocationShadow. It is read from the "side" element, and false is
	/// the default when that element is absent.
	/// </summary>
	[HideInInspector] public bool side;

	public ActionLocationShadow()
		:	base()
	{

	}


	public override void Start()
	{
		base.Start();
		ChangeLocationShadow();
		Finish();
	}

	public override void ForceFinish()
	{
		base.ForceFinish();
		ChangeLocationShadow();
	}

	private void ChangeLocationShadow()
	{
		// With a null or empty name nothing is changed, but Start still finishes the action.
		if (!String.IsNullOrEmpty(this.locationName))
		{
			MonoSingleton<GameController>.Instance.Locations.ChangeLocationShadow(this.locationName, side);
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
				// Element names are matched case-sensitively, so only the lower-case forms are
				// recognised.
				case "locationname":
					this.locationName = value;
					break;
				case "side":
					this.side = Convert.ToBoolean(value);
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
