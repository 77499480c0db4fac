/*
 * A cutscene step that asks the player for text and stores it as a user-input value under
 * inputStringKey. Start opens the "UserInput" popup with a prompt looked up in the "Dialogues"
 * table and the configured character limit. The popup's callback, OnTextEnter, writes the entered
 * text, or defaultValue when nothing was typed. Update polls the window and finishes the step once
 * it is completely closed, so Start has to run before Update. ForceFinish writes defaultValue
 * without opening anything.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionSetUserString : ActionBase
    {
        /// <summary>
        /// Cached in Start and polled by Update to decide when the step ends.
        /// </summary>
        private UIUserInputWindow _userInputWindow;

        public string inputStringKey;
        public string defaultValue;
        public string localizationTextKey;
        /// <summary>
        /// Passed to the popup unchanged; 0 if the XML has no characterlimit element.
        /// </summary>
        public int characterLimit;

        public ActionSetUserString()
        {
        }

        public override void Start()
        {
            base.Start();

            _userInputWindow = UIMainController.Instance.GetWindow<UIUserInputWindow>("UserInput");

            var localizationText = Language.Get(localizationTextKey,"Dialogues");

            var popup = new UserInputPopupParameters() {Text = localizationText, CharacterLimit = characterLimit};
            _userInputWindow.OpenPopup(OnTextEnter, popup);
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void ForceFinish()
        {
            // Stores defaultValue whether or not the player already typed something, then lets the
            // base class end the step.
            SetDefaultValue();
            base.ForceFinish();
        }

        public override void Update()
        {
            // Finish runs on the first frame the window reports itself completely closed; until
            // then the step stays active.
            if (_userInputWindow.IsWindowCompletelyClosed())
            {
                Finish();
            }
        }

        private void OnTextEnter(PopupCallbackParameters obj)
        {
            // CustomData is read as a string, and any other type yields null. Null or empty input
            // falls back to defaultValue: an empty entry with defaultValue "Friend" stores
            // "Friend".
            var inputString = obj.CustomData as string;
            GameController.Instance.SetUserInput(inputStringKey, !string.IsNullOrEmpty(inputString) ? inputString : defaultValue);
        }

        private void SetDefaultValue()
        {
            GameController.Instance.SetUserInput(inputStringKey, defaultValue);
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
                            case "inputstringkey":
                                inputStringKey = parameterValue;
                                break;

                            case "defaultvalue":
                                defaultValue = parameterValue;
                                break;

                            case "localizationtextkey":
                                localizationTextKey = parameterValue;
                                break;

                            case "characterlimit":
                                characterLimit = Convert.ToInt32(parameterValue);
                                break;

                            case "donotwaitforfinish":
                                DoNotWaitForFinish = Convert.ToBoolean(parameterValue);
                                break;

                            default:
                                Debug.LogFormat("Unknown parameter: {0} : {1}", parameterName, parameterValue);
                                break;
                        }
                    }
                }

                return true;
            }
            catch (Exception ee)
            {
                Debug.LogError(ee.Message);
                Debug.LogErrorFormat("{0} {1}", parameterName, parameterValue);
            }

            return false;
        }

    }
}
