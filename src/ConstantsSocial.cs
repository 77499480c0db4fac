/*
 * Holds the levels-completed leaderboard identifiers for Android and iOS.
 */
using UnityEngine;

public static class ConstantsSocial
{
	public static string LEADERBOARD_LEVELS_ID_ANDROID = "YOUR_ANDROID_LEADERBOARD_ID";
	public static string LEADERBOARD_LEVELS_ID_IOS = "levels_completed";
}
