public partial class CustomizationRequirement
{
    /// <summary>
    /// Completed once the building owns the skin; an unknown building or skin counts as not
    /// completed.
    /// </summary>
    public override bool IsCompleted()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        return building != null && building.SkinOptions.ContainsKey(SkinId) && building.SkinOptions[SkinId].Purchased;
    }
}
