/*
 * Account backed by the social services platform: it is active while the platform is authenticated
 * and uses the local user id as both id and token.
 */
using static SocialServices;

public class SocialServicesUserAccount : UserAccount
{
	public override string GetId()
	{
		return SocialServicesPlatform.GetLocalUserId();
	}

	public override string GetToken()
	{
		return SocialServicesPlatform.GetLocalUserId();
	}

	public override bool IsActive()
	{
		return SocialServicesPlatform.IsAuthenticated();
	}
}
