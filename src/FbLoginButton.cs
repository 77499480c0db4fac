/*
 * Shows a Facebook login button only after a reminder event fires. The button starts hidden and
 * unclickable. When the reminder event fires it appears, starts listening for the login result,
 * and is destroyed after the lifetime set in the game settings. A successful login deactivates it
 * early. On destroy it unsubscribes from both static events, so handlers are not left pointing at
 * a dead object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FbLoginButton : MonoBehaviour
{
	[SerializeField]
	private FacebookActions.FbLoginRewardedType _rewardedType;

	private Button _button;
	private Image _image;

	/// <summary>
	/// Records whether OnFbLogin was subscribed, so OnDestroy only removes a handler that was
	/// actually added.
	/// </summary>
	private bool _isSubscridedToFbCb;

	private void Awake()
	{
		_button = GetComponent<Button>();
		_image = GetComponent<Image>();
		FacebookActions.OnCallFbReminder += ActivateButton;

		_button.enabled = false;
		_image.enabled = false;
	}

	public void ClickButtonAction()
	{

		FacebookActions.LoginToFbWithInternetChecking(_rewardedType);
	} 

	public void ActivateButton()
	{
		_button.enabled = true;
		_image.enabled = true;
		_isSubscridedToFbCb = true;
		FacebookActions.OnFbLogin += FbLoginCallBack;
		float delay = ResourceManager.GetGameSettings().facebook_reminder_button_lifetime;
		// Destroy with a delay schedules removal after the lifetime in seconds without blocking. A
		// successful login can hide the object before then.
		Destroy(gameObject, delay);
	}

	public void FbLoginCallBack(bool succes)
	{
		if (succes)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		FacebookActions.OnCallFbReminder -= ActivateButton;
		if (_isSubscridedToFbCb)
		{
			FacebookActions.OnFbLogin -= FbLoginCallBack;
		}
	}
}
