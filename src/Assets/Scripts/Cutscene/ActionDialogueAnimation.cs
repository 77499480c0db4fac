/*
 * Plays an animation on a named object in the character dialogue window and waits for it to end.
 * Start finds the window and starts the animation with the action type and value. Update finishes
 * the action once the window reports that the object's animation is no longer playing. ReadXml
 * reads the object name, the action type and DoNotWaitForFinish.
 */
using Assets.Scripts.Quests;

using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionDialogueAnimation : ActionBase
    {
        public string dialogueObjectName;
        /// <summary>
        /// Parsed from text by enum name, ignoring case.
        /// </summary>
        public DialogueObjectActionType type;
        /// <summary>
        /// Passed as the third argument of PlayDialogueAnimation.
        /// </summary>
        public string actionValue;

        /// <summary>
        /// Found in Start and reused by Update, so Start must run first.
        /// </summary>
        UICharacterDialogueWindow _dialogueWindow;
        public override void Start()
        {
            base.Start();

            _dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");

            _dialogueWindow.PlayDialogueAnimation(dialogueObjectName, type, actionValue);
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
            // Polled every update; finishes on the first one where the window reports that the
            // named object's animation has stopped.
            if (!_dialogueWindow.IsAnimationPlaying(dialogueObjectName))
            {
                Finish();
            }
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
                        case "type":
                            // Case-insensitive parse; a name that is not a member throws, which
                            // ends in the catch block and makes ReadXml return false.
                            type = (DialogueObjectActionType)System.Enum.Parse(typeof(DialogueObjectActionType), parseValue, true);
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
