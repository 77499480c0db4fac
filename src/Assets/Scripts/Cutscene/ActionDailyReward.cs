/*
 * Gives a daily reward by opening a mail whose id is derived from the parent chapter and day. The
 * action finishes only when the mail popup closes, claiming the mail first if one was found.
 * ForceFinish opens the mail again after marking completion. ReadXml reads no parameters.
 */
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    class ActionDailyReward : ActionBase
    {
        private Mail _mail;

        public override void Start()
        {
            base.Start();

            GetReward();
        }

        public override void ForceFinish()
        {
            base.ForceFinish();

            GetReward();
        }

        void GetReward()
        {
            string chapterId = ParentQuest.ParentDay.ParentChapter.Id;
            int day = ParentQuest.ParentDay.Id;
            // Example: chapter Id "Ch1" and day 3 give the mail id "Ch1Day3Reward".
            string mailId = $"{chapterId}Day{day}Reward";
            _mail = MonoSingleton<GameController>.Instance.MailSystem.GetMailById(mailId);
            MonoSingleton<GameController>.Instance.MailSystem.AddMailAndOpen(_mail, OnCloseMailPopupWindow);
        }

        private void OnCloseMailPopupWindow(PopupCallbackParameters obj)
        {
            // Only a found mail is claimed; Finish runs either way so the action completes.
            if (_mail != null)
            {
                MonoSingleton<GameController>.Instance.ClaimMail(_mail, true);
            }

            Finish();
        }

        public override bool ReadXml(System.Xml.XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            // The action always waits for the popup to close, regardless of any earlier setting.
            DoNotWaitForFinish = false;

            return true;
        }
    }
}
