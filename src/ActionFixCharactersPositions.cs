/*
 * Moves every cached character standing near one ground-plane point to a second point, as a
 * cutscene action configured from XML. ReadXml fills in the circle centre, its radius and the
 * destination from child elements. Fix then scans the storage controller's character cache and
 * writes back any matching positions. Start and ForceFinish both call Fix, so the move happens
 * whether the action plays or is skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Xml;


public class ActionFixCharactersPositions : Assets.Scripts.Cutscene.ActionBase 
{
	/// <summary>
	/// Centre of the capture circle on the X/Z plane and its radius. They are set only by ReadXml
	/// and default to zero, so a radius of zero matches no character.
	/// </summary>
	private float _prevx;
	private float _prevz;
	private float _prevradius;
	private float _newx;
	private float _newz;


	public ActionFixCharactersPositions():base()
	{
	}

	public override void Start()
	{
		base.Start();
		Fix();

	}

	public override void ForceFinish()
	{
		base.ForceFinish();
		Fix();
	}
	
	private void Fix()
	{
		// Heights are flattened to zero, so the test uses horizontal distance only. Example: with
		// centre (0,0) and radius 2, a character at (1, 5, 1) is about 1.41 away and is moved. One
		// at (2, 0, 0) is exactly 2 away and stays, because the check is strict.
		Vector3 prev = new Vector3(_prevx, 0, _prevz); 
		Vector3 next = new Vector3(_newx, 0, _newz); 

		Dictionary<string, Assets.Scripts.Core.StorageController.SCharacter> d = MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.GetCachedCharacters();
		if (d!=null)
		{
			// The keys are copied first so the loop can write entries back into d while it walks
			// them.
			var keys = new List<string>(d.Keys);
			foreach (string charName in keys)
			{
				Assets.Scripts.Core.StorageController.SCharacter character = d[charName];
				Vector3 pos = new Vector3(character.Position.x, 0, character.Position.z);
				if (Vector3.Distance(pos, prev)<_prevradius)
				{
					// The destination has Y = 0, so a moved character's stored height becomes
					// zero. The updated entry is then assigned back into the cache.
					character.Position = next;
					d[charName] = character;
				}
			}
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
				// Steps from the start tag onto its text node, whose Value is the parameter text.
				// An empty element leaves Value empty, and the numeric conversions below then
				// throw.
				subtree.Read();
				value = subtree.Value;
				switch (s)
				{
				case "prevx":
					// The invariant culture makes "1.5" parse the same on every system locale.
					_prevx = Convert.ToSingle(value, CultureInfo.InvariantCulture);
					break;
				case "prevz":
					_prevz = Convert.ToSingle(value, CultureInfo.InvariantCulture);
					break;
				case "prevradius":
					_prevradius = Convert.ToSingle(value, CultureInfo.InvariantCulture);
					break;
				case "newx":
					_newx = Convert.ToSingle(value, CultureInfo.InvariantCulture);
					break;
				case "newz":
					_newz = Convert.ToSingle(value, CultureInfo.InvariantCulture);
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
			// Any conversion failure ends parsing and logs the last element name and text read.
			// The method then returns false.
			Debug.LogError(ex.Message);
			Debug.LogErrorFormat("{0} {1}", new object[] { s, value });
		}
		return false;
	}
}
