/*
 * Snapshot of the Facebook and social services ids, with null for a service that is not logged in.
 * It is taken at construction and again on each UpdateServicesData call.
 */
using Facebook.Unity;
using static SocialServices;

public class UserAccountData
{
	public UserAccountData()
	{
		this.UpdateServicesData();
	}

	public string FBUserId { get; private set; }

	public string FBToken { get; private set; }

	public string GooglePlayId { get; private set; }

	public string GameCenterId { get; private set; }

	public void UpdateServicesData()
	{
		this.FBUserId = ((!FacebookActions.IsFacebookLoggedIn()) ? null : AccessToken.CurrentAccessToken.UserId);
		this.FBToken = ((!FacebookActions.IsFacebookLoggedIn()) ? null : AccessToken.CurrentAccessToken.TokenString);
		this.GooglePlayId = ((!SocialServicesPlatform.IsAuthenticated()) ? null : SocialServicesPlatform.GetLocalUserId());
	}

	public bool IsChanged(UserAccountData other)
	{
		// Compares ids only, not FBToken, so a refreshed token alone does not count as a change;
		// other must not be null.
		return this.FBUserId != other.FBUserId || this.GooglePlayId != other.GooglePlayId || this.GameCenterId != other.GameCenterId;
	}
}
