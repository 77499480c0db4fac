/*
 * Turns a named character's AI behaviour on or off according to the enable flag, then finishes at
 * once. Start checks for a missing character or AI and logs an error, ending without a change in
 * either case. ForceFinish runs Start first and then the base ForceFinish, so skipping the action
 * still applies the flag.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionIdleEnable : ActionBase
	{
		public string Character;

		/// <summary>
		/// Passed directly to the character AI's Enable call. It is false by default when the XML
		/// has no "enable" element.
		/// </summary>
		public bool enable;

		public ActionIdleEnable()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			CharacterSystem.BaseCharacter character = MonoSingleton<GameController>.Instance.GetCharacterByName(Character);
			if (character == null)
			{
				// A missing character is logged and the action ends without changing anything.
				Debug.LogErrorFormat("ActionIdleEnable: do not found character by name. Name {0}", Character);
				Finish();
				return;
			}
			MainCharacterAI ai = character.CharacterAI;
			if (ai == null)
			{
				// A character without a MainCharacterAI is handled the same way: logged, then
				// finished.
				Debug.LogErrorFormat("ActionIdleEnable: do not found MainCharacterAI Script on object. Name {0}", Character);
				Finish();
				return;
			}
			ai.Enable(enable);
			Finish();
		}

		public override void Finish()
		{
			base.Finish();
		}

		public override void ForceFinish()
		{
			// Start runs before the base ForceFinish, so the AI change and Finish both happen
			// before the forced finish.
			Start();
			base.ForceFinish();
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
					case "enable":
						enable = Convert.ToBoolean(value);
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
				// After a parse failure the character name is cleared, so Start looks up an empty
				// name instead of a partly read one.
				this.Character = string.Empty;
				Debug.LogError(ex.Message);
				Debug.LogErrorFormat("{0} {1}", new object[] {s, value});
			}
			return false;
		}
	}
}
