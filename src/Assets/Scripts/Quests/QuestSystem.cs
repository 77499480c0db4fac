/*
 * Central quest registry, kept as a MonoSingleton. Initialize rebuilds everything: ReadXml parses
 * chapters from the mainstory section and event packs from the events section of the quests
 * settings asset, merges their quests and groups into AllQuests and AllQuestGroups, and works out
 * which quests start Available. Stored progress, fixes, the autostart pass and the day check then
 * run in that order. Quest calls back into RunZeroQuests, SaveProgress, AllQuests and
 * GetCurrentChapter, so these must be filled before any quest starts or completes. Update ticks
 * the current chapter and the packs captured at initialization.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Quests
{
    internal class QuestSystem : MonoSingleton<QuestSystem>
    {
        public Dictionary<string, Chapter> Chapters = new Dictionary<string, Chapter>();

        /// <summary>
        /// Every quest from all chapter days and event packs; ids must be unique across both
        /// sources.
        /// </summary>
        public Dictionary<string, Quest> AllQuests;
        public Dictionary<string, QuestGroup> AllQuestGroups;

        public Dictionary<string, EventPack> EventPacks = new Dictionary<string, EventPack>();

        /// <summary>
        /// Key into Chapters. ReadXml sets it to the first chapter the dictionary enumerates, and
        /// NextChapter moves it.
        /// </summary>
        public string CurrentChaperId;

        /// <summary>
        /// Highest LocationIndex among all chapters, set by ReadXml.
        /// </summary>
        public int MaxLocationIndex { get; private set; }

        /// <summary>
        /// Snapshot of every event pack, taken at the end of Initialize and not filtered by
        /// IsEventPackUnlocked. It is null before then, which Update checks.
        /// </summary>
        private EventPack[] eventPacksUnlockedNow;

        protected override void Init()
        {

        }

        /// <summary>
        /// Order matters: ReadXml must fill AllQuests before stored progress is applied, and
        /// progress is applied before RunZeroQuests so the autostart pass sees the restored
        /// statuses. RunZeroQuests and CheckForNextDay dereference the current chapter, so the
        /// asset must define at least one chapter.
        /// </summary>
        public void Initialize()
        {
            Chapters = new Dictionary<string, Chapter>();
            EventPacks = new Dictionary<string, EventPack>();
            AllQuests = new Dictionary<string, Quest>();
            AllQuestGroups = new Dictionary<string, QuestGroup>();

            ReadXml();

            if (StorageController.Instance.isReady)
            {
                StorageController.Instance.ApplyQuestProgress();
            }

            ApplyFixes();
            RunZeroQuests();
            CheckForNextDay();

            eventPacksUnlockedNow = EventPacks.Values.ToArray();
        }

        private void ApplyFixes()
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.ApplyFixes();
            }
        }

        /// <summary>
        /// Returns false when the asset is missing or defines no chapters. In the second case event
        /// packs are still read, but their quests are not collected or related. Chapters get No 1,
        /// 2, 3 in document order, which NextChapter relies on. A duplicate chapter or pack id
        /// throws from Dictionary.Add.
        /// </summary>
        public bool ReadXml()
        {
            TextAsset xml = AssetBundlesLoader.Instance.GetSettingsXMLAsset(null, "quests");

            // Unity's implicit bool conversion is false for a null or destroyed asset.
            if (!xml)
            {
                Debug.Log("Problem loading XML");
                return false;
            }

            int currentChapter = 1;

            var stream = new MemoryStream(xml.bytes);
            var reader = XmlReader.Create(stream);
            reader.MoveToContent();

            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string xmlPrefix = reader.Name;

                switch (xmlPrefix)
                {
                    case "mainstory":
                        var xmlReader = reader.ReadSubtree();

                        while (xmlReader.ReadToFollowing("chapter"))
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "chapter")
                            {
                                Chapter ch = Chapter.ReadXml(xmlReader.ReadSubtree());
                                ch.No = currentChapter;
                                Chapters.Add(ch.Id, ch);
                                currentChapter++;
                            }
                        }

                        break;
                    case "events":
                        var readerEvents = reader.ReadSubtree();
                        while (readerEvents.ReadToFollowing("eventpack"))
                        {
                            if (readerEvents.NodeType == XmlNodeType.Element && readerEvents.Name == "eventpack")
                            {
                                EventPack chEventPack = EventPack.ReadXml(readerEvents.ReadSubtree());
                                if (chEventPack != null)
                                {
                                    EventPacks.Add(chEventPack.Id, chEventPack);
                                }
                            }
                        }

                        break;

                }
            }

            // Collection must come before UpdateQuestsRelations, which reads AllQuests to count
            // references.
            if (Chapters.Count > 0)
            {
                CurrentChaperId = Chapters.First().Key;

                CollectAllQuests();
                CollectAllQuestGroups();
                UpdateQuestsRelations();

                MaxLocationIndex = Chapters.Values.Max(x => x.LocationIndex);

                return true;
            }

            return false;
        }

        public void SaveProgress()
        {
            StorageController.Instance.SaveAll(false);
        }

        /// <summary>
        /// Lists all packs, locked or not.
        /// </summary>
        public List<EventPack> GetCurrentEventPacks()
        {
            var result = new List<EventPack>();
            foreach (var epqkv in EventPacks)
            {
                result.Add(epqkv.Value);
            }
            return result;
        }
        
        /// <summary>
        /// Evaluates every pack's unlock conditions on each call.
        /// </summary>
        public List<EventPack> GetUnlokedEventPacks()
        {
            var result = new List<EventPack>();
            foreach (var epqkv in EventPacks)
            {
                if (!epqkv.Value.IsEventPackUnlocked())
                    continue;
                
                result.Add(epqkv.Value);
            }
            return result;
        }
        
        /// <summary>
        /// Counts quest groups, not quests: the inner loop adds one per group. Two unlocked packs
        /// with 3 and 2 groups give 5, however many quests each group holds.
        /// </summary>
        public int GetUnlockedEventPackQuestsCount()
        {
            var result = 0;

            var eventPacks = GetUnlokedEventPacks();
            for (var i = 0; i < eventPacks.Count; i++)
            {
                var questGroups = eventPacks[i].GetQuestGroupsList();
                for (var groupIndex = 0; groupIndex < questGroups.Count; groupIndex++)
                {
                    result++;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Counts groups across unlocked packs whose quests are all Complete; an empty group also
        /// counts, because GroupIsCompleted is true for it.
        /// </summary>
        public int GetUnlockedEventPackCompletedQuestsCount()
        {
            var result = 0;

            var eventPacks = GetUnlokedEventPacks();
            for (var i = 0; i < eventPacks.Count; i++)
            {
                var questGroups = eventPacks[i].GetQuestGroupsList();
                for (var groupIndex = 0; groupIndex < questGroups.Count; groupIndex++)
                {
                    if (questGroups[groupIndex].GroupIsCompleted())
                    {
                        result++;
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns null when CurrentChaperId is not a key in Chapters.
        /// </summary>
        public Chapter GetCurrentChapter()
        {
            if (Chapters.ContainsKey(CurrentChaperId))
            {
                return Chapters[CurrentChaperId];
            }

            return null;
        }

        /// <summary>
        /// Looks for the chapter whose No is one more than the current one, e.g. from 2 to 3. On a
        /// match it switches, runs the autostart pass for the new chapter and notifies
        /// GameController. Returns false at the last chapter or when the current id is unknown.
        /// </summary>
        public bool NextChapter()
        {
            int currNo = 0;
            if (Chapters.ContainsKey(CurrentChaperId))
            {
                currNo = Chapters[CurrentChaperId].No;

                foreach (KeyValuePair<string, Chapter> kv in Chapters)
                {
                    if (kv.Value.No == (currNo+1))
                    {
                        CurrentChaperId = kv.Key;

                        RunZeroQuests();

                        GameController.Instance.OnChapterSwitch();

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Merges by reference, so status changes made through either dictionary are shared.
        /// Dictionary.Add throws if a quest id appears in two days, in two packs, or in both a day
        /// and a pack.
        /// </summary>
        public void CollectAllQuests()
        {
            // from chapters
            foreach (KeyValuePair<string, Chapter> chapterKv in Chapters)
            {
                foreach (KeyValuePair<int, Day> dayKv in chapterKv.Value.Days)
                {
                    foreach (KeyValuePair<string, Quest> questKv in dayKv.Value.Quests)
                    {
                        AllQuests.Add(questKv.Key, questKv.Value);
                    }
                }
            }

            // from events
            foreach (KeyValuePair<string, EventPack> eventPackKv in EventPacks)
            {
                foreach (KeyValuePair<string, Quest> questKv in eventPackKv.Value.EventPackQuests)
                {
                    AllQuests.Add(questKv.Key, questKv.Value);
                }
            }
        }
        
        /// <summary>
        /// Group ids must likewise be unique across all days and packs, even though each Day and
        /// EventPack groups only within itself.
        /// </summary>
        public void CollectAllQuestGroups()
        {
            // from chapters
            foreach (KeyValuePair<string, Chapter> chapterKv in Chapters)
            {
                foreach (KeyValuePair<int, Day> dayKv in chapterKv.Value.Days)
                {
                    foreach (KeyValuePair<string, QuestGroup> questKv in dayKv.Value.QuestGroups)
                    {
                        AllQuestGroups.Add(questKv.Key, questKv.Value);
                    }
                }
            }

            // from events
            foreach (KeyValuePair<string, EventPack> eventPackKv in EventPacks)
            {
                foreach (KeyValuePair<string, QuestGroup> questKv in eventPackKv.Value.QuestGroups)
                {
                    AllQuestGroups.Add(questKv.Key, questKv.Value);
                }
            }
        }

        /// <summary>
        /// Linear scan that matches on Quest.Id rather than looking up a key; returns null when
        /// nothing matches.
        /// </summary>
        public Quest GetQuestByName(string name)
        {
            foreach (KeyValuePair<string, Quest> kv in AllQuests)
            {
                if (kv.Value.Id == name)
                {
                    return kv.Value;
                }
            }

            return null;
        }
        
        public QuestGroup GetQuestGroupByGroupId(string groupId)
        {
            foreach (KeyValuePair<string, QuestGroup> kv in AllQuestGroups)
            {
                if (kv.Value.GroupId == groupId)
                {
                    return kv.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Autostarts quests only in the current chapter and in unlocked packs; a locked pack is
        /// skipped until a later call finds it unlocked. A missing current chapter makes the first
        /// line throw.
        /// </summary>
        public void RunZeroQuests()
        {
            GetCurrentChapter().RunZeroQuests();
            
            // check in unlocked events
            var unlockedEvents = GetUnlokedEventPacks();
            foreach (var eventPack in unlockedEvents)
            {
                eventPack.RunZeroQuests();
            }
        }

        /// <summary>
        /// Advances the day when Day.GetAvailableQuests returns nothing for the current day.
        /// </summary>
        public void CheckForNextDay()
        {
            Chapter chapter = GetCurrentChapter();

            Day d = chapter.GetCurrentDay();
            if (d.GetAvailableQuests().Count == 0)
            {
                chapter.NextDay();
            }
        }

        /// <summary>
        /// Ticks the current chapter if there is one, then each pack in the snapshot, locked or
        /// not.
        /// </summary>
        public void Update()
        {
            Chapter chapter = GetCurrentChapter();

            if (chapter != null)
            {
                chapter.Update();
            }

            if (eventPacksUnlockedNow == null)
                return;

            for (var i = 0; i != eventPacksUnlockedNow.Length; ++i)
                eventPacksUnlockedNow[i].Update();
        }

        /// <summary>
        /// Works in three passes. It resets every count to 0, adds one to a quest for each time its
        /// id appears in any quest's QuestsOnStart or QuestsOnFinish, then marks quests with a
        /// count of 0 Available. For example, if A lists B,C on finish and D lists C on start, B
        /// needs one MakeAvailable call and C needs two, while A and D, if referenced nowhere,
        /// start Available. Unknown ids, including the empty string, are skipped.
        /// </summary>
        public void UpdateQuestsRelations()
        {
            foreach (KeyValuePair<string, Quest> kv in AllQuests)
            {
                kv.Value.RequiredQuests = 0;
            }

            foreach (KeyValuePair<string, Quest> qkv in AllQuests)
            {
                Quest q = qkv.Value;

                if (q.QuestsOnStart.Count > 0)
                {
                    foreach (string qs in q.QuestsOnStart)
                    {
                        if (AllQuests.ContainsKey(qs))
                        {
                            AllQuests[qs].RequiredQuests++;
                        }
                    }
                }

                if (q.QuestsOnFinish.Count > 0)
                {
                    foreach (string qs in q.QuestsOnFinish)
                    {
                        if (AllQuests.ContainsKey(qs))
                        {
                            AllQuests[qs].RequiredQuests++;
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, Quest> kv in AllQuests.Where(kv => kv.Value.RequiredQuests == 0))
            {
                kv.Value.Status = Quest.State.Available;
            }
        }
    }
}
