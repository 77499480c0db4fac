/*
 * Holds a cutscene for a fixed time or until the player presses the dialogue window's accept
 * button. Start chooses the mode. For a timed pause, Update compares the game clock against the
 * stored end time. In wait-for-key mode, only the button callback can finish the action.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionPause : ActionBase
	{
		public float Duration;
		public bool WaitForAnyKey;

		/// <summary>
		/// The game time after which a timed pause ends. It is set only when WaitForAnyKey is
		/// false.
		/// </summary>
		private float _endTime;

		public ActionPause()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			if (WaitForAnyKey)
			{
				UICharacterDialogueWindow dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
				// OnAcceptButtonClick is registered as the accept button's handler, and it is this
				// action's only way to finish in key mode.
				dialogueWindow.ShowAcceptButton(OnAcceptButtonClick);
			}
			else
			{
				// Example: a Duration of 2 at Time.time 10 gives 12. With a Duration of zero or
				// less, the first Update that sees a later time ends the pause.
				this._endTime = Time.time + Duration;
			}
		}

		public override void Finish()
		{
			base.Finish();
		}

		public override void Update()
		{
			if (WaitForAnyKey)
			{
				return;
			}
			// The comparison is strict, so the pause ends on the first frame whose time is past
			// _endTime.
			if (this._endTime < Time.time)
			{
				Finish();
			}
		}

		private void OnAcceptButtonClick()
		{
			Finish();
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
					case "pressanykey":
						WaitForAnyKey = Convert.ToBoolean(value);
						break;
					case "duration":
						Duration = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
						break;
					default:
						// Unknown parameters are logged as errors here, while the other actions
						// log them as plain messages. There is no "donotwaitforfinish" case.
						Debug.LogErrorFormat("Unknown parameter: {0}:{1}", new object[] { s, value });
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
