/*
 * A cutscene step that reports an achievement, chosen by enum name in the XML, to the achievements
 * singleton and completes immediately. Start reports and finishes in one call. ForceFinish reports
 * before the base class ends the step, so skipping still unlocks it.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Cutscene
{

    class ActionUnlockAchievement : ActionBase
    {
        /// <summary>
        /// Holds the enum's zero value when the XML has no achievementid element, and that value is
        /// what gets reported.
        /// </summary>
        public SocialServices.AchievementIds achievementId;

        public ActionUnlockAchievement()
        {
        }

        public override void Start()
        {
            base.Start();
            UnlockAchievement();
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void ForceFinish()
        {
            UnlockAchievement();
            base.ForceFinish();
        }

        private void UnlockAchievement() {
            // With no achievements instance, nothing is reported and no error is raised; the step
            // still finishes.
            if (MonoSingleton<Achievements>.HasInstance) 
            {
                MonoSingleton<Achievements>.Instance.TryReportAchievement(achievementId);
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
                            case "achievementid":
                                // Names match ignoring case, and a numeric string parses too, even
                                // if no member has that value. An unknown name throws, and the
                                // method returns false.
                                achievementId = (SocialServices.AchievementIds)Enum.Parse(typeof(SocialServices.AchievementIds), parameterValue, true);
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

            return false;
        }
    }
}
