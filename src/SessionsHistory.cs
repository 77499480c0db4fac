/// <summary>
/// Holds the last WebGL session id and save time; Update does nothing.
/// </summary>
public class SessionsHistory
{
    public string WebGLLastSessionId { get; set; }
    public int WebGLLastSaveTime { get; set; }

    public void Update()
    {
        return;
    }
}
