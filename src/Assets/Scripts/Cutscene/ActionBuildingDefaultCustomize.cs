/*
 * Applies a building's default customization without showing any window. The building is made
 * customizable, given its default customize skin, and granted that skin as a free customization.
 * Start and ForceFinish both run this step. A building that is missing or already reports itself
 * as customizable is left untouched, so running the step again has no effect once the building
 * reports itself customizable. Start does not call Finish.
 */
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    internal class ActionBuildingDefaultCustomize : ActionBuildingBase
    {      

        public override void Start()
        {
            base.Start();
            CustomizeByDefault();
        }

        public override void ForceFinish()
        {
            base.ForceFinish();
            CustomizeByDefault();
        }

        void CustomizeByDefault()
        {
            var building = Building;

            // The IsCustomizable check makes repeat runs, such as ForceFinish after Start, skip
            // the work once the building reports itself customizable.
            if (building == null || building.IsCustomizable())
            {
                return;
            }
            building.MakeCustomizeable();
            building.ChangeCustomizeSkin(GetDefaultCustomizeSkin().Name, BuildingTransitionType.MakeCustomizable);
            // Grants the same default skin that was just applied, looked up again from the
            // building.
            building.GetFreeCustomization(building.GetDefaultCustomizeSkin());
        }

        /// <summary>
        /// Dereferences Building directly; it is only reached after CustomizeByDefault has checked
        /// it for null.
        /// </summary>
        BuildingSkinOption GetDefaultCustomizeSkin()
        {
            return Building.GetDefaultCustomizeSkin();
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
                            // Only the building name and DoNotWaitForFinish are read; other
                            // elements are logged and ignored.
                            BuildingName = parseValue;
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
