namespace Assets.Scripts.Core
{
    /// <summary>
    /// How much of a level's time (timer levels) or moves (move levels) the player used, and how
    /// much of the bought extra time or moves.
    /// </summary>
    public class LevelEndAnalyticsData
    {
        public bool isTimerSession;

        public int timeTotal;

        public int timeSpent;

        public int addTimeSpent;

        public int movesTotal;

        public int movesSpent;

        public int addMovesSpent;
    }
}
