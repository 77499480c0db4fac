/*
 * Walks a named character to a ground-plane target and keeps the action running until the
 * character stops moving. ReadXml sets the target, speed and facing from XML. Start looks up the
 * character and starts the move. Update polls the movement controller, and Finish stops the
 * controller before ending, so an early finish also halts the walk.
 */
using System;
using System.Globalization;
using System.Xml;
using CharacterSystem;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	internal class ActionGoTo : ActionBase
	{
		public string CharacterName;

		/// <summary>
		/// Passed to MoveToTarget as the facing to take after arrival.
		/// </summary>
		public int DirectionToLookAfter;

		public Vector3 Target;

		public float Speed;

		public float Time;

		private MovementController _characterMoveController;

		public ActionGoTo()
			: base()
		{
		}

		public override void Start()
		{
			base.Start();
			BaseCharacter characterByName = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterName);
			if (characterByName == null)
			{
				// An unknown character ends the action at once and no move is issued.
				// _characterMoveController stays null, so Finish skips the Stop call.
				Finish();
				return;
			}
			_characterMoveController = characterByName.MovementController;
			_characterMoveController.MoveToTarget(Target, Speed, DirectionToLookAfter, false);
		}

		public override void Finish()
		{
			if (_characterMoveController != null)
			{
				_characterMoveController.Stop();
			}
			base.Finish();
		}

		public override void Update()
		{
			// A null controller also ends the action, which covers Update being called after a
			// failed lookup.
			if (_characterMoveController == null || !_characterMoveController.IsMoving)
			{
				Finish();
			}
		}

		public override bool ReadXml(XmlReader subtree, Assets.Scripts.Quests.Quest parent, ActionStage stage)
		{
			base.ReadXml(subtree, parent, stage);
			string s = string.Empty;
			string value = string.Empty;
			// The target is reset to the origin so any coordinate missing from the XML is zero.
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
						// The XML "targety" value goes into Z, because the target lies on the
						// horizontal X/Z plane and Y stays 0.
						Target.z = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
						break;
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
						Speed = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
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
