/*
 * Makes a building customizable, applies its default customize skin, and opens the customization
 * window. Start does not finish the action. Finishing waits for the window's close callback, which
 * first starts the quest timer and then calls Finish. ForceFinish marks the action completed and
 * runs Customize again, which opens the window again. The state is saved after the window is
 * opened.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    internal class ActionBuildingCustomize : ActionBuildingBase
    {
        public override void Start()
        {
            base.Start();
            Customize();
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
            Customize();
        }

        /// <summary>
        /// Close callback for the window opened in Customize; starts the quest timer before
        /// finishing so the timer begins only after the player closes the window.
        /// </summary>
        void OnCustomizationWindowClosed(PopupCallbackParameters obj)
        {
            StartQuestTimer();
            Finish();
        }

        void Customize()
        {
            var building = Building;

            // With no building nothing is opened, so no close callback arrives for this run.
            if (building == null)
            {
                return;
            }
            building.MakeCustomizeable();
            // The default customize skin is applied with the MakeCustomizable transition before
            // the window opens.
            building.ChangeCustomizeSkin(GetDefaultCustomizeSkin().Name, BuildingTransitionType.MakeCustomizable);
            var gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            // Passes OnCustomizationWindowClosed so that closing the window drives the rest of the
            // action.
            gameUI.OpenCustomizeBuildingWindow(building, OnCustomizationWindowClosed, true);
            MonoSingleton<StorageController>.Instance.SaveAll(false);
        }

        void StartQuestTimer()
        {
            // A quest already marked Complete keeps its state; no timer is started.
            if (ParentQuest.Status == Quest.State.Complete)
            {
                return;
            }

            var building = Building;
            // The timer starts only for a resolved building and a positive quest Duration; a
            // Duration of 0 leaves the building as customized.
            if (building != null && ParentQuest.Duration > 0)
            {
                ParentQuest.TimedBuilding = BuildingName;
                ParentQuest.StartTimer();
                building.UpdateGameObjectCurrentSkin(BuildingTransitionType.Progress);
                MonoSingleton<StorageController>.Instance.SaveAll(false);
            }
        }

        BuildingSkinOption GetDefaultCustomizeSkin()
        {
            // Does not check Building for null; it is reached only through Customize, which has
            // already checked it.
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
