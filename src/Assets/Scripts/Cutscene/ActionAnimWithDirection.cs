/*
 * Turns a named character to a direction and plays an animation on it, holding the cutscene until
 * the animation reports its end. ReadXml loads the character, animation, count, reverse and time
 * values from XML. Start applies them, and Update polls the animation controller each frame to
 * complete the action.
 */
using Assets.Scripts.Quests;
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using CharacterSystem;

namespace Assets.Scripts.Cutscene
{
    class ActionAnimWithDirection : ActionBase
    {
        public string CharacterName;
        /// <summary>
        /// No XML element of its own sets this; ReadXml copies it from the stage's BActionData.
        /// </summary>
        public int DirectionToLook;
        public string Animation;
        public bool PlayInReverse;
        public float Time;

        private CharacterSystem.BaseCharacter character;

        /// <summary>
        /// Defaults to 1 when the XML has no playcount element.
        /// </summary>
        public int PlayCount = 1;

        public ActionAnimWithDirection() : base() { }

        public override void Start()
        {
            base.Start();

            character = GameController.Instance.GetCharacterByName(CharacterName);
            if (character == null)
            {
                // If no character matches, the action finishes at once.
                Finish();
                return;
            }
            character.MovementController.SetDirection(DirectionToLook);
            // This call passes the parsed PlayCount and PlayInReverse values.
            character.AnimController.PlayAnimation(Animation, Time, PlayCount, PlayInReverse);
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
            // A null character means Start already finished the action, so there is nothing to
            // poll.
            if (character == null)
            {
                return;
            }
            // isSetAnimationEnd is polled every frame, and the action stays running until it turns
            // true.
            if (character.AnimController.isSetAnimationEnd)
            {
                Finish();
            }
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string param = string.Empty;
            string value = string.Empty;
            // Reset to 0 first, so a subtree with no elements leaves the direction at 0.
            DirectionToLook = 0;
            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                        continue;

                    param = subtree.Name;
                    subtree.Read();
                    value = subtree.Value;
                    // This is reassigned on every element read, so whenever the subtree has at
                    // least one element the final value is the stage's
                    // BActionData.DirectionToLook.
                    DirectionToLook = ParentStage.BActionData.DirectionToLook;
                    switch (param)
                    {
                        case "character":
                            CharacterName = value;
                            break;
                        case "animation":
                            Animation = value;
                            break;
                        case "playcount":
                            // Convert.ToInt32 runs without a culture: 3 gives three plays, while
                            // 2.5 throws and makes ReadXml return false.
                            PlayCount = Convert.ToInt32(value);
                            break;
                        case "playinreverse":
                            PlayInReverse = Convert.ToBoolean(value);
                            break;
                        case "time":
                            // Time is parsed as a float, so a fractional value such as 1.5
                            // is accepted.
                            Time = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", param, value);
                            break;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", param, value);
            }

            return false;
        }
    }
}
