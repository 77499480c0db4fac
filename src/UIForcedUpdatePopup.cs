/*
 * The download button opens the game's store page through AppUtils.OpenLinkInNewTab, passing false
 * as the second argument.
 */
using UnityEngine.UI;

using Assets.Scripts.Core;

public class UIForcedUpdatePopup : UISimplePopupWindow
{
    public void OnDownloadButtonClick()
    {
        AppUtils.OpenLinkInNewTab("https://play.google.com/store/apps/details?id=com.example.yardgame", false);
    }
}
