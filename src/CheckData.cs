using SimpleJSON;

/// <summary>
/// Fields of a state.check answer.
/// </summary>
public class CheckData
{
    public JSONArray tempPaymentsArray;

    public int requestsCount;

    public int giftsCount;

    public long ts;
}
