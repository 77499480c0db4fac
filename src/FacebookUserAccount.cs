/*
 * Account backed by the current Facebook access token. It is active only while FacebookActions
 * reports a login and uses Facebook as its auth type.
 */
using Facebook.Unity;

public class FacebookUserAccount : UserAccount
{
	/// <summary>
	/// Reads CurrentAccessToken directly, so call it only after IsActive has returned true, as
	/// UserAccountController does.
	/// </summary>
	public override string GetId()
	{
		return AccessToken.CurrentAccessToken.UserId;
	}

	public override string GetToken()
	{
		return AccessToken.CurrentAccessToken.TokenString;
	}

	public override bool IsActive()
	{
		return FacebookActions.IsFacebookLoggedIn();
	}

	public override string GetServerAuthType()
	{
		return "Facebook";
	}
}
