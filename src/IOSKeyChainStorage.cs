/*
 * Keeps string key-value pairs in a single JSON object stored in the iOS keychain through
 * KeyChainBinding. The whole object is read and cached on the first GetData or SetData, and every
 * changed SetData writes the whole object back under a fixed app key.
 */
using System;

using SimpleJSON;
using UnityEngine;

public class IOSKeyChainStorage
{
	private const string FY_APP_KEY = "fyappkey";

	private JSONClass _cachedData;

	public IOSKeyChainStorage()
	{
	}

	public string GetData(string key)
	{
		if (_cachedData == null)
		{
			_cachedData = GetAllData();
		}
		// Reads only from the cache, so keychain changes made elsewhere are not seen until
		// RemoveAllData drops it.
		return (string)(_cachedData[key]);
	}

	public void SetData(string key, string data)
	{
		if (_cachedData == null)
		{
			_cachedData = GetAllData();
		}

		// Skips the keychain write when the stored value is already equal.
		if (!data.Equals((string)_cachedData[key]))
		{
			_cachedData[key] = data;
			SaveAllData();
		}
	}

	public void RemoveAllData()
	{
		// A null cache makes the next GetData or SetData reload from the keychain.
		_cachedData = null;
		KeyChainBinding.DeleteKeyChainData();
	}

	private JSONClass GetAllData()
	{
		JSONClass res = new JSONClass();
		string appKey, data;
		KeyChainBinding.GetKeyChainData(out appKey, out data);
		Debug.LogFormat("appKey = {0}", appKey);

		// With no stored entry, or data that fails to parse, the empty object created above is
		// returned.
		if (appKey != null)
		{
			try
			{
				JSONNode json = JSONNode.Parse(data);
				res = json.AsObject;
			}
			catch (Exception ex)
			{
				Debug.LogError("Cant parse keychain json! " + ex.Message);
			}
		}
		return res;
	}

	private void SaveAllData()
	{
		KeyChainBinding.SetKeyChainData(FY_APP_KEY, _cachedData.ToString());
	}
}
