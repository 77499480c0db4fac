// The services' parts as the host makes them for the engine stand-in: what the scenes and the uibundle prefabs hold for
// the bank, the special offers, the rewarded video, the Facebook invite and the push notifications (their buttons,
// element prefabs and scene components). Called from Scenes.BuildGameStart, Scenes.BuildGardenScene and
// Prefabs.Register. No game logic here.
using UnityEngine;
using static Host.SceneParts;

namespace Host
{
    public static class ServicesParts
    {
        /// <summary>GameStart's analytics object also carries the push notifications hook (kept across scenes with it).</summary>
        public static void GameStart(GameObject analytics) => Add<RemoteNotifications>(analytics);

        /// <summary>The garden's parts for these jobs, on the windows GardenWindows made.</summary>
        public static void Garden(UIGameWindow game)
        {
            var root = game.gameObject;
            Button(Get<GameObject>(game, "_watchAdElement"), game.OnAdsButtonClick);
            Button(game, "InviteFriendsButton", game.OnInviteFriendsButtonClick);

            // The bank's product, with its buy button.
            var product = root.transform.Find("BankPopup").GetComponent<UIBankPopup>().BankWindow.elementTemplate;
            Button(product, "BuyButton", product.OnButtonClick);

            var video = Window<UIRewardedVideoPopup>(root, "RewardedVideo");
            Parts(video);
            Button(video, "YesButton", video.OnYesButtonClick);

            var invite = root.transform.Find("InviteFriends").GetComponent<UIInviteFriendsPopUp>();
            Button(invite.ButtonObject.gameObject, invite.InviteFriends);
        }

        /// <summary>The uibundle prefabs a special offer names in its SpecialOfferSO asset, and the bank's tutorial.</summary>
        public static void RegisterPrefabs()
        {
            Engine.Prefabs["BankOfferElement"] = () =>
            {
                var go = new GameObject("BankOfferElement");
                go.SetActive(false);
                var offer = Add<UINewBankOfferElement>(go);
                Ref<UIUpdater>(offer, "_timerUpdater").enabled = false;
                Parts(offer);
                Button(offer, "BuyButton", offer.OnBuyButtonClick);
                return go;
            };
            // The bank's tutorial overlay (Resources/FUEPrefabs/open_bank): one stage, the bank button to press.
            Engine.Prefabs["open_bank"] = () =>
            {
                var go = new GameObject("open_bank");
                go.SetActive(false);
                var fue = Add<UIFUEObjectOpenBank>(go);
                fue.stages = new[] { new UIFUEObject.FUEObjectStage { stageElements = Child(go, "Stage", false), textPanelPosition = (RectTransform)Child(go, "Text").transform, localizationTextKey = "OpenBank" } };
                Button(go, fue.OnBankButtonClick);
                return go;
            };
            Engine.Prefabs["SaleIcon"] = () =>
            {
                var go = new GameObject("SaleIcon");
                go.SetActive(false);
                var icon = Add<UISaleNotificationElement>(go);
                Parts(icon);
                Button(go, icon.OnIconClick);
                return go;
            };
        }
    }
}
