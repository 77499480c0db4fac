/*
 * Builds one event pack from its XML element and answers queries over its quests. ReadXml reads
 * the pack id, then hands the unlockconditions block to ReadUnlockConditions and the quests block
 * to ReadQuests, which files each quest by id and puts it into a QuestGroup keyed by its group id.
 * The unlock conditions gate GetAvailableQuestGroups, while Update and the autostart pass
 * RunZeroQuests act on quest status alone. QuestSystem later gathers the same Quest and QuestGroup
 * objects into its global dictionaries, so a status change is seen through both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Quests
{
    public class EventPack
    {
        public string Id;
        public string Title;
        /// <summary>
        /// Keyed by Quest.Id; AddQuest uses Dictionary.Add, so a duplicate quest id throws.
        /// </summary>
        public Dictionary<string, Quest> EventPackQuests;
        /// <summary>
        /// Keyed by Quest.GroupId; a group is created when the first quest naming it is added.
        /// </summary>
        public Dictionary<string, QuestGroup> QuestGroups;
        /// <summary>
        /// Every condition must hold for the pack to count as unlocked; an empty list means
        /// unlocked.
        /// </summary>
        public List<UnlockConditionBase> UnlockConditions = new List<UnlockConditionBase>();


        public EventPack()
        {
            EventPackQuests = new Dictionary<string, Quest>();
            QuestGroups = new Dictionary<string, QuestGroup>();
        }

        /// <summary>
        /// Expects a reader whose first content node is the eventpack element. Child elements other
        /// than unlockconditions and quests are passed over. This method never returns null.
        /// </summary>
        public static EventPack ReadXml(XmlReader reader)
        {
            var pack = new EventPack();

            // Moves to the root element so that the id attribute is read from it.
            reader.MoveToContent();
            pack.Id = reader.GetAttribute("id");

            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "unlockconditions":
                        var unlockConditionsBlock = reader.ReadSubtree();
                        pack.ReadUnlockConditions(unlockConditionsBlock);
                        break;
                    case "quests":
                        var questsBlock = reader.ReadSubtree();
                        pack.ReadQuests(questsBlock);
                        break;
                }
            }

            return pack;
        }

        /// <summary>
        /// Each condition gets the same reader, not a subtree, so each subclass's ReadXml reads the
        /// attributes of the current condition element. An unknown type is logged and skipped. A
        /// condition whose ReadXml returns false is dropped, so neither case can block the pack
        /// from unlocking.
        /// </summary>
        private void ReadUnlockConditions(XmlReader reader)
        {
            while (reader.ReadToFollowing("condition"))
            {
                if (reader.NodeType != XmlNodeType.Element) continue;

                var conditionBlock = reader;

                var conditionType = conditionBlock.GetAttribute("type");

                UnlockConditionBase unlockCondition = null;

                switch (conditionType)
                {
                    case "locationunlocked":
                        unlockCondition = new UnlockConditionLocationUnlocked();
                        break;
                    case "questcompleted":
                        unlockCondition = new UnlockConditionQuestCompleted();
                        break;
                    case "challengecompleted":
                        unlockCondition = new UnlockChallengeCompleted();
                        break;
                    case "questunlocked":
                        unlockCondition = new UnlockQuestCondition();
                        break;
                    case "match3levelcompleted":
                        unlockCondition = new UnlockConditionMatch3LevelCompleted();
                        break;
                    default:
                        Debug.LogFormat("Unknown condition type: {0}", new object[]{conditionType});
                        break;
                }

                if (unlockCondition != null)
                {
                    var readSuccesfully = unlockCondition.ReadXml(conditionBlock);

                    if (readSuccesfully)
                        UnlockConditions.Add(unlockCondition);
                }
            }
        }

        /// <summary>
        /// Each quest element is read through its own subtree, with this pack as the quest's
        /// parent.
        /// </summary>
        private void ReadQuests(XmlReader reader)
        {
            while (reader.ReadToFollowing("quest"))
            {
                if (reader.NodeType != XmlNodeType.Element) continue;
                var questBlock = reader.ReadSubtree();
                var quest = Quest.ReadXml(questBlock, this);
                if (quest != null)
                    AddQuest(quest);
            }
        }

        /// <summary>
        /// A quest in Building state is also listed, so this returns quests that are offered or in
        /// progress. The pack's unlock state is not checked here.
        /// </summary>
        public List<Quest> GetAvailableQuests()
        {
            var result = new List<Quest>();

            foreach (var quest in EventPackQuests.Values)
            {
                if (quest.Status == Quest.State.Available || quest.Status == Quest.State.Building)
                {
                    result.Add(quest);
                }
            }
            return result;
        }

        /// <summary>
        /// A locked pack yields an empty list. Otherwise a group is listed when GetAvalailableQuest
        /// finds one of its quests Available or Building.
        /// </summary>
        public List<QuestGroup> GetAvailableQuestGroups()
        {
            if (!IsEventPackUnlocked())
            {
                return new List<QuestGroup>(0);
            }

            var result = new List<QuestGroup>();
            
            foreach (var questGroup in QuestGroups.Values)
            {
                if (questGroup.GetAvalailableQuest() != null)
                {
                    result.Add(questGroup);
                }
            }
            return result;
        }

        public List<Quest> GetCompletedQuests()
        {
            var result = new List<Quest>();
            foreach (var quest in EventPackQuests.Values)
            {
                if (quest.Status == Quest.State.Complete)
                {
                    result.Add(quest);
                }
            }
            return result;
        }

        /// <summary>
        /// A group counts here whenever GetAvalailableQuest returns null, that is, when none of its
        /// quests is Available or Building, whatever states the others are in. The pack's unlock
        /// state is not checked here.
        /// </summary>
        public List<QuestGroup> GetCompletedQuestGroups()
        {
            var result = new List<QuestGroup>();
            
            foreach (var questGroup in QuestGroups.Values)
            {
                if (questGroup.GetAvalailableQuest() == null)
                {
                    result.Add(questGroup);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts each quest that is Available and flagged Autostart. Quest.Start completes a
        /// zero-duration quest, and Complete in turn calls QuestSystem.RunZeroQuests again.
        /// </summary>
        public void RunZeroQuests()
        {
            foreach (var quest in EventPackQuests.Values)
            {
                if (quest.Status != Quest.State.Available || !quest.Autostart) continue;
                
                quest.Start();
            }
        }

        /// <summary>
        /// Ticks only quests in Building state; Quest.Update itself returns early unless the
        /// quest's timer is active.
        /// </summary>
        public void Update()
        {
            foreach (var quest in EventPackQuests.Values)
            {
                if (quest.Status != Quest.State.Building) continue;
                
                quest.Update();
            }
        }

        public int GetTotalQuestsCount()
        {
            return EventPackQuests.Count;
        }

        public List<QuestGroup> GetQuestGroupsList()
        {
            return QuestGroups.Values.ToList();
        }

        /// <summary>
        /// Counts over the dictionary entries; e.g. five quests with two Complete give 2.
        /// </summary>
        public int GetCompletedQuestsCount()
        {
            return EventPackQuests.Count(x => x.Value.Status == Quest.State.Complete);
        }

        /// <summary>
        /// All returns true for an empty list, so a pack without conditions is always unlocked. The
        /// conditions are evaluated on every call, not cached.
        /// </summary>
        public bool IsEventPackUnlocked()
        {
            return UnlockConditions.All(x => x.IsFullfilled());
        }

        /// <summary>
        /// Quest.ReadXml falls back to the quest id for the group id, so a quest without a groupId
        /// attribute gets a one-quest group. Quests enter a group in document order, and that order
        /// decides which quest QuestGroup.GetAvalailableQuest returns first.
        /// </summary>
        private void AddQuest(Quest quest)
        {
            EventPackQuests.Add(quest.Id, quest);

            var questGroupId = quest.GroupId;

            if (!QuestGroups.ContainsKey(questGroupId))
            {
                QuestGroups.Add(questGroupId, new QuestGroup(questGroupId));
            }
            QuestGroups[questGroupId].AddQuest(quest);
        }
    }
}
