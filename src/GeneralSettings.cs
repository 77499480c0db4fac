/*
 * Build and environment settings kept as a ScriptableObject and read through
 * ResourceManager.GetGeneralSettings, for example for the DebugMode logging in SceneLoader.
 */
using UnityEngine;

public class GeneralSettings : ScriptableObject
{
	public enum MajorBundleVersion
	{
		Test = 1,
		Dev = 58,
		Staging = 59,
		Production = 60
	}

	public enum Environment
	{
		/// <summary>
		/// Development is 0, and Production follows Staging's explicit 2, so it is 3.
		/// </summary>
		Development,
		Staging = 2,
		Production
	}

	public bool DebugMode;
	public bool disableAudio;
	public bool disableAssetBundlesInEditMode = true;
	public bool dontEncryptLocalSaves;
	public int cacheExpirationDelay;

	public MajorBundleVersion majorBundleVersion;

	public string androidVersionCode;

	public string iosBuildNumber;

	public string webglBuildNumber;

	public bool disableServerInEditMode;

	public bool disableMatch3FUE;

	public string serverBaseUrl;

	public string mohicanAnalyticsUrl;

	public int MajorBundleVersionInt
	{
		// Exposes the enum's explicit value, e.g. Production gives 60.
		get { return (int)majorBundleVersion; }
	}

	public Environment environment;

	public string GetBaseURL() {
		return serverBaseUrl;
	}

	[ContextMenu("Update settings")]
	public void UpdateSettings()
	{
	}

	public string autoBuildAppVersion;

	public int autoBuildMajorBundleVersionDev;

	public int autoBuildMajorBundleVersionStaging;

	public int autoBuildMajorBundleVersionProd;
	
	public int GetBuildNumber()
	{
		// Parses androidVersionCode as the build number: a null string gives 0, and non-numeric
		// text throws FormatException.
		return System.Convert.ToInt32(androidVersionCode);
	}
}
