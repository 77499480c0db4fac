/*
 * A cutscene step that makes sure the cutscene view is open and then waits for the
 * "CharacterDialogue" window to close. Start caches that window. It asks the game UI to open the
 * cutscene only when the dialogue window is not already visible, so an already visible window is
 * left as is. Update ends the step once the window's state reaches Closed.
 */
using System.Xml;

namespace Assets.Scripts.Cutscene
{
    using System;
    using UnityEngine;
    using Quests;

    class ActionShowCutScene : ActionBase
    {
        private UICharacterDialogueWindow _dialogueWindow;

        public ActionShowCutScene()
        {
        }

        public override void Start()
        {
            base.Start();
            _dialogueWindow = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");

            // Visibility, not window state, decides whether the cutscene is opened here.
            if (!IsDialogueWindowOpened())
            {
                UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenCutScene();
            }
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
            // This step never closes the window itself. It ends only once something else moves the
            // window to Closed.
            if(_dialogueWindow.CurrentState == UIBaseWindow.WindowState.Closed) 
            {
                Finish();
            }
        }

        private bool IsDialogueWindowOpened()
        {
            return _dialogueWindow.IsWindowVisible();
        }

        private void OnDialogueWindowCallback(PopupCallbackParameters obj)
        {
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
                            // The only parameter this step reads; any other element is logged and
                            // ignored.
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
                // Logs the node the reader stopped on, which may differ from the last parameter
                // read.
                Debug.LogErrorFormat("{0} {1}", subtree.Name, subtree.Value);
            }

            return false;
        }
    }
}
