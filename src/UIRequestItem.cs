/*
 * Fills one row of the lives inbox. It shows the sender's name, labels chosen by request type, and
 * the sender's picture, which a coroutine downloads. The button passes clicks to the request's own
 * callback.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIRequestItem : UIObject<RequestInfo>
{
    public Image iconImage;

    public TMP_Text OperationTextElement;

    public TMP_Text NameTextElement;

    public TMP_Text ButtonText;

    public UILivesInboxContainer InboxContainer
    {
        get;
        set;
    }

    protected override void OnOriginSet()
    {
        NameTextElement.text = Origin.Sender.Name;

        // Gift requests get accept wording; every other type gets send wording.
        if (Origin.Type == RequestInfo.RequestType.Gift)
        {
            OperationTextElement.text = Language.Get("LivesInbox.ItemAcceptLabel", "Facebook");
            ButtonText.text = Language.Get("LivesInbox.Accept", "Facebook");
        }
        else
        {
            OperationTextElement.text = Language.Get("LivesInbox.ItemSendLabel", "Facebook");
            ButtonText.text = Language.Get("LivesInbox.Send", "Facebook");
        }

        StartCoroutine(GetUserImage());
    }

    public void OnButtonClick()
    {
        // Clicks do nothing when the request has no callback.
        if (Origin.OnItemClick != null)
        {
            Origin.OnItemClick(this);
        }
    }

    private IEnumerator GetUserImage()
    {
        UnityWebRequest req = UnityWebRequest.Get(Origin.Sender.PictureUrl);
        yield return req.Send();

        if (req.isError)
        {
            Debug.LogFormat("Error: {0}", req.error);
        }
        else
        {
            // 403 and 404 responses are logged and leave the icon unchanged.
            if (req.responseCode == 404 || req.responseCode == 403)
            {
                Debug.LogFormat("Error: {0}", req.responseCode);
                yield break;
            }

            // LoadImage replaces the 128x128 starting size with the decoded image's size. The
            // sprite covers the whole texture with a centred pivot.
            Texture2D texture = new Texture2D(128, 128, TextureFormat.DXT1, false);
            texture.LoadImage(req.downloadHandler.data);
            iconImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
