/*
 * Sends a named character walking to a ground-plane target and ends the action straight away,
 * without waiting for arrival. The character is removed from the scene in two cases: when it has
 * no movement controller, and when the action is force-finished. On a forced finish, removal is
 * deferred to the end of the frame.
 */
using System;
using System.Globalization;
using System.Xml;
using CharacterSystem;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionGoToAndDelete : ActionBase
	{
		public string CharacterName;

		public Vector3 Target;

		public float Speed;

		private MovementController _characterMoveController;
		
		public ActionGoToAndDelete()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();

			BaseCharacter character = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterName);
			if (character == null)
			{
				// A missing character is logged together with the parent quest's id, and the
				// action ends without a move.
				Debug.LogErrorFormat("ActionIdleEnable: do not found character by name. Name {0}, Quest: {1}", CharacterName, this.ParentQuest.Id);
				Finish();
				return;
			}
			_characterMoveController = character.MovementController;
			if (_characterMoveController == null)
			{
				Debug.LogErrorFormat("ActionIdleEnable: do not found _characterMoveController. CharacterName {0}", CharacterName);
				// With no movement controller the character cannot walk, so it is removed at once.
				DestroyObject();
				Finish();
				return;
			}
			// Passes -1 as the after-arrival facing and true as the last flag. Finish follows
			// right away, so the stage carries on while the character is still walking.
			_characterMoveController.MoveToTarget(this.Target, this.Speed, -1, true);
			Finish();
		}
		
		public override void ForceFinish()
		{
			// Stops any walk that is still in progress before the character is taken off the
			// scene.
			if (_characterMoveController != null)
			{
				_characterMoveController.Stop();
			}
			// Removal is scheduled for the end of the current frame through InvokeHelper rather
			// than run immediately.
			InvokeHelper.Invoke(DestroyObject, new WaitForEndOfFrame());

			base.ForceFinish();
		}

		public void DestroyObject()
		{
			MonoSingleton<GameController>.Instance.RemoveCharacterFromScene(CharacterName);
		}

		public override bool ReadXml(XmlReader subtree, Assets.Scripts.Quests.Quest parent, ActionStage stage)
		{
			base.ReadXml(subtree, parent, stage);
			string s = string.Empty;
			string value = string.Empty;
			Target = default(Vector3);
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
					case "targetx":
						Target.x = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
						break;
					case "targety":
						// The "targety" value fills Z, the depth axis of the ground plane.
						Target.z = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
						break;
					case "character":
						CharacterName = value;
						break;
					case "speed":
						// Speed is parsed as a floating-point value, matching the field type.
						Speed = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
						break;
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
				Debug.LogErrorFormat("{0} {1}", new object[] {s, value});
			}
			return false;
		}
	}
}
