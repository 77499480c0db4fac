/*
 * Shows a quest notification on the game UI for a named quest as a cutscene action. Start shows it
 * and completes in the same call, so the cutscene does not wait for the notification to disappear.
 * ForceFinish resets the camera target and then goes through Start, so a skipped cutscene still
 * shows the notification.
 */
using UnityEngine;
using System;
using System.Xml;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Cutscene
{
    internal class ActionAddQuestNotification : ActionBase
    {
        public string newQuestName = string.Empty;
        public float duration;
        /// <summary>
        /// Only the Right value changes behaviour: ShowNotification passes true when animationType
        /// is Right and false for every other value.
        /// </summary>
        public QuestAnimationType animationType;

        private UIQuestNotification _questNotification;

        public ActionAddQuestNotification() : base() { }

        public override void Start()
        {
            base.Start();
            ShowNotification();
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void ForceFinish()
        {
            CameraController instance = UnityEngine.Object.FindObjectOfType<CameraController>();
            instance.ResetTargetTransform(CameraController.CommandPriority.Default);
            Start();
        }

        private void ShowNotification()
        {
            Quest quest = Assets.Scripts.Quests.QuestSystem.Instance.GetQuestByName(newQuestName);
            // A name with no matching quest shows nothing, but Start still completes the action.
            if (quest == null)
            {
                return;
            }
            // The notification widget is taken from the window registered as GameUI, as a
            // UIGameWindow, and the reference is kept in _questNotification.
            _questNotification = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").questNotification;
            _questNotification.ShowNotification(quest, duration, animationType == QuestAnimationType.Right);
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string param = string.Empty;
            string value = string.Empty;

            try
            {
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
                        case "name":
                            newQuestName = value;
                            break;
                        case "duration":
                            // Parsed with the invariant culture, so 3.5 reads as 3.5 in every
                            // locale.
                            this.duration = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "animationtype":
                            // Enum.Parse runs with ignoreCase true, so right and RIGHT both give
                            // Right; a name that is not in the enum throws and ReadXml returns
                            // false.
                            this.animationType = (QuestAnimationType)Enum.Parse(typeof(QuestAnimationType), value, true);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", param, value);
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
