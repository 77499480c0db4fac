/*
 * Removes a named character from the scene through the game controller and finishes at once.
 * ForceFinish performs the same removal, so a skipped cutscene ends with the character gone too.
 * The name comes from the XML "charactername" element.
 */
using System;
using System.Xml;
using UnityEngine;
using CharacterSystem;


namespace Assets.Scripts.Cutscene
{
	internal class ActionRemoveCharacter : ActionBase

	{
		public string characterName;

		public ActionRemoveCharacter()
				:	base()
		{

		}


		public override void Start()
		{
			base.Start();
			RemoveCharacter();
			// Finishes straight after the removal, so the stage does not wait on this action.
			Finish();
		}

		public override void ForceFinish()
		{
			base.ForceFinish();
			RemoveCharacter();
		}

		private void RemoveCharacter()
		{
			// The name is passed as read from the XML, without any check here for null or empty.
			MonoSingleton<GameController>.Instance.RemoveCharacterFromScene(this.characterName);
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
					case "charactername":
						characterName = value;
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
}
