/*
 * Gives menu actions to wipe local progress and to raise a cheat flag on the server. ResetPr signs
 * out of Facebook only when a Server singleton exists, and always deletes the top-level data.json
 * and settings.xml files in persistent storage.
 */
using Assets.Scripts.Server;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ResetProgress : MonoBehaviour
{
	public Text UUID;

	public Toggle EnableLogs;

	public ResetProgress()
	{
	}

	private void Start()
	{
	}

	public void ResetPr()
	{
		// IgnoreServerSave is set before the files are deleted.
		if (MonoSingleton<Server>.HasInstance)
		{
			MonoSingleton<Server>.Instance.IgnoreServerSave = true;
            FacebookActions.FacebookLogout();
			MonoSingleton<SceneLoader>.Instance.ShowFacebookButton();
		}
		DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath);
		FileInfo[] files = directoryInfo.GetFiles();
		for (int i = 0; i < files.Length; i++)
		{
			FileInfo fileInfo = files[i];
			// Names are matched exactly and case-sensitively, and subfolders are not searched.
			if ("data.json".Equals(fileInfo.Name) || "settings.xml".Equals(fileInfo.Name))
			{
				fileInfo.Delete();
			}
		}
	}

	public void Cheat()
	{
		if (MonoSingleton<Server>.HasInstance)
		{
			MonoSingleton<Server>.Instance.Cheat = true;
		}
	}
}
