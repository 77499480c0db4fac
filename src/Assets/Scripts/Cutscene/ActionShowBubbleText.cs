/*
 * A cutscene step that shows a localized speech bubble over a named character for a fixed time.
 * Start records the end time and looks the key up in the "Phrases" table. It then substitutes the
 * player's stored input through TextUtils and shows the bubble on the "GameUI" window. Update
 * finishes the step once the time has passed. Finish and ForceFinish both hide the bubble, so it
 * is cleared whether the step runs out or is skipped.
 */
using System;
using System.Globalization;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionShowBubbleText : ActionBase
    {
        /// <summary>
        /// Absolute game time in seconds, set in Start from Time.time plus Duration.
        /// </summary>
        private float _endTime;

        public string CharacterName;
        public string TextKey;
        public float Duration;

        public ActionShowBubbleText()
        {
        }

        public override void Start()
        {
            base.Start();

            // Starting at Time.time 10.0 with Duration 2.5 gives 12.5; a Duration of 0 ends the
            // step on the first later frame.
            _endTime = Time.time + Duration;

            var character = GameController.Instance.GetCharacterByName(CharacterName);
            var phrase = Language.Get(TextKey, "Phrases");
            phrase = TextUtils.ReplaceDialogueTextByUserInput(phrase);
            // With no matching character or no game window, nothing is shown, but the timer still
            // runs and the step ends after Duration.
            if (character != null)
            {
                var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
                if (gameWindow != null)
                {
                    gameWindow.dialogueBubble.Show(character, phrase);
                }
            }
        }

        public override void Finish()
        {
            base.Finish();

            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            if (gameWindow != null)
            {
                // Hides the bubble without checking that this step showed one.
                gameWindow.dialogueBubble.Hide();
            }
        }

        public override void ForceFinish()
        {
            base.ForceFinish();

            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            if (gameWindow != null)
            {
                gameWindow.dialogueBubble.Hide();
            }
        }

        public override void Update()
        {
            // The comparison is strict, so the step ends on the first frame where Time.time
            // exceeds _endTime, not on a frame equal to it.
            if (_endTime < Time.time)
            {
                Finish();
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
                                CharacterName = parameterValue;
                                break;

                            case "text":
                                TextKey = parameterValue;
                                break;

                            case "duration":
                                // Parsed with the invariant culture's decimal separator.
                                Duration = Convert.ToSingle(parameterValue, CultureInfo.InvariantCulture);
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
                Debug.LogErrorFormat("{0} {1}", parameterName, parameterValue);
            }

            return false;
        }
    }
}
