/*
 * Reacts to the end of a level. On a win it plays sounds, reports the level to achievements and
 * the leaderboard, unlocks a random photo fragment if the level has a PhotoMiniLogic, and opens
 * the level-complete window. On a fail it opens the out-of-moves or time-up window. Both methods
 * are virtual, and Logic must be set before either runs.
 */
using UnityEngine;

namespace Match3Engine
{
    public class LevelFinishHandler : MonoBehaviour
    {
        public bool ConvertLeftMovesToPowerups { get; set; }
        public bool CheckLevelWasStarted { get; set; }
        public bool RewardForLevelComplete { get; set; }
        public bool NonSpentEnergyOnFinish { get; set; }

        public LevelLogic Logic;

        /// <summary>
        /// Default settings; subclasses may change them after calling this.
        /// </summary>
        protected virtual void Awake()
        {
            ConvertLeftMovesToPowerups = true;
            CheckLevelWasStarted = true;
            RewardForLevelComplete = true;
            NonSpentEnergyOnFinish = false;
        }

        public virtual void OnLevelWasFinished(int levelNum, int _rewardForLevelComplete, int _collectedCoinsCount)
        {
            AudioAssistant.Shot("YouWin");
            AudioAssistant.main.PlayMusic("Menu");
            Achievements.Instance.LevelComleted(levelNum);
            SocialServices.PostLevelToLeaderBoard(levelNum);
            // Nothing is unlocked when GetRandomPhotoFragment returns null.
            if (Logic.GetMiniLogic<PhotoMiniLogic>())
            {
                PhotoFragment newFrag = GameController.Instance.Journal.GetRandomPhotoFragment();
                if (newFrag != null)
                {
                    GameController.Instance.Journal.UnlockPhotoFragment(newFrag);
                }
            }
            var lWin = UIMainController.Instance.GetWindow<UILevelCompleteWindow>("LevelComplete");
            // Passes the reward, the coins collected beyond it, and the total: a reward of 10 and
            // 25 coins give 10, 15 and 25.
            lWin.SetData(levelNum, _rewardForLevelComplete, _collectedCoinsCount - _rewardForLevelComplete, _collectedCoinsCount, Logic.IsTimerSession);
            lWin.OpenWindow();
        }

        public virtual void OnLevelWasFailed()
        {
            // A level that is not timed failed on moves; a timed level failed on time. FailsCount already counts this
            // fail, and the deals start at the first fail's.
            if (!Logic.IsTimerSession)
            {
                var nWin = UIMainController.Instance.GetWindow<UIOutOfMovesWindow>("OutOfMoves");
                // Goal data reaches the window only for collect levels.
                if (Logic is CollectLevelLogic)
                {
                    nWin.SetData((Logic as CollectLevelLogic).Collecting, (Logic as CollectLevelLogic).FailsCount - 1);
                }
                nWin.OpenWindow();
            }
            else
            {
                var tWin = UIMainController.Instance.GetWindow<UITimeUpWindow>("TimeUp");
                if (Logic is CollectLevelLogic)
                {
                    tWin.SetData((Logic as CollectLevelLogic).Collecting, (Logic as CollectLevelLogic).FailsCount - 1);
                }
                tWin.OpenWindow();
            }
        }
    }
}
