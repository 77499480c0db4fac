/*
 * Test helpers for mail rewards: one adds a mail by id, the other opens that mail's popup and
 * claims the mail when the popup closes.
 */
using UnityEngine;

public class TestRewardPopup : MonoBehaviour {

	public void TestAddMail (string mailId) {
        GameController.Instance.AddMail(mailId);
    }

    public void Test(string mailId)
    {
        var mail = GameController.Instance.MailSystem.GetMailById(mailId);

        // The prefab under MailWindows is added as a child popup of the game UI only when no
        // window of that name exists, so repeated tests reuse it.
        if (!UIMainController.Instance.HasWindow(mail.PrefabName))
        {
            GameObject mailWindowPrefab = (Resources.Load("MailWindows/" + mail.PrefabName) as GameObject);

            UIGameWindow gameUi = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            gameUi.AddChildPopup(mailWindowPrefab.GetComponent<UIBaseWindow>());
        }

        // The mail must exist, since its prefab name is read with no null check.
        UIMainController.Instance.GetWindow<UIBaseMailPopup>(mail.PrefabName).OpenMailPopup(mail, (PopupCallbackParameters x) =>
        {
           OnCloseMailPopupWindow(mail, x);
        });
    }

    private void OnCloseMailPopupWindow(Mail mail, PopupCallbackParameters callbackParameters)
    {
        // Claims regardless of the close parameters, always passing true.
        GameController.Instance.ClaimMail(mail, true);
    }
}
