/*
 * Grants a building skin as a reward by finding the building named ObjectId and marking its SkinId
 * option as purchased. IsReceivableFromDCh returns true only when that building exists, is not in
 * its default state, has that skin option, and the skin is not yet purchased. The skin is applied
 * to the building at once in the garden scene, or later on garden load.
 */
using UnityEngine.SceneManagement;

public class CustomizationReward : BaseReward
{
    public CustomizationReward( string objectId, string skinId)
    {
        this.ObjectId = objectId;
        this.SkinId = skinId;
    }
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }
    public override bool IsReceivableFromDCh() {
        var building = MonoSingleton<GameController>.Instance.Locations.GetBuildingByName(this.ObjectId);
        if (building == null || building.IsDefaultState()) {
            return false;
        }

        if (!building.SkinOptions.ContainsKey(this.SkinId)) {
            return false;
        }

        return !building.SkinOptions[this.SkinId].Purchased;
    }
    public override void ReceiveReward() {
        var building = MonoSingleton<GameController>.Instance.Locations.GetBuildingByName(this.ObjectId);
        if (building != null && building.SkinOptions.ContainsKey(this.SkinId)) {
            building.SkinOptions[this.SkinId].Purchased = true;
            // Outside the garden scene, the purchase flag is set now but the skin is applied only
            // when the garden loads. The lambda captures the building found here.
            if (SceneManager.GetActiveScene().name != "GardenScene") {
                MonoSingleton<GameController>.Instance.AddActionOnGardenLoad(() => {
                    ApplyReward(building);
                });
            }
            else {
                ApplyReward(building);
            }
        }
    }

    private void ApplyReward(Building building) {
        building.TryUpdateCustomization(building.SkinOptions[this.SkinId]);
    }
}
