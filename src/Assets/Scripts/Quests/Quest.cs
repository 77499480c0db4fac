/*
 * Models one quest and drives its life cycle from Locked to Available, Building and Complete. Both
 * ReadXml overloads build a Locked quest from attributes and differ only in whether the parent is
 * a Day or an EventPack; QuestSystem later sets RequiredQuests and makes unreferenced quests
 * Available. Start moves the quest to Building, runs its start actions and calls MakeAvailable on
 * the quests it lists to start. A timer, kept in _endTime and tied to the building named by
 * TimedBuilding, is polled by Update. Complete runs the finish actions, releases follow-up quests,
 * may advance the day, and re-runs the autostart pass and saving through QuestSystem.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Core;

namespace Assets.Scripts.Quests
{
    public class Quest
    {
        public string Id;
        public string GroupId;
        /// <summary>
        /// Number of MakeAvailable calls still needed before the quest becomes Available.
        /// QuestSystem.UpdateQuestsRelations sets it to how many times this id appears in all
        /// quests' start and finish lists.
        /// </summary>
        public int RequiredQuests;
        public string Title;
        public string IconId;

        /// <summary>
        /// Duration as read from XML; it keeps that value after Duration is changed by timers or
        /// skipping, and is reported to analytics.
        /// </summary>
        public int DurationTotal;
        /// <summary>
        /// Remaining timer length. 0 means no timer, a finished timer or a skipped one, and several
        /// methods test for that.
        /// </summary>
        public int Duration;
        public int PriceStars;
        public State Status;

        public Day ParentDay;
        public EventPack ParentEventPack;

        /// <summary>
        /// Name of the building that runs the timer; Complete resets it to empty.
        /// </summary>
        public string TimedBuilding;
        public string SpeedupCharacter;
        public bool TimerActive;
        public bool Autostart;
        public bool EventsQuest;

        public List<string> QuestsOnStart = new List<string>();
        public List<string> QuestsOnFinish = new List<string>();
        public string ActionsOnAvailable = string.Empty;
        public string ActionsOnStart = string.Empty;
        public string ActionsOnFinish = string.Empty;


        /// <summary>
        /// Timer end time, in the units of DateTimeUtils.GetCurrentTime; set by StartTimer and
        /// RestartTimer.
        /// </summary>
        int _endTime;

        public enum State
        {
            Locked, Available, Building, Complete
        }

        public Quest(Day parent)
        {
            ParentDay = parent;
        }

        public Quest(EventPack ePack)
        {
            ParentEventPack = ePack;
        }

        public static int GetCurrentTimestamp()
        {
            int timestamp = DateTimeUtils.GetCurrentTime();

            return timestamp;
        }

        /// <summary>
        /// questsOnStart and questsOnFinish must be present, because GetAttribute returns null for
        /// a missing attribute and Split on null throws. Values split on commas: "a,b" gives [a,
        /// b], and "" gives a list holding one empty string. Convert turns missing numeric or
        /// boolean attributes into 0 or false, so a quest without a duration completes as soon as
        /// it starts.
        /// </summary>
        public static Quest ReadXml(XmlReader reader, Day parent)
        {
            var quest = new Quest(parent);

            reader.MoveToContent();
            quest.Id = reader.GetAttribute("id");

            // Without a groupId the quest forms its own group under its own id.
            quest.GroupId = reader.GetAttribute("groupId") ?? quest.Id;
            quest.IconId = reader.GetAttribute("icon");
            quest.QuestsOnStart = new List<string>(reader.GetAttribute("questsOnStart").Split(new[] { ',' }));
            quest.QuestsOnFinish = new List<string>(reader.GetAttribute("questsOnFinish").Split(new[] { ',' }));

            quest.Title = reader.GetAttribute("title");
            quest.PriceStars = Convert.ToInt32(reader.GetAttribute("priceStars"));
            quest.Duration = Convert.ToInt32(reader.GetAttribute("duration"));
            quest.DurationTotal = quest.Duration;

            quest.ActionsOnAvailable = reader.GetAttribute("onavailable");
            quest.ActionsOnStart = reader.GetAttribute("onstart");
            quest.ActionsOnFinish = reader.GetAttribute("onfinish");

            quest.Autostart = Convert.ToBoolean(reader.GetAttribute("autostart"));
            quest.EventsQuest = Convert.ToBoolean(reader.GetAttribute("eventsquest"));

            quest.SpeedupCharacter = reader.GetAttribute("speedupcharacter");
            quest.Status = State.Locked;

            return quest;
        }

        /// <summary>
        /// Parses exactly as the Day overload; only the parent reference differs.
        /// </summary>
        public static Quest ReadXml(XmlReader reader, EventPack pack)
        {
            var quest = new Quest(pack);

            reader.MoveToContent();
            quest.Id = reader.GetAttribute("id");

            quest.GroupId = reader.GetAttribute("groupId") ?? quest.Id;
            quest.IconId = reader.GetAttribute("icon");
            quest.QuestsOnStart = new List<string>(reader.GetAttribute("questsOnStart").Split(new[] { ',' }));
            quest.QuestsOnFinish = new List<string>(reader.GetAttribute("questsOnFinish").Split(new[] { ',' }));

            quest.Title = reader.GetAttribute("title");
            quest.PriceStars = Convert.ToInt32(reader.GetAttribute("priceStars"));
            quest.Duration = Convert.ToInt32(reader.GetAttribute("duration"));
            quest.DurationTotal = quest.Duration;

            quest.ActionsOnAvailable = reader.GetAttribute("onavailable");
            quest.ActionsOnStart = reader.GetAttribute("onstart");
            quest.ActionsOnFinish = reader.GetAttribute("onfinish");

            quest.Autostart = Convert.ToBoolean(reader.GetAttribute("autostart"));
            quest.EventsQuest = Convert.ToBoolean(reader.GetAttribute("eventsquest"));

            quest.SpeedupCharacter = reader.GetAttribute("speedupcharacter");
            quest.Status = State.Locked;

            return quest;
        }

        /// <summary>
        /// Logging aside, the order is: status to Building, start actions, release of
        /// QuestsOnStart, then immediate completion when Duration is 0. Releasing before completing
        /// means the follow-ups are already Available when Complete runs the autostart pass.
        /// </summary>
        public void Start()
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogWarningFormat("Quest started (id: {0}", Id);
            }

            Status = State.Building;

            // Actions are queued and started only when the action list parses; the game-settings
            // flag picks which reader parses it.
            if (ActionManager.Instance != null && ActionsOnStart != string.Empty)
            {
                bool result = ResourceManager.GetGameSettings().readFromScObj
                               ? ActionManager.Instance.ReadXMLListSc(ActionsOnStart, this)
                               : ActionManager.Instance.ReadXMLList(ActionsOnStart, this);

                if (result)
                {   
                    ActionManager.Instance.AddQuestStartFinalActions(this);
                    ActionManager.Instance.Start();
                }
            }

            QuestSystem qs = QuestSystem.Instance;
            
            // Ids missing from QuestSystem.AllQuests are ignored, and that includes the empty
            // string produced by an empty attribute.
            foreach (string s in QuestsOnStart)
            {
                if (qs.AllQuests.ContainsKey(s))
                {
                    qs.AllQuests[s].MakeAvailable();
                }
            }

            if (Duration == 0)
            {
                Complete();
            }
        }

        /// <summary>
        /// A zero-duration quest completes at once instead of starting a timer. Otherwise the end
        /// time is now plus Duration (now 1000 and Duration 300 give 1300), and progress is saved.
        /// If no building matches TimedBuilding, the method returns after setting TimerActive,
        /// without setting _endTime or saving.
        /// </summary>
        public void StartTimer()
        {
            if (Duration == 0)
            {
                Complete();
                return;
            }

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogWarningFormat("Quest timer started (id: {0}", Id);
            }

            TimerActive = true;

            Building bdg = GameController.Instance.Locations.GetBuildingByName(TimedBuilding);

            if (bdg == null)
            {
                return;
            }

            bdg.StartTimedBuild(this);
            _endTime = GetCurrentTimestamp() + Duration;

            QuestSystem.Instance.SaveProgress();
        }

        /// <summary>
        /// Restores a timer from a stored end time. Duration becomes the time still left and is
        /// raised to at least 1: an end of 1000 at now 1010 gives -10 and then 1. This keeps the
        /// Duration == 0 checks in Update and GetEndTime from treating the timer as finished, so
        /// the next Update sees the end time has passed.
        /// </summary>
        public void RestartTimer(int endTime)
        {
            if (string.IsNullOrEmpty(TimedBuilding))
            {
                return;
            }

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogWarningFormat("Quest timer restarted (id: {0}", Id);
            }

            Building bdg = GameController.Instance.Locations.GetBuildingByName(TimedBuilding);

            if (bdg == null)
            {
                return;
            }

            _endTime = endTime;
            TimerActive = true;
            Duration = endTime - GetCurrentTimestamp();

            if (Duration <= 0)
            {
                Duration = 1;
            }

            bdg.StartTimedBuild(this);
        }

        /// <summary>
        /// Returns 0 once Duration is 0, so a finished or skipped timer reports no end time.
        /// </summary>
        public int GetEndTime()
        {
            if (Duration == 0)
            {
                return 0;
            }

            return _endTime;
        }

        /// <summary>
        /// Clamped at zero, e.g. an end of 1300 at now 1350 gives 0 rather than -50.
        /// </summary>
        public int GetRemainingTime()
        {
            int timeDiff = _endTime - GetCurrentTimestamp();

            if (timeDiff < 0)
                return 0;

            return timeDiff;
        }

        public int GetSkipPrice()
        {
            int remaining = GetRemainingTime();
            return ResourceManager.GetGameSettings().GetSpeedUpPrice(remaining);
        }

        /// <summary>
        /// Time left and price are taken before paying. If payment fails nothing changes and false
        /// is returned. After paying, Duration is 0 even when no building is found; in that case
        /// the method returns true without clearing TimerActive or saving. Analytics gets the
        /// total, the elapsed time and the price: a total of 300 with 120 left reports 180 elapsed.
        /// </summary>
        public bool SkipTimer()
        {
            int timeleft = GetRemainingTime();
            int skipPrice = GetSkipPrice();

            if (GameController.Instance.TrySpendCoins(skipPrice))
            {
                if (ResourceManager.GetGeneralSettings().DebugMode)
                {
                    Debug.LogWarningFormat("Quest timer skipped (id: {0}", Id);
                }
            }
            else
            {
                return false;
            }

            Duration = 0;

            Building bdg = GameController.Instance.Locations.GetBuildingByName(TimedBuilding);

            if (bdg == null)
            {
                return true;
            }

            // Passes true here, while expiry in Update passes false.
            bdg.BuildTimerTimeout(true);
            TimerActive = false;

            QuestSystem.Instance.SaveProgress();
            
            if (AnalyticsController.HasInstance)
            {
                AnalyticsController.Instance.TrackBuildingSpeedUp(Id, DurationTotal, DurationTotal - timeleft, skipPrice);
            }

            return true;
        }

        public string GetQuestIconName()
        {
            return IconId;
        }

        /// <summary>
        /// Acts only while the timer is active and Duration is nonzero, and only once _endTime is
        /// strictly before now.
        /// </summary>
        public void Update()
        {
            if (!TimerActive || Duration == 0)
            {
                return;
            }

            if (_endTime < GetCurrentTimestamp())
            {
                // With no matching building the quest completes here. With one, the building is
                // told the timer ran out and the timer stops, but this method does not call
                // Complete, so the status stays Building.
                if (TimedBuilding != string.Empty)
                {
                    Building bdg = GameController.Instance.Locations.GetBuildingByName(TimedBuilding);

                    if (bdg == null)
                    {
                        Complete();
                    }
                    else
                    {
                        bdg.BuildTimerTimeout(false);
                        TimerActive = false;
                        Duration = 0;
                    }
                }
            }
        }

        /// <summary>
        /// TimedBuilding is cleared before the early return, so even a repeat call on a completed
        /// quest drops the building link. Otherwise the order is: status to Complete, finish
        /// actions, follow-ups, then the autostart pass and a save, so quests released here can
        /// autostart within the same call.
        /// </summary>
        public void Complete()
        {
            TimedBuilding = string.Empty;
            
            if (Status == Quest.State.Complete)
            {
                return;
            }

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogWarningFormat("Quest completed (id: {0}", Id);
            }

            Status = State.Complete;
            TimerActive = false;
            
            if (ActionManager.Instance != null && ActionsOnFinish != string.Empty)
            {
                bool result = ResourceManager.GetGameSettings().readFromScObj
                               ? ActionManager.Instance.ReadXMLListSc(ActionsOnFinish, this)
                               : ActionManager.Instance.ReadXMLList(ActionsOnFinish, this);

                if (result)
                {
                    ActionManager.Instance.AddQuestFinishFinalActions(this);
                    ActionManager.Instance.Start();
                }
            }

            QuestSystem qs = QuestSystem.Instance;

            foreach (var s in QuestsOnFinish)
            {
                // NEXTDAY is a marker entry rather than a quest id. It advances the current
                // chapter's day and then falls through to the lookup, which finds nothing unless a
                // quest has that id.
                if (s == "NEXTDAY")
                {
                    qs.GetCurrentChapter().NextDay();
                }

                if (qs.AllQuests.ContainsKey(s))
                {
                    qs.AllQuests[s].MakeAvailable();
                }
            }

            qs.RunZeroQuests();
            qs.SaveProgress();
        }

        /// <summary>
        /// Each call stands for one referencing quest having started or finished. With
        /// RequiredQuests 2, the first call leaves 1 and does nothing else, and the second reaches
        /// 0 and sets Available. Passing execute false sets the status without running the
        /// onavailable actions.
        /// </summary>
        public void MakeAvailable(bool execute = true)
        {
            RequiredQuests--;
            if (RequiredQuests <= 0)
            {
                Status = State.Available;

                if (ActionManager.Instance != null && ActionsOnAvailable != string.Empty && execute)
                {
                    bool result = ResourceManager.GetGameSettings().readFromScObj
                                    ? ActionManager.Instance.ReadXMLListSc(ActionsOnAvailable, this)
                                    : ActionManager.Instance.ReadXMLList(ActionsOnAvailable, this);

                    if (result)
                    {
                        ActionManager.Instance.Start();
                    }
                }
            }
        }
    }
}
