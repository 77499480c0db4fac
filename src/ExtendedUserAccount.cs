/// <summary>
/// Account whose id and token are whatever callers assign to its properties; it reports Bearer as
/// its auth type, and the base IsActive keeps it active.
/// </summary>
public class ExtendedUserAccount : UserAccount
{
	public string Id { get; set; }

	public string Token { get; set; }

	public override string GetServerAuthType()
	{
		return "Bearer";
	}

	public override string GetId()
	{
		return this.Id;
	}

	public override string GetToken()
	{
		return this.Token;
	}
}
