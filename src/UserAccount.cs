/// <summary>
/// Base account: active by default with the Device auth type; subclasses supply the id and token.
/// </summary>
public abstract class UserAccount
{
	public virtual bool IsActive()
	{
		return true;
	}

	public abstract string GetId();

	public abstract string GetToken();

	public virtual string GetServerAuthType()
	{
		return "Device";
	}
}
