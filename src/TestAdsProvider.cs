/*
 * An ads provider that always reports an ad as ready and, when asked to show one, immediately runs
 * the controller's close handler and then its viewed handler.
 */
using UnityEngine;

public class TestAdsProvider : IAdsProvider {
	public TestAdsProvider () { }

	public void InitializeProvider () { }

	public bool IsAdAvailable (AdType type) {
		return true;
	}

	public void ShowAdvertising (AdType type) {
		Debug.Log ("ShowAdvertising " + type);
        MonoSingleton<GameController>.Instance.Ads.OnAdClosed ();
        MonoSingleton<GameController>.Instance.Ads.OnAdViewed ();
	}
}
