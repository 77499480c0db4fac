/*
 * Closes the cutscene presentation by hiding the dialogue bubble and cutscene view, returning the
 * camera to its default target and unfreezing it. When the action ends, the game UI's default
 * panel is shown. Start begins the hide, and Update waits for the dialogue window to report Closed
 * before calling Finish. ForceFinish performs the hide and the panel switch itself in one call.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionHideCutScene : ActionBase
	{
		private UICharacterDialogueWindow _dialogueWindow;

		public ActionHideCutScene()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			HideCutScene();
		}

		public override void Finish()
		{
			// The default panel is shown before the base Finish runs, so the game UI is back in
			// place when the action completes.
			ShowGameUIDefaultPanel();
			base.Finish();
		}

		public override void ForceFinish()
		{
			base.ForceFinish();
			HideCutScene();
			// Both steps are run directly here, since this path does not wait for the window to
			// close.
			ShowGameUIDefaultPanel();
		}

		public override void Update()
		{
			// The action stays active while the dialogue window is still closing.
			if (_dialogueWindow.CurrentState == UIBaseWindow.WindowState.Closed)
			{
				Finish();
			}
		}

		private void HideCutScene()
		{
			this._dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
			this._dialogueWindow.DialogueBubble.Hide();
			this._dialogueWindow.HideCutScene();
			CameraController cameraController = UnityEngine.Object.FindObjectOfType<CameraController>();
			// The camera is sent back to its default target at default priority and unfrozen, so
			// player camera control resumes.
			cameraController.ResetTargetTransform(CameraController.CommandPriority.Default);
			cameraController.IsFreezed = false;
		}

		private void ShowGameUIDefaultPanel()
		{
			var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			gameWindow.ShowDefaultPanel();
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
						Debug.LogFormat("Unknown parameter: {0}:{1}", new object[] { s, value });
						break;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
				// The reader's current name and value are logged here, not the last parsed pair.
				Debug.LogErrorFormat("{0} {1}", new object[] { subtree.Name, subtree.Value });
			}
			return false;
		}
	}
}
