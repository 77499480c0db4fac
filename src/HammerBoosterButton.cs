/*
 * Drives the hammer booster button: a click either opens a purchase flow when none are owned or
 * toggles the hammer's selection in the shared GameController, deselecting the swap booster so
 * only one of the two is selected at a time. Refresh mirrors the count and selection onto the
 * UIBoosterButton. While the hammer is selected it locks board swaps, disables pause and blurs
 * slots, and these HUD effects are undone only when the swap booster is not selected either.
 */
using UnityEngine;

public class HammerBoosterButton : MonoBehaviour
{
	public UIBoosterButton uiButton;
	/// <summary>
	/// Set by Disable and cleared by Enable; it only makes OnButtonClickAction return early and
	/// does not touch the Button's interactable flag.
	/// </summary>
	private bool _locked;
	void Awake()
	{
		if (uiButton == null)
		{
			uiButton = GetComponent<UIBoosterButton>();
		}
	}
	void Start()
	{
		Refresh();
	}
	public void Disable()
	{
		_locked = true;
	}
	public void Enable()
	{
		_locked = false;
	}
	public bool Interactable
	{
		get {
			return uiButton.buttonRef.interactable;
		}
		set {
			uiButton.buttonRef.interactable = value;
		}
	}
	public RectTransform Rect
	{
		get {
			return uiButton.GetComponent<RectTransform>();
		}
	}
	public UITweenMoveAnimation Tween
	{
		get {
			return uiButton.GetComponentInParent<UITweenMoveAnimation>();
		}
	}
	public void OnButtonClickAction()
	{
		if (_locked) {
			return;
		}
		if (GameController.HasInstance) {
			if (GameController.Instance.GetBoosterCount(BoosterType.Hammer) <= 0) {
				var buyWindow = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
				buyWindow.SetData(BoosterType.Hammer, ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Hammer));
				// The callback runs on any close. CustomData is the amount chosen in the buy
				// window, so accepting 5 tries to buy 5 and, if coins fall short, opens the bank
				// popup for those same 5.
				buyWindow.OpenPopup((par) => {
					if (par.CallbackType == PopupCallbackType.Accepted) {
						var hasCoins = GameController.Instance.TryBuyBoosters(BoosterType.Hammer, (int)par.CustomData, true);
						if (!hasCoins) {
							ShowBankPopup((int)par.CustomData);
						}
					}
					Refresh();
				});
			} else {
				if (GameController.Instance.IsBoosterSelected(BoosterType.Hammer)) {
					GameController.Instance.DeselectBooster(BoosterType.Hammer);
				} else {
					GameController.Instance.SelectBooster(BoosterType.Hammer);
					if (GameController.Instance.IsBoosterSelected(BoosterType.Swap)) {
						GameController.Instance.DeselectBooster(BoosterType.Swap);
					}
				}
				HUDController.RefreshBoosterButtons();
			}
		}
	}
	private void ShowBankPopup(int amount)
	{
		var boosterWindow = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
		// The bank callback retries the purchase on any close and refreshes only if that purchase
		// succeeds.
		boosterWindow.OpenPopup((x) => {
			if (GameController.Instance && GameController.Instance.TryBuyBoosters(BoosterType.Hammer, amount, true)) {
				Refresh();
			}
		});
	}
	public void Refresh()
	{
		if (GameController.HasInstance) {
			int count = GameController.Instance.GetBoosterCount(BoosterType.Hammer);
			bool isSelected = GameController.Instance.IsBoosterSelected(BoosterType.Hammer);
			uiButton.SetState(count, isSelected);
			if (isSelected) {
				Match3Engine.ControlAssistant.LockSwap();
				HUDController.DisablePauseButton();
				HUDController.BlurSlots();
			} else {
				Match3Engine.ControlAssistant.UnlockSwap();
				if (!GameController.Instance.IsBoosterSelected(BoosterType.Swap)) {
					HUDController.EnablePauseButton();
					HUDController.UnblurSlots();
				}
			}
		} else {
			uiButton.SetState(0, false);
		}
	}
}
