/*
 * Advances a named building to a progress skin, either right away or through the parent quest's
 * timer. Start runs the build and finishes in the same call, and ForceFinish runs it as well after
 * marking completion. Build skips when the building cannot be resolved. It progresses immediately
 * when ignoreQuestTimer is set or the quest has no duration. Otherwise it hands the building to
 * the quest timer, changes the skin and saves.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    internal class ActionBuildingBuild : ActionBuildingBase
    {
        /// <summary>
        /// Skin name passed to the progress call or applied directly when a quest timer is used.
        /// </summary>
        public string ProgressSkin;

        /// <summary>
        /// When true, the quest's duration is ignored and the building progresses at once.
        /// </summary>
        public bool ignoreQuestTimer;

        public override void Start()
        {
            base.Start();
            Build();
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {

        }

        public override void ForceFinish()
        {
            base.ForceFinish();
            Build();
        }

        void Build()
        {
            // The Building property is read once here because every read runs a new lookup.
            var building = Building;

            if (building == null)
            {
                return;
            }

            // Example: with ignoreQuestTimer false and a quest Duration of 0, the else branch
            // still ends in the same immediate ProgressBuilding call.
            if (ignoreQuestTimer)
            {
                MonoSingleton<GameController>.Instance.Locations.ProgressBuilding(BuildingName, ProgressSkin);
            }
            else
            {
                if (ParentQuest.Duration == 0)//duration is 0
                {
                    MonoSingleton<GameController>.Instance.Locations.ProgressBuilding(BuildingName, ProgressSkin);

                }
                else
                {
                    // Records which building the timer belongs to before StartTimer, then applies
                    // the skin and saves without waiting for the timer.
                    ParentQuest.TimedBuilding = BuildingName;
                    ParentQuest.StartTimer();
                    building.ChangeProgressSkin(ProgressSkin);
                    MonoSingleton<StorageController>.Instance.SaveAll(false);
                }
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
                        case "building":
                            BuildingName = parseValue;
                            break;
                        case "step":
                            ProgressSkin = parseValue;
                            break;
                        case "ignorequesttimer":
                            // Convert.ToBoolean accepts only "true" or "false" in any case; other
                            // text throws and ReadXml returns false.
                            ignoreQuestTimer = System.Convert.ToBoolean(parseValue);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = System.Convert.ToBoolean(parseValue);
                            break;
                        default:
                            UnityEngine.Debug.LogFormat("Unknown parameter: {0} : {1}", parseName, parseValue);
                            break;
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
                UnityEngine.Debug.LogErrorFormat("{0} {1}", parseName, parseValue);
            }
            return false;
        }
    }
}
