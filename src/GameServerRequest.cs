/// <summary>
/// Describes one server call: its path under v2, the callback that receives the parsed response,
/// and the expected data shape, which defaults to a JSON object. The POST forms add a body.
/// </summary>
public abstract class GameServerRequest
{
    public string path;
    public GameServerCallback callback;
    public GameServerResponseDataType responseDataType = GameServerResponseDataType.JSONClass;
}

public class GameServerPostRequest : GameServerRequest
{
    public JSONObject postData;
}

public class GameServerPostRequest<T> : GameServerRequest
{
	public T postData;
}

public class GameServerGetRequest : GameServerRequest
{

}
