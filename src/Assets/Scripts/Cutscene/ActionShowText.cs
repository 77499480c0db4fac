/*
 * A cutscene step that shows one line of character dialogue and waits until its text animation
 * stops. Start opens the cutscene view when the "CharacterDialogue" window is not visible, and
 * shows the dialogue panel if it is hidden. It then passes the character name, text and name
 * position to the window. Update finishes the step on the first frame the window's dialogue
 * animation is not playing. Text is shown as read from XML; this class does no localization
 * lookup.
 */
using System.Xml;

namespace Assets.Scripts.Cutscene
{
    using System;
    using UnityEngine;
    using Quests;

    class ActionShowText : ActionBase
    {
        public string CharacterName;
        public string Text;
        public string DialogueId;
        public DialogueNamePosition NamePosition;

        private UICharacterDialogueWindow _dialogueWindow;

        public ActionShowText()
        {
        }

        public override void Start()
        {
            base.Start();

            _dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");

            if (!IsDialogueWindowOpened())
            {
                UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenCutScene();
            }

            // The panel check is separate from the window check, so a visible window with a hidden
            // panel still gets its panel shown before the text.
            if (!IsDialoguePanelShown())
            {
                _dialogueWindow.ShowDialoguePanel();
            }

            _dialogueWindow.ShowDialogText(CharacterName, Text, NamePosition);
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
            // Without a window or an animation, Update returns every frame and never finishes the
            // step.
            if (_dialogueWindow == null || _dialogueWindow.dialogueAnimation == null)
                return;

            // If the animation is not playing on the first Update after Start, the step finishes
            // on that frame.
            if (!_dialogueWindow.dialogueAnimation.IsAnimationPlaying())
            {
                Finish();
            }
        }

        private bool IsDialogueWindowOpened()
        {
            return _dialogueWindow.IsWindowVisible();
        }

        private bool IsDialoguePanelShown()
        {
            return _dialogueWindow.IsDialoguePanelShown;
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
                                CharacterName = parameterValue;
                                break;

                            case "text":
                                Text = parameterValue;
                                break;

                            case "dialogueid":
                                DialogueId = parameterValue;
                                break;

                            case "nameposition":
                                // Matches member names ignoring case and also accepts numeric
                                // strings. An unknown name throws ArgumentException, which the
                                // catch turns into a false return.
                                NamePosition = (DialogueNamePosition)Enum.Parse(typeof(DialogueNamePosition), parameterValue, true);
                                break;

                            case "donotwaitforfinish":
                                DoNotWaitForFinish = Convert.ToBoolean(parameterValue);
                                break;

                            default:
                                Debug.LogFormat("Unknown parameter: {0}:{1}", parameterName, parameterValue);
                                break;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                // Logs the reader's current node rather than the parameter being parsed.
                Debug.LogErrorFormat("{0} {1}", subtree.Name, subtree.Value);
            }

            return false;
        }
    }
}
