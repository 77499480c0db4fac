/*
 * A cutscene step that opens the "SpeedUpPopup" for the parent quest with an empty callback and
 * completes at once; ForceFinish opens it too.
 */
using Assets.Scripts.Quests;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionShowSpeedupWindow : ActionBase
    {
        public ActionShowSpeedupWindow()
        {
        }

        public override void Start()
        {
            base.Start();
            ShowWindow();

            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
        }

        public override void ForceFinish()
        {
            base.ForceFinish();
            ShowWindow();
        }

        private void ShowWindow()
        {
            // Quests with a Duration of 0 get no popup, and the step still finishes normally.
            if (ParentQuest.Duration == 0)
            {
                return;
            }

            var speedup = UIMainController.Instance.GetWindow<UISpeedUpPopup>("SpeedUpPopup");
            speedup.OpenPopup(x => { }, ParentQuest);
        }
    }
}
