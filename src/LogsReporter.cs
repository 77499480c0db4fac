/*
 * Captures warnings, errors and exceptions from Unity's log and forwards them to
 * SelladorAnalytics. When SaveReports is set, it also appends each one to a JSON file under
 * persistentDataPath. Awake keeps the object across scenes, publishes it as Instance and
 * subscribes the log handler; OnApplicationQuit unsubscribes it. Start probes connectivity once
 * and sets HaveInternetConnection, which OnApplicationFocus checks before reloading stored logs.
 * CrushReport and LogsReport each own a file and update it by reading the whole container,
 * appending one entry and rewriting the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class LogsReporter : MonoBehaviour 
{
	public static LogsReporter Instance;
	public bool SaveReports;
	public bool HaveInternetConnection;
	[Space(10f)]
	public ReportsContainer CrushesInfo;
	public LogsContainer LogsInfo;
	LogsReport _logsTmpReport;
	bool _isSavingReport;

	void Awake() 
	{
		DontDestroyOnLoad(gameObject);
		Instance = this;
		RegisterLogEvents ();
	}

	void Start ()
	{
		StartCoroutine(CheckInternetConnection());
	}

	
	/// <summary>
	/// The callback runs after the flag is set, whatever the result; Start passes none.
	/// </summary>
	IEnumerator CheckInternetConnection (Action checkFinish = null)
	{
		WWW www = new WWW("www.google.com");
		yield return www;
		if (string.IsNullOrEmpty (www.error))
		{
			HaveInternetConnection = true;
			Debug.Log ("INTERNET AVIABLE");
		}
		else 
		{
			HaveInternetConnection = false;
			Debug.Log ("NO INTERNET!!");
		}
		if (checkFinish != null)
		{
			checkFinish ();
		}
	}

	/// <summary>
	/// Runs on both gaining and losing focus because status is ignored. It only logs each stored
	/// report's time and leaves the file unchanged.
	/// </summary>
	void OnApplicationFocus(bool status)
	{
		if (!HaveInternetConnection)
			return;
		LogsInfo = new LogsReport ().LoadDataFromJson ();
		foreach (var report in LogsInfo.Reports)
		{
			Debug.Log ("Send Report: " + report.DayTime) ;
		}
	}
	
	
	void RegisterLogEvents ()
	{
		Application.logMessageReceived += ApplicationOnLogMessageReceived;
	}

	void ApplicationOnLogMessageReceived (string condition, string stackTrace, LogType type)
	{
		var logString = string.Format ("{0} :: {1} :: {2}",condition, stackTrace, type);

		// Plain Log and Assert messages are dropped, so only Warning, Error and Exception entries
		// are built.
		if (type == LogType.Log || type == LogType.Assert || _isSavingReport) 
		{
			return;
		}
		_logsTmpReport = new LogsReport ();
		_logsTmpReport.DayTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
		_logsTmpReport.DeviceModel = SystemInfo.deviceModel;
		_logsTmpReport.Condition = condition;
		_logsTmpReport.Type = type.ToString();

		// The save path logs with LogWarning, which re-enters this handler; such nested messages
		// are skipped while the save runs.
		if (SaveReports)
		{
			_isSavingReport = true;
			try
			{
				_logsTmpReport.SaveDataToJson();
			}
			finally
			{
				_isSavingReport = false;
			}
		}

		// This is a plain Log message, so when it comes back through the handler it is dropped at
		// the type check and does not recurse.
		Debug.Log ("En" + type + "message:" + JsonUtility.ToJson(_logsTmpReport, true));

		// Sent whether or not the report was saved.
		SelladorAnalytics.Instance.SendGameError(type + ":" + condition);
	}

	void OnApplicationQuit ()
	{
		Application.logMessageReceived -= ApplicationOnLogMessageReceived;
	}
}

[Serializable]
public class ReportsContainer
{
	public List<CrushReport> Reports;
	
	public ReportsContainer ()
	{
		Reports = new List<CrushReport> ();
	}
}

[Serializable]
public class LogsContainer
{
	public List<LogsReport> Reports;
	
	public LogsContainer ()
	{
		Reports = new List<LogsReport> ();
	}
}

[Serializable]
public class CrushReport
{
	public string DayTime;
	public string DeviceModel;
	public string DeviceName;
	public string DeviceType;
	public int MemorySize;

	/// <summary>
	/// File.CreateText truncates the file, so each save rewrites the full container, which grows by
	/// one report per call.
	/// </summary>
	public void SaveDataToJson ()
	{
		var container = LoadDataFromJson ();
		container.Reports.Add (this);

		var savedData = JsonUtility.ToJson (container, true);
		Debug.LogWarning ("savedData:" + savedData);
		
		if (String.IsNullOrEmpty (savedData))
		{
			Debug.LogWarning ("NOT Generate ReportsContainer json ");
			return;
		}
		var path = Path.Combine (Application.persistentDataPath, @"crushLogs.json");
		using (TextWriter tw = File.CreateText (path))
		{
			tw.WriteLine (savedData);
			Debug.LogWarning ("Save Reports to:" + path);
		}
	}

	/// <summary>
	/// A missing file yields an empty container, an empty file yields null, and any other content
	/// is parsed with JsonUtility.
	/// </summary>
	public ReportsContainer LoadDataFromJson ()
	{
		var path = Path.Combine (Application.persistentDataPath, @"crushLogs.json");
		if (File.Exists (path))
		{
			var loadData = File.ReadAllText (path);
			
			if (String.IsNullOrEmpty (loadData))
			{
				Debug.LogWarning ("REPORTS NOT Loading");
				return null;
			}
			
			var report = JsonUtility.FromJson<ReportsContainer> (loadData);
			Debug.LogWarning ("Load Reports from:" + path);
			Debug.LogWarning ("Reports json:" + loadData);
			return report;
		}
		return new ReportsContainer();
	}

	/// <summary>
	/// True whenever the file exists, even if it is empty.
	/// </summary>
	public static bool IsExist ()
	{
		var path = Path.Combine (Application.persistentDataPath, @"crushLogs.json");
		return File.Exists (path);
	}
}

[Serializable]
public class LogsReport
{
	public string DayTime;
	public string DeviceModel;
	public string Condition;
	public string Type;

	/// <summary>
	/// Same load, append and rewrite scheme as CrushReport, but for logMessages.json.
	/// </summary>
	public void SaveDataToJson ()
	{
		var container = LoadDataFromJson ();
		container.Reports.Add (this);
		
		var savedData = JsonUtility.ToJson (container, true);
		Debug.LogWarning ("savedData:" + savedData);
		
		if (String.IsNullOrEmpty (savedData))
		{
			Debug.LogWarning ("NOT Generate ReportsContainer json ");
			return;
		}
		var path = Path.Combine (Application.persistentDataPath, @"logMessages.json");
		using (TextWriter tw = File.CreateText (path))
		{
			tw.WriteLine (savedData);
			Debug.LogWarning ("Save Reports to:" + path);
		}
	}

	public LogsContainer LoadDataFromJson ()
	{
		var path = Path.Combine (Application.persistentDataPath, @"logMessages.json");
		if (File.Exists (path))
		{
			var loadData = File.ReadAllText (path);
			
			if (String.IsNullOrEmpty (loadData))
			{
				Debug.LogWarning ("logMessages NOT Loading");
				return null;
			}
			
			var report = JsonUtility.FromJson<LogsContainer> (loadData);
			Debug.Log ("Load logMessages from:" + path);
			Debug.Log ("logMessages json:" + loadData) ;
			return report;
		}
		return new LogsContainer();
	}
	
	public static bool IsExist ()
	{
		var path = Path.Combine (Application.persistentDataPath, @"logMessages.json");
		return File.Exists (path);
	}
}
