/*
 * Changes a sprite on a named object in the character dialogue window. Start finds the window,
 * applies the sprite of the given type, and finishes in the same call, so the action never waits.
 * ReadXml reads the object name, the sprite name, the sprite type and DoNotWaitForFinish.
 */
using Assets.Scripts.Quests;

using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionChangeDialogueSprite : ActionBase
    {
        /// <summary>
        /// Name of the dialogue object whose sprite is replaced.
        /// </summary>
        public string dialogueObjectName;
        public string spriteName;
        /// <summary>
        /// Parsed from text by enum name, ignoring case.
        /// </summary>
        public DialogueGameObjectSpriteType spriteType;

        UICharacterDialogueWindow _dialogueWindow;
        public override void Start()
        {
            base.Start();

            // The window is looked up by the name "CharacterDialogue" each time the action starts.
            _dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");

            // Passes the object name, the sprite type and the sprite name to the dialogue window.
            _dialogueWindow.ChangeDialogueSprite(dialogueObjectName, spriteType, spriteName);

            // Finishes right after the change because there is no animation to wait for.
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override bool ReadXml(System.Xml.XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);
            var parseName = string.Empty;
            var parseValue = string.Empty;
            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != System.Xml.XmlNodeType.Element)
                    {
                        continue;
                    }

                    parseName = subtree.Name;
                    subtree.Read();
                    parseValue = subtree.Value;
                    switch (parseName)
                    {
                        case "dialogueobjectname":
                            dialogueObjectName = parseValue;
                            break;
                        case "spritename":
                            spriteName = parseValue;
                            break;
                        case "spritetype":
                            // Case-insensitive parse: any letter case of a member name matches. A
                            // name that is not a member throws, which ends in the catch block and
                            // makes ReadXml return false.
                            spriteType = (DialogueGameObjectSpriteType)System.Enum.Parse(typeof(DialogueGameObjectSpriteType), parseValue, true);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = System.Convert.ToBoolean(parseValue);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", parseName, parseValue);
                            break;
                    }
                }
                // Unknown element names are logged and skipped without failing the parse.
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", parseName, parseValue);
            }
            return false;
        }
    }
}
