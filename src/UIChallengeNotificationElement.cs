/*
 * Notification element whose click opens the daily challenges popup, fetched from the main UI
 * controller by window name.
 */
using UnityEngine;

public class UIChallengeNotificationElement : MonoBehaviour
{
    public void UpdateElement()
    {
    }

    public void ShowElement()
    {
    }

    public void HideElement()
    {
        UpdateElement();
    }

    public void OnButtonClick()
    {
        UIDailyChallengesPopup dailyPopup = UIMainController.Instance.GetWindow<UIDailyChallengesPopup>("DailyChallengesPopup");
        dailyPopup.OpenWindow();
    }
}
