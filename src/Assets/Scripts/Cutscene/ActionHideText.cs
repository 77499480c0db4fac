/*
 * Hides the dialogue bubble and the dialogue panel while leaving the dialogue window itself open.
 * Start issues the hide, and Update waits until the window's dialogue animation has stopped before
 * finishing. ForceFinish fetches the window itself and hides the parts only when the window is
 * completely open.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionHideText : ActionBase
	{
		private UICharacterDialogueWindow _dialogueWindow;

		public ActionHideText()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			_dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
			_dialogueWindow.DialogueBubble.Hide();
			// The argument false is passed to HideDialoguePanel. Completion is detected later from
			// the animation state.
			_dialogueWindow.HideDialoguePanel(false);
		}

		public override void Finish()
		{
			base.Finish();
		}

		public override void ForceFinish()
		{
			base.ForceFinish();
			// The window is fetched again because _dialogueWindow is only set by Start.
			this._dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
			// The hide is applied only to a completely open window; otherwise nothing is changed.
			if(_dialogueWindow.IsWindowCompletelyOpen())
			{
				_dialogueWindow.DialogueBubble.Hide();
				_dialogueWindow.HideDialoguePanel(false);
			}
		}

		public override void Update()
		{
			// The action ends once the panel's hide animation is no longer playing.
			if(!_dialogueWindow.dialogueAnimation.IsAnimationPlaying())
			{
				Finish();
			}
		}

		private bool IsDialogueWindowOpened()
		{
			return this._dialogueWindow.IsWindowVisible();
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
					case "donotwaitforfinish":
						DoNotWaitForFinish = Convert.ToBoolean(value);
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
				Debug.LogErrorFormat("{0} {1}", new object[] { subtree.Name, subtree.Value });
			}
			return false;
		}
	}
}
