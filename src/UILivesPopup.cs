/*
 * Base popup for the lives screens, with a watch-ad element shown only when hearts are 0 and a
 * NoLives ad is available. That state is refreshed on opening and on each AdsUpdated event.
 * SendLives and AskForLives close the popup, open a Facebook flow and report None to the caller;
 * both are virtual for subclasses.
 */
using UnityEngine;

public class UILivesPopup : UIPopupWindow
{
    [SerializeField] private GameObject _watchAdElement;

    public override void OpenWindow()
    {
        base.OpenWindow();
        UpdateWatchAdElement();
    }

    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        switch (args.eventType) {
            case UIEventType.AdsUpdated:
                UpdateWatchAdElement();
                break;
        }
    }

	public virtual void SendLives()
	{
		// The callback is copied first because UIPopupWindow.CloseWindow sets _callback to null.
		var temcallback = _callback;
		CloseWindow();
		FacebookActions.TryOpenSendLives();

        temcallback?.Invoke(new PopupCallbackParameters() { CallbackType = PopupCallbackType.None });
	}

	public virtual void AskForLives()
	{
		var temcallback = _callback;
        CloseWindow();
		FacebookActions.TryOpenAskLives();

        temcallback?.Invoke(new PopupCallbackParameters() { CallbackType = PopupCallbackType.None });
    }

    public void UpdateWatchAdElement()
    {
        if (_watchAdElement != null) {
            _watchAdElement.SetActive(ShouldDisplayWatchAd());
        }
    }

    public void WatchAd()
    {
        AdUnit ad;

        // The popup closes, reporting None, only when an ad was found and shown; otherwise it
        // stays open.
        if (GameController.Instance.Ads.IsAdAvailable(AdLocation.NoLives, out ad)) {
            GameController.Instance.Ads.ShowAd(ad, AdLocation.NoLives);
            CloseWindow(new PopupCallbackParameters() {CallbackType = PopupCallbackType.None});
        }
    }

    private bool ShouldDisplayWatchAd()
    {
        if (GameController.Instance.GetHearts() > 0) {
            return false;
        }

        return GameController.Instance.Ads.IsAdAvailable(AdLocation.NoLives);
    }
}
