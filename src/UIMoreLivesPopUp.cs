/*
 * Extends the lives popup with a heart-recovery timer and a coin purchase that refills hearts.
 * OpenWindow reads the price, shows it and subscribes OnHeartsChanged, then calls it once to set
 * the initial state. CloseWindow removes that subscription. Buying either spends coins and reports
 * Accepted, or sends the player to the bank popup and reopens this popup afterwards with the same
 * callback.
 */
using System;
using Assets.Scripts.Core.UI;
using Facebook.Unity;
using TMPro;
using UnityEngine;

public class UIMoreLivesPopUp : UILivesPopup
{
    [SerializeField] GameObject _buyButton;
    [SerializeField] GameObject _timerDescriptionText;
    
    [SerializeField] UIUpdater _timerUpdater;
    [SerializeField] TMP_Text _timerText;
    [SerializeField] TMP_Text _coinsText;

    /// <summary>
    /// Read from game settings on each opening; the same value is shown in _coinsText and charged
    /// in BuyMoreButtonAction.
    /// </summary>
    private int _heartPrice;

    public override void OpenWindow()
    {
        base.OpenWindow();
        _heartPrice = ResourceManager.GetGameSettings().oneHeartPrice;

        _coinsText.text = _heartPrice.ToString();
        GameController.Instance.HeartsChanged += OnHeartsChanged;
        // Called with null to set the initial state.
        OnHeartsChanged(null);
    }

    public void OnHeartsChanged(ValueChangedArgs<int> args)
    {
        Debug.Log("call get more hearts");
        // Below the limit, the timer, description and buy button are shown and the updater
        // rewrites the timer text. At the limit, all three are hidden and the updater stops.
        if (!GameController.Instance.IsHeartsLimitReached()) {
            _timerText.gameObject.SetActive(true);
            _timerDescriptionText.SetActive(true);
            _buyButton.SetActive(true);
            _timerUpdater.StartUpdater(() =>
            {
                _timerText.text = GetHeartRecoveryTimeLeftString();
            });
        }
        else {
            _timerUpdater.StopUpdater();
            _timerText.gameObject.SetActive(false);
            _timerDescriptionText.SetActive(false);
            _buyButton.SetActive(false);
        }
    }

    private string GetHeartRecoveryTimeLeftString()
    {
        // Built from whole seconds and formatted as two-digit minutes and seconds. Example: 125
        // seconds gives "02:05". Hours are not shown, so 3725 seconds also gives "02:05".
        TimeSpan timeLeft = new TimeSpan(0, 0, GameController.Instance.GetHeartRecoveryTimeLeft());
        return string.Format("{0:00}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
    }

    public void BuyMoreButtonAction()
    {
        PopupCallbackParameters popupParameters;
        popupParameters = new PopupCallbackParameters();

        if (GameController.Instance.TrySpendCoins(_heartPrice)) {
            if (AnalyticsController.HasInstance) {
                AnalyticsController.Instance.TrackLivesRefillForCoins(_heartPrice);
            }

            GameController.Instance.RefillHearts();

            Assets.Scripts.Core.StorageController.Instance.SaveAll();

            popupParameters.CallbackType = PopupCallbackType.Accepted;
            // The callback is invoked directly, then CloseWindow clears it.
            _callback?.Invoke(popupParameters);
            CloseWindow();
        } else {
            // The callback is copied before CloseWindow clears it. When the bank popup closes,
            // this popup reopens with that original callback, so the caller still gets a result.
            var callback = _callback;
            UIBankPopup window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            window.OpenPopup(x => { OpenPopup(callback); });
            CloseWindow();
        }
    }

    public void CloseByButton()
    {
        PopupCallbackParameters popupParameters;
        popupParameters = new PopupCallbackParameters();

        popupParameters.CallbackType = PopupCallbackType.Denied;
        // CloseWindow with parameters reports Denied before the callback is cleared.
        CloseWindow(popupParameters);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        // Removes the subscription made in OpenWindow.
        GameController.Instance.HeartsChanged -= OnHeartsChanged;
    }
}
