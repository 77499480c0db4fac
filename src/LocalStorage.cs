/*
 * Persists user progress as an encrypted JSON file in the app's persistent data path, and keeps
 * the last progress read or saved in memory so that disk reads are rare. Both SaveUserProgress
 * overloads replace the cache and rewrite the whole file. Reads decrypt and parse the file, and
 * give null when it is missing or unreadable. Game token and game id live in PlayerPrefs instead,
 * and clearing the iOS keychain is handed to IOSKeyChainStorage.
 */
using System;
using System.IO;
using System.Text;

using SimpleJSON;
using UnityEngine;

public class LocalStorage
{
	private IOSKeyChainStorage _iosKeyChain = new IOSKeyChainStorage();

	public bool DontEncryptLocalSaves
	{
		get
		{
			return ResourceManager.GetGeneralSettings().dontEncryptLocalSaves;
		}
	}

	private JSONClass CachedUserProgress { get; set; } = null;

	public JSONClass GetLocalSaves()
	{
		// A null result is not remembered, so a missing or unreadable file is read again on every
		// call.
		if(CachedUserProgress == null)
        {
			CachedUserProgress = ReadLocalSaves();
        }

		return CachedUserProgress;
	}

	public void SaveUserProgress(JSONClass userProgress)
	{
		CachedUserProgress = userProgress;
		WriteLocalSaves(CachedUserProgress.ToString());
	}

	public void SaveUserProgress(JSONObject obj)
	{
		var data = obj.ToString();
		// Parsing the same text that is written makes the cached JSONClass match the file
		// contents.
		JSONClass clientProgress = JSONNode.Parse(data).AsObject;

		CachedUserProgress = clientProgress;
		WriteLocalSaves(data);
	}

    public void ClearKeyChain()
    {
		_iosKeyChain.RemoveAllData();
    }

    public string GetGameToken()
	{
		string data = null;
		// The null default means callers get null when no token was ever saved.
		data = PlayerPrefs.GetString(Constants.GetKeyGameToken(), null);
		return data;
	}

	public void SaveGameToken(string token)
	{
		PlayerPrefs.SetString(Constants.GetKeyGameToken(), token);
	}

    public string GetGameId()
    {
        string data = PlayerPrefs.GetString(Constants.GetKeyGameId(), null);
        return data;
    }

    public void SaveGameId(string token)
    {
        PlayerPrefs.SetString(Constants.GetKeyGameId(), token);
    }

    private JSONClass ReadLocalSaves()
	{
		JSONClass localSaves = null;
		JSONNode clientProgress = new JSONArray();

		if (File.Exists(Application.persistentDataPath + "/data.json"))
		{
			string data = Encoding.UTF8.GetString(File.ReadAllBytes(Application.persistentDataPath + "/data.json"));

			try
			{
				data = EncryptStringSample.StringCipher.Decrypt(data, "LOCAL_SAVES_KEY_PLACEHOLDER");
				clientProgress = JSONNode.Parse(data);
				localSaves = clientProgress.AsObject;
			}
			catch (Exception)
			{
				Debug.LogError("Cant decrypt saves!");
			}
		}

		return localSaves;
	}

	public void WriteLocalSaves(string data)
	{
		data = EncryptStringSample.StringCipher.Encrypt(data, "LOCAL_SAVES_KEY_PLACEHOLDER");
		WriteLocalSaves(Encoding.UTF8.GetBytes(data));
	}

	private void WriteLocalSaves(byte[] bytes)
	{
		// Empty output leaves any existing file as it is.
		if (bytes.Length < 1)
		{
			return;
		}

		if (string.IsNullOrEmpty(Application.persistentDataPath))
		{
			Debug.LogError("APP PERS DATAPATH IS NULL OR EMPTY");
		}

		// File.Create truncates an existing file, so each write replaces the whole save.
		FileStream newFile = File.Create(Application.persistentDataPath + "/data.json");
		newFile.Write(bytes, 0, bytes.Length);
		newFile.Flush();
		newFile.Close();
	}
}
