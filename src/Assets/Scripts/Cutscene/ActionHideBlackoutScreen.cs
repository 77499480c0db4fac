/*
 * Hides the game window's blackout overlay and keeps the action running until the overlay's
 * GameObject is inactive. Start fetches the overlay from the "GameUI" window and asks it to hide.
 * Update polls its active flag. ForceFinish fetches the overlay again and hides it, so a skip
 * works even if Start never ran.
 */
using System.Xml;
using System;
using UnityEngine;
namespace Assets.Scripts.Cutscene
{
	class ActionHideBlackoutScreen : ActionBase
	{
		private UIBlackoutScreen _blackoutScreen;

		public ActionHideBlackoutScreen()
				:	base()
		{

		}

		public override void Start()
		{
			base.Start();

			// The overlay reference is kept so Update can poll its state each frame.
			_blackoutScreen = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").blackoutScreen;
			_blackoutScreen.Hide();

		}

		public override void Finish()
		{
			base.Finish();
		}
		
		public override void Update()
		{
			// Hiding may not be instant, so the action waits for the GameObject to become
			// inactive.
			if (!_blackoutScreen.gameObject.activeSelf)
			{
				Finish();
			}
		}
		
		public override void ForceFinish()
		{
			// The overlay is fetched again because _blackoutScreen is only set by Start.
			_blackoutScreen = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").blackoutScreen;
			_blackoutScreen.Hide();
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
						Debug.LogFormat("Unknown parameter: {0} : {1}", new object[] {s, value});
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
