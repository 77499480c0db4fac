/*
 * A cutscene step that turns a named character to a numeric direction and completes at once.
 * ReadXml reads the character name and the integer direction. Start applies it and finishes in the
 * same call. ForceFinish applies it as well, so a skipped cutscene still leaves the character
 * facing the scripted way.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionSetDirection : ActionBase
    {
        public string characterName;
        public int direction;

        public ActionSetDirection()
        {
        }

        public override void Start()
        {
            base.Start();

            RotateCharacter();
            Finish();
        }

        public override void ForceFinish()
        {
            base.ForceFinish();

            RotateCharacter();
        }

        private void RotateCharacter()
        {
            var character = GameController.Instance.GetCharacterByName(characterName);

            // Unity's implicit bool check is false for both a missing and a destroyed character,
            // so an unknown name turns nobody and the step still finishes without error.
            if (character)
            {
                character.MovementController.SetDirection(direction);
            }
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string parameterName = string.Empty;
            string parameterValue = string.Empty;

            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element)
                    {
                        parameterName = subtree.Name;
                        subtree.Read();
                        parameterValue = subtree.Value;

                        switch (parameterName)
                        {
                            case "character":
                                characterName = parameterValue;
                                break;

                            case "direction":
                                // Convert.ToInt32 throws on text such as "up" or "1.5" and on
                                // values beyond the int range; the catch then logs and the method
                                // returns false. Without a direction element the field stays 0.
                                direction = Convert.ToInt32(parameterValue);
                                break;

                            default:
                                Debug.LogFormat("Unknown parameter: {0} : {1}", parameterName, parameterValue);
                                break;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", parameterName, parameterValue);
            }

            return false;
        }

    }
}
