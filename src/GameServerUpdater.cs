/*
 * Drives a GameServer once StartUpdater assigns and enables it. Each frame it calls CheckServer
 * after game time passes the target's next check time, and it forwards pause, resume and quit to
 * the target's session tracker.
 */
using UnityEngine;

public class GameServerUpdater : MonoBehaviour 
{
	private GameServer _target;


	public void StartUpdater(GameServer target)
	{
		_target = target;
		this.enabled = true;
	}
	
	void Update () 
	{
		if(Time.time > _target.NextCheckTime)
		{
			_target.CheckServer();
		}

	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (_target == null)
			return;

		if (pauseStatus) {
			_target.SessionTracker.OnAppPause ();
		} else {
			_target.SessionTracker.OnAppResume ();
		}
	}

	void OnApplicationQuit()
	{
		if (_target == null)
			return;

		_target.SessionTracker.OnAppDestroy ();
	}
}
