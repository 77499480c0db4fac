/*
 * Holds the quests that share a group id, in the order they were added, and reports on them as a
 * unit; the first Available or Building quest in that order is the one the group offers.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Quests
{
    public class QuestGroup
    {
        public string GroupId { get; private set; }

        public List<Quest> _quests = new List<Quest>();

        public QuestGroup(string groupId)
        {
            GroupId = groupId;
        }

        public bool IsSingleQuestGroup()
        {
            return _quests.Count == 1;
        }

        public void AddQuest(Quest quest)
        {
            _quests.Add(quest);
        }

        /// <summary>
        /// Returns the first quest in insertion order that is Available or Building. It returns
        /// null when there is none, which includes an empty group.
        /// </summary>
        public Quest GetAvalailableQuest()
        {
            for (int i = 0; i < _quests.Count; i++)
            {
                if (_quests[i].Status == Quest.State.Available)
                {
                    return _quests[i];
                }

                if (_quests[i].Status == Quest.State.Building)
                {
                    return _quests[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same search, limited to quests flagged EventsQuest.
        /// </summary>
        public Quest GetAvalailableEventsQuest()
        {
            for (int i = 0; i < _quests.Count; i++)
            {
                if (!_quests[i].EventsQuest)
                    continue;

                if (_quests[i].Status == Quest.State.Available)
                {
                    return _quests[i];
                }

                if (_quests[i].Status == Quest.State.Building)
                {
                    return _quests[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the number of quests in the group.
        /// </summary>
        public int GetGuestsCount()
        {
            return _quests.Count;
        }

        public int GetCompletedQuestsCount()
        {
            return _quests.Count(q => q.Status == Quest.State.Complete);
        }

        /// <summary>
        /// True when every quest is Complete; an empty group counts as complete, since 0 equals 0.
        /// </summary>
        public bool GroupIsCompleted()
        {
            return _quests.Count == _quests.Count(q => q.Status == Quest.State.Complete);
        }
    }
}
