/*
 * Generic popup with a title, a button label and an optional skin image. The overloads open the
 * window through the base callback version and then replace texts only when given non-empty
 * values. The accept button closes the popup, reporting Accepted.
 */
using UnityEngine;

using System;
using TMPro;
using UnityEngine.UI;

public class UISimplePopupWindow : UIPopupWindow
{
	public TMP_Text titleTextElement;
	public TMP_Text buttonTextElement;
    public Image SkinImage;

    #region Methods

    public void OpenPopup(
        Action<PopupCallbackParameters> callback,
        string titleText,
        string buttonText)
    {
        OpenPopup(callback);

        // A null or empty string leaves whatever text the element already shows, so text from an
        // earlier opening can persist.
        if (titleTextElement && !string.IsNullOrEmpty(titleText))
        {
            titleTextElement.text = titleText;
        }

        if (buttonTextElement && !string.IsNullOrEmpty(buttonText))
        {
            buttonTextElement.text = buttonText;
        }
    }

    public void OpenPopup(
        Action<PopupCallbackParameters> callback,
        Sprite sprite,
        string titleText,
        string buttonText)
    {
        OpenPopup(callback);

        if (titleTextElement && !string.IsNullOrEmpty(titleText))
        {
            titleTextElement.text = titleText;
        }

        if (buttonTextElement && !string.IsNullOrEmpty(buttonText))
        {
            buttonTextElement.text = buttonText;
        }

        // A null sprite keeps the image that was shown before.
        if (sprite != null)
        {
            SkinImage.sprite = sprite;
        }
    }

    public void OnAcceptButtonClick()
    {
        // The callback given to OpenPopup receives these parameters with CallbackType Accepted.
        CloseWindow(new PopupCallbackParameters {
            CallbackType = PopupCallbackType.Accepted
        });
    }

    #endregion
}
