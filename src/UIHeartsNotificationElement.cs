/*
 * Badge showing the count of pending hearts messages, hidden at zero or below; clicking it opens
 * the lives inbox popup.
 */
using TMPro;
using UnityEngine;

public class UIHeartsNotificationElement : MonoBehaviour
{
    public TMP_Text heartsMessagesTextElement;
    public void UpdateElement(int count)
    {
        if (count > 0)
        {
            gameObject.SetActive(true);
            heartsMessagesTextElement.text = count.ToString();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void HideElement()
    {
        // Hiding reuses the zero-count path.
        UpdateElement(0);
    }

    public void OnButtonClick()
    {
        UILivesInboxPopup inboxPopup = UIMainController.Instance.GetWindow<UILivesInboxPopup>("LivesInboxPopup");
        inboxPopup.OpenWindow();
    }
}
