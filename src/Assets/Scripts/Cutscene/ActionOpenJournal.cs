/*
 * Opens the quest journal through the game window and selects a tab based on the openJournal flag.
 * When openJournal is false the action finishes at once. Otherwise it stays active, and Update
 * finishes it once the journal window is completely closed.
 */
using System.Xml;
using System;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionOpenJournal : ActionBase
	{
		/// <summary>
		/// Passed to OpenStoryPhotoTab. It also decides whether the action waits for the journal to
		/// close.
		/// </summary>
		public bool openJournal;
		private UIQuestJournalWindow journalWindow;

		public ActionOpenJournal()
				:	base()
		{
			
		}
		
		public override void Start()
		{
			base.Start();
			OpenJournal();
			// Only the openJournal case waits. The false case ends here, right after the journal
			// is opened.
			if (!openJournal)
			{
				Finish();
			}
		}
		
		public override void Update()
		{
			// Polled each frame, so the action ends once the player has closed the journal.
			if (journalWindow.IsWindowCompletelyClosed())
			{
				Finish();
			}
		}

		/// <summary>
		/// Открытие дневника
		/// </summary>
		private void OpenJournal()
		{
			this.journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
			// Nothing is opened when the journal window cannot be found.
			if (this.journalWindow != null)
			{
				UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
				if (gameWindow != null)
				{
					gameWindow.OpenJournal();
				}
				// The tab is chosen even if the game window lookup failed, as long as the journal
				// window exists.
				this.journalWindow.OpenStoryPhotoTab(openJournal);
			}
		}

		private void OnCloseJournalWindow(PopupCallbackParameters obj)
		{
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
					// Unlike the other actions' keys this element name uses camelCase, and
					// matching is case-sensitive, so it must be written exactly "openJournal".
					case "openJournal":
						openJournal = Convert.ToBoolean(value);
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
				Debug.LogError(ex.Message);
				Debug.LogErrorFormat("{0} {1}", new object[] { s, value });
			}
			return false;
		}
		
	}
}
