/*
 * Shared base for building cutscene actions: holds a building name, resolves it through the game
 * controller's Locations, and can open the speed-up popup for the parent quest.
 */
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    internal class ActionBuildingBase : ActionBase
    {
        public string BuildingName;

        protected Building Building
        {
            // Looked up again on every read; null when the game controller has no Locations,
            // otherwise whatever GetBuildingByName returns for BuildingName.
            get { return MonoSingleton<GameController>.Instance.Locations != null ? MonoSingleton<GameController>.Instance.Locations.GetBuildingByName(BuildingName) : null; }
        }
 
        protected void OpenSpeedUpWindow()
        {
            var speedUpPopup = UIMainController.Instance.GetWindow<UISpeedUpPopup>("SpeedUpPopup");
            // The close callback is empty, so closing the popup does not change this action's
            // state.
            speedUpPopup.OpenPopup((parameters) => { },ParentQuest);
        }
    }
}
