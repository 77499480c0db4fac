/*
 * Completes a building's timed construction, refreshes its current skin with the Progress
 * transition, and saves all game state. Start runs this step and finishes in the same call.
 * ForceFinish marks the action completed and then runs the same step. A building that cannot be
 * resolved is skipped without error.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    internal class ActionBuildingFinish : ActionBuildingBase
    {
        /// <summary>
        /// Filled from the "step" element but not used by FinishTimedBuild.
        /// </summary>
        public string ProgressSkin;

        public override void Start()
        {
            base.Start();
            FinishTimedBuild();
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
            FinishTimedBuild();
        }

        void FinishTimedBuild()
        {
            // The lookup runs once per call and a missing building ends the step before any change
            // or save.
            var building = Building;
            if (building == null)
            {
                return;
            }

            // Order matters: the timed build is finished before the skin is refreshed, so the
            // refreshed skin reflects the finished build.
            building.FinishTimedBuild();
            building.UpdateGameObjectCurrentSkin(BuildingTransitionType.Progress);
            // Saves with false, as the other building actions do after changing a building.
            MonoSingleton<StorageController>.Instance.SaveAll(false);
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
