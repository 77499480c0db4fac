/*
 * ScriptableObject holding per-platform Supersonic app keys, set in the inspector through
 * serialized fields.
 */
using UnityEngine;

public class AdsSettings : ScriptableObject
{
	[SerializeField]
	private string _superSonicAndroidAppKey;
	[SerializeField]
	private string _superSonicIOSAppKey;

	public string SuperSonicAppKey {
		get {
			return _superSonicAndroidAppKey;
		}
	}
}
