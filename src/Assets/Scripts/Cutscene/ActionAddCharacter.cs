/*
 * Spawns a named character into the scene as a cutscene action, then sets whether its AI runs and
 * adds it to the storage cache. ReadXml fills the public fields from the action's XML subtree.
 * Start spawns the character and finishes within one call, and ForceFinish spawns it too, so a
 * skipped cutscene still leaves the character in place.
 */
using Assets.Scripts.Quests;
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using CharacterSystem;

namespace Assets.Scripts.Cutscene
{
    class ActionAddCharacter : ActionBase
    {
        /// <summary>
        /// Optional; when null or empty, AddCharacter uses characterName as the prefab name.
        /// </summary>
        public string characterPrefabName;
        public string characterName;
        public Vector3 characterPosition;
        public bool AIEnabled;

        public ActionAddCharacter() : base() { }

        public override void Start()
        {
            base.Start();
            AddCharacter();
            // Spawning happens inside Start, so the action is Completed by the time Start returns.
            Finish();
        }

        public override void ForceFinish()
        {
            base.ForceFinish();
            AddCharacter();
        }

        private void AddCharacter()
        {
            string prefabName = characterPrefabName;
            if (string.IsNullOrEmpty(characterPrefabName))
            {
                prefabName = characterName;
            }
            GameController.Instance.CreateCharacterInScene(prefabName, new Vector3(characterPosition.x, characterPosition.y, characterPosition.z), new Vector3(0, 180, 0), true, string.Empty);
            // The lookup uses characterName, not the prefab name, so the spawned character must be
            // registered under characterName; if it is not found, the AI and cache steps are
            // skipped.
            BaseCharacter newCharacter = GameController.Instance.GetCharacterByName(characterName);
            if (newCharacter == null)
            {
                return;
            }
            MainCharacterAI ai = newCharacter.CharacterAI;
            // AIEnabled false pauses the AI, but a quest stage's Stop later unpauses every
            // character that GameController.GetAllCharacters returns.
            if (ai != null)
            {
                if (AIEnabled)
                {
                    ai.Pause(false);
                }
                else
                {
                    ai.Pause(true);
                }
            }
            Assets.Scripts.Core.StorageController.Instance.AddCharactersInCache(newCharacter);
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string param = string.Empty;
            string value = string.Empty;

            try
            {
                // Each element's name is kept, then one more Read moves to the following node,
                // whose Value is the text for an element like <aienabled>true</aienabled>.
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                        continue;

                    param = subtree.Name;
                    subtree.Read();
                    value = subtree.Value;
                    switch (param)
                    {
                        case "charactername":
                            characterName = value;
                            break;
                        case "characterprefabname":
                            characterPrefabName = value;
                            break;
                        // positiony is stored in z and positionUp in y, so the XML's y is not the
                        // world y.
                        case "positionx":
                            // Parsed with the invariant culture, so 2.5 reads as 2.5 whatever the
                            // device locale.
                            characterPosition.x = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            break;
                        case "positiony":
                            characterPosition.z = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            break;
                        case "positionUp":
                            characterPosition.y = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            break;
                        case "donotwaitforfinish":
                            // Convert.ToBoolean accepts True or False in any letter case; other
                            // text throws, the catch turns that into a false return, and
                            // ActionStage.ReadXML then leaves this action out of its queue.
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        case "aienabled":
                            AIEnabled = Convert.ToBoolean(value);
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
