public partial class BuildingRequirement : BaseRequirement
{
    public string BuildingId { get; private set; }

    /// <summary>
    /// Stores the building id; it can only be set here.
    /// </summary>
    public BuildingRequirement(string buildingId)
    {
        BuildingId = buildingId;
    }
}
