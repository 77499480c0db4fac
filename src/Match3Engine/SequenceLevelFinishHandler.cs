using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Implementation for sequence map session</summary>
    public class SequenceLevelFinishHandler : LevelFinishHandler
    {
        /// <summary>Configuration, usual call on Awake</summary>
        protected override void Awake()
        {
            // These four flags are set here and not in the base Awake, so a sequence level keeps
            // spare moves as moves, requires a started level and leaves energy unspent on finish.
            ConvertLeftMovesToPowerups = false;
            CheckLevelWasStarted = true;
            RewardForLevelComplete = false;
            NonSpentEnergyOnFinish = true;
        }

        /// <summary>Process level was finished</summary>
        /// <param name="levelNum">Level number </param>
        /// <param name="_rewardForLevelComplete">Reward for finished level</param>
        /// <param name="_collectedCoinsCount">Total collected coins</param>
        public override void OnLevelWasFinished(int levelNum, int _rewardForLevelComplete, int _collectedCoinsCount)
        {
            AudioAssistant.Shot("YouWin");
            AudioAssistant.main.PlayMusic("Menu");

            // The current daily challenge is counted before the window choice, so both the last
            // level and a middle level of the sequence add one unlock.
            MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge().AddCurrentUnlockCount();

            // The last level of the sequence gets the sequence-complete window; any other level
            // gets the per-level window with the same data.
            if (LevelLoadController.IsSequenceComplete())
            {
                var win = UIMainController.Instance.GetWindow<UISequenceCompleteWindow>("SequenceComplete");
                // The second figure is the coins collected beyond the level reward, e.g. 150
                // collected with a reward of 50 gives 100.
                win.SetData(levelNum, _rewardForLevelComplete, _collectedCoinsCount - _rewardForLevelComplete,
                    _collectedCoinsCount, Logic.IsTimerSession);
                win.OpenWindow();
            }
            else
            {
                var win = UIMainController.Instance.GetWindow<UISeqLevelCompleteWindow>("SeqLevelComplete");
                win.SetData(levelNum, _rewardForLevelComplete, _collectedCoinsCount - _rewardForLevelComplete,
                    _collectedCoinsCount, Logic.IsTimerSession);
                win.OpenWindow();
            }
        }

        /// <summary>Process level was failed</summary>
        public override void OnLevelWasFailed()
        {
            // Move-limited and timed sessions fail into different windows, but both get the same
            // collect data. FailsCount already counts this fail, and the deals start at the first fail's.
            if (Logic.IsTimerSession == false)
            {
                var win = UIMainController.Instance.GetWindow<UISeqLevelOutOfMovesWindow>("SeqLevelOutOfMoves");
                // Only collect levels fill in the failed window's data; other logics open it with
                // whatever it already holds.
                if (Logic is CollectLevelLogic)
                {
                    win.SetData(Logic.CurrLevelId, ((CollectLevelLogic) Logic).Collecting,
                        ((CollectLevelLogic) Logic).FailsCount - 1);
                }

                win.OpenWindow();
            }
            else
            {
                var win = UIMainController.Instance.GetWindow<UISeqLevelTimeUpWindow>("SeqLevelTimeUp");
                if (Logic is CollectLevelLogic)
                {
                    win.SetData(Logic.CurrLevelId, ((CollectLevelLogic) Logic).Collecting,
                        ((CollectLevelLogic) Logic).FailsCount - 1);
                }

                win.OpenWindow();
            }
        }
    }
}
