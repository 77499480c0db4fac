/*
 * Holds the operation names, timing values and authorization scheme names used for server
 * requests, along with helpers for the cached server key bytes, the base URL and the platform tag.
 */
using System.Text;

public static class ConstantsNetwork
{
	/// <summary>
	/// Ends in "op=", so appending an operation name such as GET_SAVES gives "api/?op=state.load".
	/// </summary>
	public const string ADD_API_REQUEST 	= "api/?op=";

	public const string BUNDLES 			= "bundles";
	public const string GET_SAVES 			= "state.load";
	public const string UPLOAD_SAVES 		= "state.save";
	public const string STATE_CHECK 		= "state.check";
	public const string BUNDLES_LOAD		= "bundles/";
	public const string BUNDLES_PATH		= "v2-bundles/";
	public const string NEW_API_REQUEST		= "v2/";
	/// <summary>
	/// Marked obsolete with error set to true, so any reference to this constant fails compilation.
	/// </summary>
	[System.Obsolete( "Use SPECIAL_OFFERS_WITH_SEGMENTS instead", true )]
	public const string SPECIAL_OFFERS 		= "offers";
	public const string SPECIAL_OFFERS_WITH_SEGMENTS 	= "offers.list";
	public const string VERSIONS 			= "versions";
	public const string ADVERTISING			= "advertising";
	public const string EVENTS				= "events";
	public const string INVITATIONS			= "invitations";
	public const string FB_NOTIFICATIONS	= "notifications.enqueue";
	public const string LINK_LOGIN			= "link.login";
	public const string LINK_SERVICE		= "link.service";
	public const string TRACK_EVENT			= "track";
	public const string TRACK_DEPOSIT			= "track.deposit";
	public const string TRACK_OFFLINE			= "track.offline";
	public const string GIFTS_INCOMING		= "gifts.list";
	public const string GIFTS_SEND			= "gifts.send";
	public const string GIFTS_ACCEPT		= "gifts.accept";

	public const int AUTO_CHECKER_DEFAULT_INTERVAL	= 20;
	public const int MAX_SERVER_TIME_SPAN 	= 40;

	// AUTHORIZATION TYPES
	public const string FACEBOOK_AUTH 		= "Facebook";
	public const string BEARER_AUTH 		= "Bearer";
	public const string SESSION_AUTH 		= "Session";

	// SECRET KEY
	private const string SKEY 				= "YOUR_SERVER_SECRET_KEY";
	private static byte[] _sKeyBytes;

	/// <summary>
	/// Encodes the key as UTF-8 on first call and caches it, so later calls return the same array
	/// instance.
	/// </summary>
	public static byte[] GetServerKeyBytes()
	{
		if (_sKeyBytes == null)
			_sKeyBytes = Encoding.UTF8.GetBytes(SKEY);
		return _sKeyBytes;
	}

	public static string GetBaseURL()
	{
		// Read from the general settings on every call and not cached here.
		return ResourceManager.GetGeneralSettings().GetBaseURL();
	}

	public static string GetBundleType()
	{
		// Returns a fixed value, as GetPlatformType does.
		return "android";
	}

	public static string GetPlatformType()
	{
		return "android";
	}
}
