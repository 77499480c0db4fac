using SimpleJSON;

/// <summary>
/// A state.load answer; error is set when the request failed, and state is null when the server
/// holds no save.
/// </summary>
public class SaveData
{
    public string id;

    public JSONClass state;

    public long date;

    public long ts;

    public bool error;
}
