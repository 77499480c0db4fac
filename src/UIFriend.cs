/*
 * List entry for a friend that shows the name and a checkbox toggled by click, notifying the main
 * controller, and downloads the profile picture in a coroutine unless it is a silhouette.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIFriend : UIObject<Friend>
{
    public Image iconImage;
    public TMPro.TMP_Text nameTextElement;
    public GameObject iconCheckbox;
    public bool Active = true;

    protected override void OnOriginSet()
    {
        nameTextElement.text = Origin.UserInfo.Name;

        // Coroutines can't start on an inactive object, so hidden entries keep their default icon.
        if (gameObject.activeInHierarchy && !Origin.UserInfo.PictureIsSilhouette)
        {
            StartCoroutine(GetUserImage());    
        }
    }

    public void OnButtonClick()
    {
        Active = !Active;
        iconCheckbox.SetActive(Active);
        UIMainController.Instance.NotifySelectFriend();
    }

    public void Check(bool op)
    {
        Active = op;
        iconCheckbox.SetActive(op);
    }

    IEnumerator GetUserImage()
    {
        UnityWebRequest req = UnityWebRequest.Get(Origin.UserInfo.PictureUrl);
        yield return req.Send();
        if (req.isError)
            Debug.LogFormat("Error: {0}", req.error);
        else
        {
            // 403 and 404 responses leave the icon unchanged.
            if (req.responseCode == 404 || req.responseCode == 403)
            {
                Debug.LogFormat("Error: {0}", req.responseCode);
                yield break;
            }

            // LoadImage resizes the texture to the decoded image, so the sprite rect uses its real
            // size.
            Texture2D texture = new Texture2D(128, 128, TextureFormat.DXT1, false);
            texture.LoadImage(req.downloadHandler.data);
            iconImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        }
    }
}
