/*
 * Adds and removes idle action stages on a named character's AI in one step, then finishes at
 * once. Each "add" or "remove" XML element appends one stage name to its list, so repeated
 * elements build up lists. ForceFinish runs the same Start path, so a skipped action applies the
 * same changes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionIdleAnimations : ActionBase
	{
		public string Character;

		/// <summary>
		/// Stage names to add to and remove from the character's AI. Each XML element appends one
		/// entry and nothing clears the lists.
		/// </summary>
		public List<string> ToAdd = new List<string>();
		public List<string> ToRemove = new List<string>();

		private float _endTime;

		public ActionIdleAnimations()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			// DoNotWaitForFinish is forced on here, and ReadXml has no case to set it.
			DoNotWaitForFinish = true;
			MainCharacterAI ai = MonoSingleton<GameController>.Instance.GetCharacterByName(Character).CharacterAI;
			// Additions run before removals, so a name that appears in both lists is removed in
			// the end.
			foreach(string a in ToAdd)
			{
				ai.AddActionStage(a, false);
			}

			foreach(string r in ToRemove)
			{
				ai.RemoveActionsStage(r);
			}

			Finish();
		}

		public override void Finish()
		{
			base.Finish();
		}

		public override void ForceFinish()
		{
			base.ForceFinish();
			// Start is run after the base ForceFinish, and that in turn calls Finish.
			Start();
		}

		public override bool ReadXml(XmlReader subtree, Assets.Scripts.Quests.Quest parent, ActionStage stage)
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
					case "character":
						Character = value;
						break;
					case "add":
						ToAdd.Add(value);
						break;
					case "remove":
						ToRemove.Add(value);
						break;
					default:
						Debug.LogFormat("Unknown parameter: {0}:{1}", new object[] {s, value});
						break;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
				Debug.LogErrorFormat("{0} {1}", new object[] {s, value});
			}
			return false;
		}
	}
}
