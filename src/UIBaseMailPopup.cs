/*
 * Fills a popup from a Mail: a sprite, a localized title, numbered body lines, button text and an
 * optional coin amount. OpenMailPopup sets the mail before opening, so the fields are filled
 * first. Closing clears the mail and fires the stored callback with Accepted.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using System;

public class UIBaseMailPopup : UIPopupWindow
{
    public Image mailImage;
    public TMP_Text titleTextElement;
    public TMP_Text[] textElements;
    public TMP_Text buttonTextElement;

    public GameObject goCost;
    public TMP_Text costTextElement;

    protected Mail _mail;

    public override void CloseWindow()
    {
        _mail = null;

        // The callback is taken out of the field before closing, so this method invokes it at most
        // once, and only after the window has closed.
        Action<PopupCallbackParameters> callback = _callback;
        _callback = null;

        base.CloseWindow();

        if (callback != null)
        {
            callback(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
        }
    }

    public void OpenMailPopup(Mail mail, Action<PopupCallbackParameters> callback)
    {
        SetMail(mail);
        OpenPopup(callback);
    }

    protected virtual void SetMail(Mail mail)
    {
        _mail = mail;

        if (mailImage != null)
        {
            mailImage.sprite = AssetBundlesLoader.Instance.GetResourceAsset<Sprite>("commonresources", "MailSprites", _mail.UISpriteName, "png");
            mailImage.SetNativeSize();
        }

        if (titleTextElement != null)
        {
            titleTextElement.text = Language.Get(_mail.TitleTextKey, "Mails");
        }


        // Each text slot reads key "<MailTextKey>.<i>"; for example, key "intro" fills slots from
        // "intro.0", "intro.1" and so on. A slot with no entry is blanked so text from a previous
        // mail does not stay.
        for (int i = 0; i < textElements.Length; i++)
        {
            string key = $"{_mail.MailTextKey}.{i}";

            if (Language.Has(key, "Mails"))
            {
                string text = Language.Get(key, "Mails");

                textElements[i].text = TextUtils.ReplaceDialogueTextByUserInput(text);
            }
            else
            {
                textElements[i].text = string.Empty;
            }
        }

        if (buttonTextElement != null)
        {
            buttonTextElement.text = Language.Get(_mail.ButtonTextKey, "Mails");
        }

        if (goCost != null)
        {
            // Only the first coins reward is shown. If there is none, both cost objects are
            // hidden.
            var coinMailReward = _mail.Rewards.FirstOrDefault(x => x is CoinsMailReward) as CoinsMailReward;

            if(coinMailReward != null)
            {
                goCost.SetActive(true);

                costTextElement.gameObject.SetActive(true);

                costTextElement.text = coinMailReward.Coins.ToString();
            }
            else
            {
                goCost.SetActive(false);
                costTextElement.gameObject.SetActive(false);
            }
        }
    }
}
