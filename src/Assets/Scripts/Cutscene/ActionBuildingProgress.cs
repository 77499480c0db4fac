/*
 * Moves a named building to a given progress skin in one step, through the game controller's
 * Locations. Start applies the step and finishes in the same call. ForceFinish marks completion
 * and applies the same step. The building is addressed only by name, so nothing in this class
 * resolves it first.
 */
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    internal class ActionBuildingProgress : ActionBuildingBase
    {
        /// <summary>
        /// Skin name handed to ProgressBuilding together with BuildingName.
        /// </summary>
        public string ProgressSkin;

        public override void Start()
        {
            base.Start();

            StepProgress();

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
            StepProgress();
        }

        void StepProgress()
        {
            // Goes to Locations by name without reading the Building property, so this class does
            // no lookup or null check of its own.
            MonoSingleton<GameController>.Instance.Locations.ProgressBuilding(BuildingName, ProgressSkin);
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
                        // BuildingName is inherited from ActionBuildingBase; "step" fills
                        // ProgressSkin.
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
                // A missing "building" element still returns true; BuildingName keeps its previous
                // value.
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
