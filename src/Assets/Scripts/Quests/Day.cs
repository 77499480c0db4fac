/*
 * Holds one day's quests, parsed from XML, and sorts them into groups keyed by each quest's
 * GroupId. ReadXml hands each quest element's subtree to Quest.ReadXml together with the day being
 * built. AddQuest then indexes the quest by id and files it under its group, creating the group
 * the first time its id appears. The query methods filter quests by Status, RunZeroQuests starts
 * the available autostart quests, and Update ticks only quests in the Building state.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Assets.Scripts.Quests
{
    public class Day
    {
        public int Id;
        public string Title;
        public Dictionary<string, Quest> Quests;
        public Dictionary<string, QuestGroup> QuestGroups;

        public Chapter ParentChapter;

        public Day()
        {
            Quests = new Dictionary<string, Quest>();
            QuestGroups = new Dictionary<string, QuestGroup>();
        }

        public static Day ReadXml(XmlReader reader)
        {
            var res = new Day();

            reader.MoveToContent();
            while (reader.ReadToFollowing("quest"))
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    var q = Quest.ReadXml(reader.ReadSubtree(), res);
                    if (q != null)
                    {
                        res.AddQuest(q);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Smallest PriceStars among available quests; with none available it returns 0 instead of
        /// calling Min on an empty sequence, which would throw.
        /// </summary>
        public int GetMinKeysAmountForAvailableQuests()
        {
            var availableQuests = GetAvailableQuests();
            return availableQuests.Count > 0 ? availableQuests.Min(x => x.PriceStars) : 0;
        }

        public List<Quest> GetAvailableQuests()
        {
            var availableQuests = new List<Quest>();
            foreach (var q in Quests.Values)
            {
                // Building quests count as available as well, so quests already under way stay in
                // this list.
                if (q.Status == Quest.State.Available || q.Status == Quest.State.Building)
                {
                    availableQuests.Add(q);
                }
            }
            return availableQuests;
        }

        public List<QuestGroup> GetAvailableQuestGroups()
        {
            var availableQuestGroups = new List<QuestGroup>();
            foreach (var group in QuestGroups.Values)
            {
                if (group.GetAvalailableQuest() != null)
                {
                    availableQuestGroups.Add(group);
                }
            }

            return availableQuestGroups;
        }

        public List<Quest> GetCompletedQuests()
        {
            var completedQuests = new List<Quest>();
            foreach (var quest in Quests.Values)
            {
                if (quest.Status == Quest.State.Complete)
                {
                    completedQuests.Add(quest);
                }
            }

            return completedQuests;
        }

        public List<QuestGroup> GetCompletedQuestGroups()
        {
            var completedQuestGroups = new List<QuestGroup>();
            foreach (var group in QuestGroups.Values)
            {
                // Exact complement of GetAvailableQuestGroups: each group lands in one list or the
                // other, so a group with no quest left to offer counts as completed.
                if (group.GetAvalailableQuest() == null)
                {
                    completedQuestGroups.Add(group);
                }
            }

            return completedQuestGroups;
        }

        public void RunZeroQuests()
        {
            foreach (var q in Quests.Values)
            {
                // Only Available quests flagged Autostart are started; Chapter calls this when it
                // moves to a new day.
                if (q.Status == Quest.State.Available && q.Autostart)
                {
                    q.Start();
                }
            }
        }

        public void Update()
        {
            
            foreach (var q in Quests.Values)
            {
                if (q.Status == Quest.State.Building)
                {
                    q.Update();
                }
            }
            
        }

        public int GetTotalQuestsCount()
        {
            return Quests.Count;
        }

        public int GetCompletedQuestsCount()
        {
            return Quests.Count(x => x.Value.Status == Quest.State.Complete);
        }

        private void AddQuest(Quest quest)
        {
            // Dictionary.Add throws on a duplicate key, so two quests sharing an id in one day
            // abort the parse.
            Quests.Add(quest.Id, quest);
            var groupId = quest.GroupId;
            if (!QuestGroups.ContainsKey(groupId))
            {
                QuestGroups.Add(groupId, new QuestGroup(groupId));
            }
            QuestGroups[groupId].AddQuest(quest);
        }
    }
}
