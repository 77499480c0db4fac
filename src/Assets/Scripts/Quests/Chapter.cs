/*
 * Builds a chapter from XML as a numbered sequence of days and tracks which day is current.
 * ReadXml numbers the parsed days 1, 2, 3… and points CurrentDayId at day 1. Update and
 * RunZeroQuests act only on the current day. NextDay either moves to the following day and starts
 * its autostart quests or, after the last day, hands control to the quest system's NextChapter.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Assets.Scripts.Quests
{
    public class Chapter
    {
        public string Id;
        public string Title;
        public Dictionary<int, Day> Days;

        /// <summary>
        /// Key into Days; 0 means no current day, which is what ReadXml leaves when no day was
        /// added.
        /// </summary>
        public int CurrentDayId;

        public int No;
        public int LocationIndex;

        public Chapter()
        {
            Days = new Dictionary<int, Day>();
        }

        public static Chapter ReadXml(XmlReader reader)
        {
            var res = new Chapter();

            reader.MoveToContent();
            res.Id = reader.GetAttribute("id");
            // A missing locationindex attribute yields null, which Convert.ToInt32 turns into 0.
            res.LocationIndex = Convert.ToInt32(reader.GetAttribute("locationindex"));
            // Ids are assigned in document order and advance only when a day is actually added, so
            // they stay contiguous from 1.
            var i = 1;
            while (reader.ReadToFollowing("day"))
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    var m = Day.ReadXml(reader.ReadSubtree());
                    if (m != null)
                    {
                        m.Id = i;
                        m.ParentChapter = res;
                        res.Days.Add(i, m);
                        i++;
                    }
                }
            }
            if (res.Days.Count > 0)
            {
                res.CurrentDayId = 1;
            }
            return res;
        }

        public Day GetCurrentDay()
        {
            if (CurrentDayId == 0)
            {
                return null;
            }

            if (Days.ContainsKey(CurrentDayId))
            {
                return Days[CurrentDayId];
            }

            return null;
        }

        public void RunZeroQuests()
        {
            var day = GetCurrentDay();
            if (day == null)
            {
                return;
            }
            day.RunZeroQuests();
        }

        public void Update()
        {
            var day = GetCurrentDay();
            if (day == null)
            {
                return;
            }
            day.Update();
        }

        public void NextDay()
        {
            // Days are keyed contiguously from 1, so a missing next key means the current day is
            // the last one.
            if (Days.ContainsKey(CurrentDayId + 1))
            {
                CurrentDayId += 1;
                RunZeroQuests();
            }
            else
            {
                MonoSingleton<QuestSystem>.Instance.NextChapter();
            }
        }
    }
}
