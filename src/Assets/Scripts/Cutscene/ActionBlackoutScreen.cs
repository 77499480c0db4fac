/*
 * Shows the game window's blackout screen with a localized text key, then completes itself after a
 * fixed wait. Start computes an absolute end time from Duration plus the screen's show animation.
 * Update compares Time.time against that end time and calls Finish once it has passed. ReadXml
 * fills TextKey, Duration and DoNotWaitForFinish from child elements.
 */
using Assets.Scripts.Quests;

using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionBlackoutScreen : ActionBase
    {
        public string TextKey;
        public int Duration;
        UIBlackoutScreen _blackoutScreen;
        /// <summary>
        /// Absolute game time in seconds after which Update finishes the action.
        /// </summary>
        float _endTime;

        public override void Start()
        {
            base.Start();

            _endTime = float.MaxValue;
            _blackoutScreen = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").blackoutScreen;
            // Example: started at Time.time 10 with Duration 3 and animDuration 0.5, the end time
            // is 13.5.
            _endTime = Time.time + Duration + _blackoutScreen.animDuration;
            _blackoutScreen.Show(TextKey);
        }

        public override void Finish()
        {
            base.Finish();

        }

        public override void Update()
        {
            // Strict comparison, so Finish runs on the first Update after the end time, not
            // exactly at it.
            if (_endTime < Time.time)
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
                // Each element's value is read from the node right after its start tag, so every
                // setting is expected as a single text value.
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
                        case "textkey":
                            TextKey = parseValue;
                            break;
                        case "time":
                            // Whole seconds; a fractional value fails Convert.ToInt32 and ends in
                            // the catch block.
                            Duration = System.Convert.ToInt32(parseValue);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = System.Convert.ToBoolean(parseValue);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", parseName, parseValue);
                            break;
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                // Any parse failure is logged with the last element name and value, and ReadXml
                // returns false; fields parsed before the failure keep their values.
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", parseName, parseValue);
            }
            return false;
        }
    }
}
