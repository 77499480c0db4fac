/// <summary>
/// Holds only a building id; its amount is 0, and both prefab lookup and receiving throw
/// NotSupportedException.
/// </summary>
public class BuildingReward : BaseReward
{	
	public BuildingReward(string buildingId)
	{
		BuildingId = buildingId;
	}
	
	public string BuildingId { get; private set; }
	
	public override string GetUIPrefabName()
	{
		throw new System.NotSupportedException();
	}
	
	public override void ReceiveReward()
	{
        throw new System.NotSupportedException();
	}
}
