/*
 * Gives the chapter reward by opening a mail whose id is derived from the parent chapter. The
 * action finishes only when the mail popup closes, claiming the mail first if one was found.
 * ForceFinish opens the mail again after marking completion. ReadXml reads no parameters.
 */
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    class ActionChapterReward : ActionBase
    {
        Mail _mail;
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
            // Example: chapter Id "Ch1" gives the mail id "Ch1Reward".
            string mailId = $"{chapterId}Reward";
            _mail = MonoSingleton<GameController>.Instance.MailSystem.GetMailById(mailId);
            MonoSingleton<GameController>.Instance.MailSystem.AddMailAndOpen(_mail, OnCloseMailPopupWindow);
        }

        private void OnCloseMailPopupWindow(PopupCallbackParameters obj)
        {
            // The lookup result may be null; only a found mail is claimed, but Finish runs either
            // way.
            if (_mail != null)
            {            
                MonoSingleton<GameController>.Instance.ClaimMail(_mail, true);
            }

            Finish();
        }

        public override bool ReadXml(System.Xml.XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            // The action always waits for the popup to close, whatever the base default.
            DoNotWaitForFinish = false;

            return true;
        }
    }
}
