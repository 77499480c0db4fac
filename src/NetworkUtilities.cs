/*
 * Checks connectivity by loading a URL in a coroutine, then reports through a callback whether the
 * request finished without error before a timeout given in seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkUtilities : MonoSingleton<NetworkUtilities> {
	public static void CheckFBInternetConnection(Action<bool> callback) {
		var instance = CreateInstance (true);
		instance.CheckInternetConnection ("https://m.facebook.com/", 5, callback);
	}
	
	public void CheckInternetConnection(string url, int timeout, Action<bool> callback) {
		StartCoroutine (CheckInternetConnectionCoroutine (url, timeout, callback));
	}

	IEnumerator CheckInternetConnectionCoroutine(string url, int timeout, Action<bool> callback) {
		float startTime = Time.time;
		WWW www = new WWW (url);

		// Polls once per frame; Time.time follows the time scale, so the timeout counts scaled
		// seconds.
		while (!www.isDone && Time.time < startTime + timeout) {
			yield return null;
		}

		// A request still running when the timeout passes reports false.
		callback (www.isDone && www.error == null);
	}
}
