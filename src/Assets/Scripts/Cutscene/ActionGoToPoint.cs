/*
 * Walks a named character to the navigation point of the action's parent stage and keeps the
 * action running until the movement stops. Unlike the coordinate-driven walk actions, the target
 * here comes from the stage data, not from XML coordinates. ReadXml reads only the character,
 * speed, facing and timing, and Update ends the action once the controller reports it is no longer
 * moving.
 */
using System;
using System.Globalization;
using System.Xml;
using CharacterSystem;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionGoToPoint : ActionBase
	{
		public string CharacterName;
		public int DirectionToLookAfter;
		public Vector3 Target;
		public float Speed;
		public float Time;
		private MovementController _characterMoveController;

		public ActionGoToPoint()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			// The character is looked up by name and its movement controller is kept for the
			// polling done in Update.
			_characterMoveController = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterName).MovementController;
			_characterMoveController.MoveToTarget(Target, Speed, DirectionToLookAfter, false);
		}

		public override void Finish()
		{
			base.Finish();
		}

		public override void Update()
		{
			// Completion is detected by polling the controller each frame rather than by a
			// callback.
			if (!_characterMoveController.IsMoving)
			{
				Finish();
			}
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
					// Every element read sets Target again from the stage's navigation point, so
					// the last element processed decides the value. Without any child elements,
					// Target stays at the origin.
					Target = ParentStage.BActionData.NavigationPoint.position;
					switch (s)
					{
					case "character":
						CharacterName = value;
						break;
					case "directiontolookafter":
						DirectionToLookAfter = Convert.ToInt32(value);
						break;
					case "time":
						Time = Convert.ToSingle(value, CultureInfo.InvariantCulture);
						break;
					case "speed":
						Speed = Convert.ToSingle(value, CultureInfo.InvariantCulture);
						break;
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
				Debug.LogErrorFormat("{0} {1}", new object[] { s, value });
			}
			return false;
		}
	}
}
