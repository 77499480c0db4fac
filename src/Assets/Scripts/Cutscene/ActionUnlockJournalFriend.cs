/*
 * A cutscene step that unlocks a journal friend by id through the game controller's journal and
 * completes at once. ReadXml reads friendId and the inherited DoNotWaitForFinish flag. Start
 * unlocks, then finishes. ForceFinish unlocks before the base class ends the step, so a skipped
 * cutscene grants the same unlock.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionUnlockJournalFriend : ActionBase
    {
        /// <summary>
        /// Passed to the journal unchanged; stays null if the XML has no friendid element.
        /// </summary>
        public string friendId;

        public ActionUnlockJournalFriend()
        {
        }

        public override void Start()
        {
            base.Start();
            UnlockJournalFriend();
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void ForceFinish()
        {
            UnlockJournalFriend();
            base.ForceFinish();
        }

        private void UnlockJournalFriend()
        {
            GameController.Instance.Journal.UnlockJournalFriend(friendId);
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
                            case "friendid":
                                // Kept as raw text; nothing here checks that such a friend exists.
                                friendId = parameterValue;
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
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", parameterName, parameterValue);
            }

            // False only after an exception during parsing, such as a non-boolean
            // donotwaitforfinish; unknown elements are logged and do not fail.
            return false;
        }
    }
}
