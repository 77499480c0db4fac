public partial class CustomizationRequirement : BaseRequirement
{
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }

    /// <summary>
    /// Pairs an object id with the skin id required for it; both are set only here.
    /// </summary>
    public CustomizationRequirement(string objectId, string skinId)
    {
        ObjectId = objectId;
        SkinId = skinId;
    }
}
