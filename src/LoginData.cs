/// <summary>
/// Fields of a link.login answer.
/// </summary>
public class LoginData
{
    public string id;

    public string token;

    public string reason;

    public string session;
}
