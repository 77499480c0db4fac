public partial class BuildingRequirement
{
    /// <summary>
    /// Completed once the building is built; an unknown building counts as not completed.
    /// </summary>
    public override bool IsCompleted()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(BuildingId);
        return building != null && building.IsBuilt();
    }
}
