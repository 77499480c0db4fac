/*
 * A cutscene step that reports the parent quest's id as completed to the analytics controller, if
 * one exists, and finishes at once; ForceFinish reports it as well.
 */
namespace Assets.Scripts.Cutscene
{
    class ActionTrackQuestCompleted : ActionBase
    {
        public ActionTrackQuestCompleted()
        {
        }

        public override void Start()
        {
            base.Start();
            TrackQuestCompleted();
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void ForceFinish()
        {
            base.ForceFinish();
            TrackQuestCompleted();
        }

        private void TrackQuestCompleted()
        {
            // With no analytics instance the report is dropped.
            if (MonoSingleton<AnalyticsController>.HasInstance)
            {
                MonoSingleton<AnalyticsController>.Instance.TrackQuestCompleted(ParentQuest.Id);
            }
        }
    }
}
