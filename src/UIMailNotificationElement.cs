/*
 * Icon button for one mail item; SetMail must run first because the click handler reads the stored
 * mail. On click, the mail's popup prefab is loaded from Resources and attached to the game UI
 * window if it is not already there, and then opened. Closing the popup claims the mail through
 * the game controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMailNotificationElement : MonoBehaviour
{
	public Image mainImage;
	public Button button;
	private Mail _mail;

	public void SetMail(Mail mail)
	{
		_mail = mail;
		mainImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<Sprite>("uibundle", _mail.IconName, true);
		mainImage.SetNativeSize();
	}

	public void OnButtonClick()
	{
		if(!UIMainController.Instance.HasWindow(_mail.PrefabName))
		{
			GameObject mailPrefab = Resources.Load<GameObject>("MailWindows/" + _mail.PrefabName);
			UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			window.AddChildPopup(mailPrefab.GetComponent<UIBaseWindow>());
		}
		UIMainController.Instance.GetWindow<UIBaseMailPopup>(_mail.PrefabName).OpenMailPopup(_mail, new System.Action<PopupCallbackParameters>(OnCloseMailPopupWindow));
	}

	private void OnCloseMailPopupWindow(PopupCallbackParameters obj)
	{
		if (_mail != null)
		{
			MonoSingleton<GameController>.Instance.ClaimMail(_mail, false);
		}
	}
}
