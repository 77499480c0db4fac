// The garden's story parts as their prefabs wire them, for the engine stand-in: the journal's tabs in one toggle
// group, the quest row's buttons and its tweens (spawn, the key that flies to the row, the check mark that flies to the
// gift), and the mail icon's button. Blank objects carrying the game's components; no game logic here.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    public static class StoryParts
    {
        public static void Wire(UIGameWindow game)
        {
            var journal = UIWindow<UIQuestJournalWindow>(game, "Journal");
            var tabs = Add<ToggleGroup>(Child(journal.gameObject, "Tabs"));
            foreach (var tab in new[] { "_journalQuestsTab", "_journalStoryPhotoTab", "_journalHistoryPhotosTab", "_journalFriendsTab" })
                Get<Toggle>(journal, tab).group = tabs;

            var row = journal.questsContainer.elementTemplate;
            Tweens(row.gameObject, "spawn", "select", "close");
            Tweens(row.FlyingKey.gameObject, "fly");
            Tweens(row.KeyIcon.gameObject, "key");
            Tweens(row.buttonPanel.gameObject, "select", "close");
            Tweens(row.checkMark.gameObject, "open", "close");
            row.ButtonComplete.onClick.AddListener(row.OnButtonCompleteClick);
            Button(row.goFinishZeroQuest, row.OnButtonCompleteClick);
            Button(row.goFinishButton, row.OnButtonFinishClick);
            Button(row.goFinishUsingCoinsButton, row.OnSpeedUpButtonClick);

            var mail = game.notificationsPanel.notificationTemplate;
            mail.button.onClick.AddListener(mail.OnButtonClick);
        }

        static T UIWindow<T>(UIGameWindow game, string name) where T : Component => game.transform.Find(name).GetComponent<T>();

        // A DOTweenAnimation per id: timing only, short, as the prefab's tweens.
        static void Tweens(GameObject go, params string[] ids)
        {
            foreach (var id in ids)
            {
                var tween = go.AddComponent<DOTweenAnimation>();
                tween.id = id;
                tween.duration = 0.1f;
            }
        }
    }
}
