/*
 * Swap-booster counterpart of the hammer button: with none owned a click opens the buy window and
 * falls back to the bank popup, and otherwise it toggles swap selection in GameController and
 * deselects the hammer. Refresh shows count and selection, enables the BoosterSwap component on
 * SessionAssistant.main while selected and disables it otherwise. It shares pause and blur HUD
 * state with the hammer button.
 */
using UnityEngine;
using Match3Engine;

public class SwapBoosterButton : MonoBehaviour
{
	public UIBoosterButton uiButton;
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
			if (GameController.Instance.GetBoosterCount(BoosterType.Swap) <= 0) {
				var buyWindow = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
				buyWindow.SetData(BoosterType.Swap, ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Swap));
				buyWindow.OpenPopup((par) => {
					if (par.CallbackType == PopupCallbackType.Accepted) {
						// CustomData carries the amount picked in the buy window; a failed
						// purchase passes the same amount on to the bank popup, whose callback
						// retries it.
						var hasCoins = GameController.Instance.TryBuyBoosters(BoosterType.Swap, (int)par.CustomData, true);
						if (!hasCoins) {
							ShowBankPopup((int)par.CustomData);
						}
					}
					Refresh();
				});
			} else {
				if (GameController.Instance.IsBoosterSelected(BoosterType.Swap)) {
					GameController.Instance.DeselectBooster(BoosterType.Swap);
				} else {
					GameController.Instance.SelectBooster(BoosterType.Swap);
					if (GameController.Instance.IsBoosterSelected(BoosterType.Hammer)) {
						GameController.Instance.DeselectBooster(BoosterType.Hammer);
					}
				}
				HUDController.RefreshBoosterButtons();
			}
		}
	}
	private void ShowBankPopup(int amount)
	{
		var boosterWindow = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
		boosterWindow.OpenPopup((x) => {
			if (GameController.Instance && GameController.Instance.TryBuyBoosters(BoosterType.Swap, amount, true)) {
				Refresh();
			}
		});
	}
	public void Refresh()
	{
		// While the swap booster is locked, or with no GameController, Refresh changes nothing, so
		// the button keeps whatever state it had.
		if (GameController.HasInstance && !GameController.Instance.IsBoosterLocked(BoosterType.Swap)) {
			int count = GameController.Instance.GetBoosterCount(BoosterType.Swap);
			bool isSelected = GameController.Instance.IsBoosterSelected(BoosterType.Swap);
			uiButton.SetState(count, isSelected);
			if (isSelected) {
				// The component may be missing, so it is only toggled when found.
				var _as = SessionAssistant.main.GetComponent<BoosterSwap>();
				if (_as) {
					_as.enabled = true;
				}
				HUDController.DisablePauseButton();
				HUDController.BlurSlots();
			} else {
				var _as = SessionAssistant.main.GetComponent<BoosterSwap>();
				if (_as) {
					_as.enabled = false;
				}
				// Pause and blur are restored only when the hammer is not selected too, since
				// either booster keeps them disabled.
				if (!GameController.Instance.IsBoosterSelected(BoosterType.Hammer)) {
					HUDController.EnablePauseButton();
					HUDController.UnblurSlots();
				}
			}
		}
	}
}
