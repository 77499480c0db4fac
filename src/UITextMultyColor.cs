/*
 * Builds rich text by prefixing each of two text parts with a color tag, taking the text from each
 * pair's Key and the color from its Value.
 */
using System.Collections.Generic;

public static class UITextMultyColor
{
	public const string COLOR_BROWN_KEY = "#922500";
	public const string COLOR_RED_KEY = "#FF0000";
	public const string COLOR_LIGHT_RED_KEY = "#FF4E4E";

	/// <summary>
	/// For ("Hi", COLOR_RED_KEY) and ("there", COLOR_BROWN_KEY), the result is
	/// "&lt;color=#FF0000&gt;Hi&lt;color=#922500&gt;there"; no closing tags are added.
	/// </summary>
	public static string GetStringWithColorKeys( KeyValuePair<string, string> firstPartData, KeyValuePair<string, string> secondPartData )
	{
		return GetTagFromColor(firstPartData.Value) + firstPartData.Key + GetTagFromColor(secondPartData.Value) + secondPartData.Key;
	}

	private static string GetTagFromColor( string color )
	{
		string colorTag = "<color=key>";
		return colorTag.Replace( "key", color );
	}
}
