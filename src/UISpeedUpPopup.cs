/*
 * Popup offering to skip a quest's timer for a price. The short overload looks up a quest-specific
 * title and description in the "Quests" language table, falling back to the "Common" texts. The
 * full overload stores the quest, fills the texts, hands UpdateTimer to the timer updater and
 * shows the quest's speed-up character. Accepting asks the quest to skip its timer, then either
 * closes with Accepted or opens the bank popup.
 */
using UnityEngine;

using System;
using Assets.Scripts.Quests;
using TMPro;

public class UISpeedUpPopup : UIPopupWindow
{
    public TMP_Text titleTextElement;
	public TMP_Text descriptionTextElement;

	public TMP_Text timerTextElement;

	public TMP_Text buttonTextElement;
	public TMP_Text skipPriceTextElement;

	public UIUpdater timerUpdater;

	public Transform characterImageRoot;

    #region Variables

    private Quest _targetQuest;
    private string _prevCharacterImageName;
	private GameObject _goCharacterImage;

	#endregion

	#region Methods

	public void OpenPopup(
		Action<PopupCallbackParameters> callback,
		Quest targetQuest)
    {
		string titleKey = string.Format("{0}.SpeedUpPopup.Title", targetQuest.Id);
		// Example: for quest id "Q1", "Q1.SpeedUpPopup.Title" is looked up in Quests; if it is
		// absent, the common SpeedUpPopup.Title is used.
		string titleText = Language.Has (titleKey, "Quests") ? Language.Get (titleKey, "Quests") : Language.Get ("SpeedUpPopup.Title", "Common");

		string descriptionKey = string.Format("{0}.SpeedUpPopup.Text", targetQuest.Id);
		string descriptionText = Language.Has (descriptionKey, "Quests") ? Language.Get (descriptionKey, "Quests") : Language.Get ("SpeedUpPopup.Text", "Common");

		string buttonText = Language.Get ("SpeedUpPopup.ButtonText", "Common");

		OpenPopup (callback, targetQuest, titleText, descriptionText, buttonText);
    }

	public void OpenPopup(
		Action<PopupCallbackParameters> callback,
		Quest targetQuest,
		string titleText,
		string descriptionText,
		string buttonText)
	{
        OpenPopup(callback);

        // Stored before the updater starts and before the character image is built, since both
        // read it.
        _targetQuest = targetQuest;

		titleTextElement.text = titleText;
		descriptionTextElement.text = descriptionText;
		buttonTextElement.text = buttonText;

		timerUpdater.StartUpdater(UpdateTimer);

		UpdateCharacterImage();
	}

    public void OnAcceptButtonClick()
	{
		// When SkipTimer returns false, this popup stays open and the bank popup is opened.
		bool success = _targetQuest.SkipTimer();
		if (success)
        {
			CloseWindow(new PopupCallbackParameters {
				CallbackType = PopupCallbackType.Accepted
			});
        }
        else
        {
            var popup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            popup.OpenPopup(_ => { });
        }
	}

	private void UpdateTimer()
	{
		int remainingTime = _targetQuest.GetRemainingTime();
        // At zero or below, the last shown time is kept; the skip price is still refreshed on
        // every call.
        if (remainingTime > 0)
		{
			timerTextElement.text = TextUtils.SecondsToText(remainingTime);
		}

		int skipPrice = _targetQuest.GetSkipPrice();
		skipPriceTextElement.text = skipPrice.ToString();
	}

	private void UpdateCharacterImage()
	{
		// A quest with no speed-up character removes any image left from a previous quest.
		if (string.IsNullOrEmpty(_targetQuest.SpeedupCharacter))
		{
			RemovePreviousCharacterImage();
			return;
		}

        if (_targetQuest.SpeedupCharacter.Equals(_prevCharacterImageName))
		{
			return;
		}

		RemovePreviousCharacterImage();

		var goPrefab = ResourceManager.GetLocationAsset<GameObject>(_targetQuest.SpeedupCharacter);
        // A missing prefab leaves no character image, because the previous one has already been
        // removed.
        if (goPrefab == null)
        {
            return;
        }

		_goCharacterImage = Instantiate(goPrefab);
        // worldPositionStays false keeps the prefab's local position, rotation and scale under
        // characterImageRoot.
        _goCharacterImage.transform.SetParent(characterImageRoot, worldPositionStays: false);

		SetCharacterImageDirty();
	}

    private void RemovePreviousCharacterImage()
    {
        if (_goCharacterImage != null)
        {
            Destroy(_goCharacterImage);
            _goCharacterImage = null;
        }
    }

	private void SetCharacterImageDirty()
	{
		// Deactivating and then reactivating the root re-runs OnDisable and OnEnable on it and on
		// the new child.
		characterImageRoot.gameObject.SetActive(false);
		characterImageRoot.gameObject.SetActive(true);
	}

    #endregion
}
