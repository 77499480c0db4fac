/*
 * Extends the quest save format to include event packs, and keeps the V1 booster handling. After
 * the chapter objects, it appends one object per event pack from QuestSystem to the same array,
 * each with a name and an "EventPackQuests" array. On reading, each array entry adds its "Quests"
 * and "EventPackQuests" items to a single list keyed by the entry's name. Chapters and event packs
 * therefore share one name space in the result. A pack and a chapter with the same name end up in
 * one list.
 */
using static Assets.Scripts.Core.StorageController;
using Assets.Scripts.Quests;
using System;
using System.Collections.Generic;

public class SaveSerializerV2 : SaveSerializerV1
{
	public SaveSerializerV2()
	{
	}

	/// <summary>
	/// The chapter part is built the same way as in SaveSerializerV1.SaveQuests, so a change to the
	/// chapter format must be made in both.
	/// </summary>
	public override JSONObject SaveQuests(Dictionary<string, List<SQuest>> cachedQuests)
	{
		cachedQuests = new Dictionary<string, List<SQuest>>();
		JSONObject questsBlockJson = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<string, Chapter> chapter in MonoSingleton<QuestSystem>.Instance.Chapters)
		{
			JSONObject chapterJson = new JSONObject();
			chapterJson.AddField("name", chapter.Key);
			if (MonoSingleton<QuestSystem>.Instance.CurrentChaperId == chapter.Key)
			{
				chapterJson.AddField("current", true);
				chapterJson.AddFieldIfNotZero("currentday", MonoSingleton<QuestSystem>.Instance.GetCurrentChapter().CurrentDayId);
			}
			if (!cachedQuests.ContainsKey(chapter.Key))
			{
				cachedQuests.Add(chapter.Key, new List<SQuest>());
			}
			JSONObject questsJson = new JSONObject(JSONObject.Type.ARRAY);
			foreach (KeyValuePair<int, Day> day in chapter.Value.Days)
			{
				foreach (KeyValuePair<string, Quest> quest in day.Value.Quests)
				{
					// Only quests whose Status is not numerically 0 are saved.
					if (quest.Value.Status != 0)
					{
						JSONObject questJson = new JSONObject();
						questJson.AddField("id", quest.Value.Id);
						questJson.AddField("status", quest.Value.Status.ToString());
						if (!string.IsNullOrEmpty(quest.Value.TimedBuilding))
						{
							questJson.AddField("timedbuilding", quest.Value.TimedBuilding);
						}
						questJson.AddFieldIfNotZero("endtime", quest.Value.GetEndTime());
						questJson.AddFieldIfNotZero("durationtotal", quest.Value.DurationTotal);
						questsJson.Add(questJson);
						SQuest item = default(SQuest);
						item.Name = quest.Value.Id;
						item.State = quest.Value.Status;
						item.TimedBuilding = quest.Value.TimedBuilding;
						item.EndTime = quest.Value.GetEndTime();
						item.DurationTotal = quest.Value.DurationTotal;
						cachedQuests[chapter.Key].Add(item);
					}
				}
			}
			chapterJson.AddField("Quests", questsJson);
			questsBlockJson.Add(chapterJson);
		}
		// Event pack objects have no "current" or "currentday" fields, so the current-chapter
		// lookup in ReadQuests can only match a chapter entry.
		foreach (KeyValuePair<string, EventPack> eventPack in MonoSingleton<QuestSystem>.Instance.EventPacks)
		{
			JSONObject eventPackJson = new JSONObject();
			eventPackJson.AddField("name", eventPack.Key);
			// Event pack keys go into the same cachedQuests map as chapter keys.
			if (!cachedQuests.ContainsKey(eventPack.Key))
			{
				cachedQuests.Add(eventPack.Key, new List<SQuest>());
			}
			JSONObject eventQuestsJson = new JSONObject(JSONObject.Type.ARRAY);
			foreach (KeyValuePair<string, Quest> eventQuest in eventPack.Value.EventPackQuests)
			{
				// Event quests follow the same rule: a Status of 0 is not saved, and optional
				// fields are added only when set.
				if (eventQuest.Value.Status != 0)
				{
					JSONObject eventQuestJson = new JSONObject();
					eventQuestJson.AddField("id", eventQuest.Value.Id);
					eventQuestJson.AddField("status", eventQuest.Value.Status.ToString());
					if (!string.IsNullOrEmpty(eventQuest.Value.TimedBuilding))
					{
						eventQuestJson.AddField("timedbuilding", eventQuest.Value.TimedBuilding);
					}
					eventQuestJson.AddFieldIfNotZero("endtime", eventQuest.Value.GetEndTime());
					eventQuestJson.AddFieldIfNotZero("durationtotal", eventQuest.Value.DurationTotal);
					eventQuestsJson.Add(eventQuestJson);
					SQuest item = default(SQuest);
					item.Name = eventQuest.Value.Id;
					item.State = eventQuest.Value.Status;
					item.TimedBuilding = eventQuest.Value.TimedBuilding;
					item.EndTime = eventQuest.Value.GetEndTime();
					item.DurationTotal = eventQuest.Value.DurationTotal;
					cachedQuests[eventPack.Key].Add(item);
				}
			}
			// This key name must match the one ReadQuests looks for.
			eventPackJson.AddField("EventPackQuests", eventQuestsJson);
			questsBlockJson.Add(eventPackJson);
		}
		return questsBlockJson;
	}

	/// <summary>
	/// The layout is the same as in SaveSerializerV1.ReadQuests, plus a second inner loop per
	/// entry. Reading data written by V1 still works, as long as each entry's "EventPackQuests"
	/// count reads as zero.
	/// </summary>
	public override Dictionary<string, List<SQuest>> ReadQuests(SimpleJSON.JSONClass cls, out string currentChapter, out int currentDayId)
	{
		Dictionary<string, List<SQuest>> quests = new Dictionary<string, List<SQuest>>();
		currentChapter = string.Empty;
		currentDayId = 0;
		if (cls == null)
		{
			return quests;
		}
		for (int i = 0; i < cls["QuestsBlock"].Count; i++)
		{
			string chapterName = (string)cls["QuestsBlock"][i]["name"];
			// If more than one entry is flagged current, the last one read sets both out values.
			if (cls["QuestsBlock"][i]["current"].AsBool)
			{
				currentChapter = chapterName;
				currentDayId = cls["QuestsBlock"][i]["currentday"].AsInt;
			}
			if (!quests.ContainsKey(chapterName))
			{
				quests.Add(chapterName, new List<SQuest>());
			}
			for (int j = 0; j < cls["QuestsBlock"][i]["Quests"].Count; j++)
			{
				SQuest item = default(SQuest);
				item.Name = (string)cls["QuestsBlock"][i]["Quests"][j]["id"];
				item.State = (Quest.State)((int)Enum.Parse(typeof(Quest.State), (string)cls["QuestsBlock"][i]["Quests"][j]["status"]));
				item.EndTime = cls["QuestsBlock"][i]["Quests"][j]["endtime"].AsInt;
				item.TimedBuilding = (string)cls["QuestsBlock"][i]["Quests"][j]["timedbuilding"];
				item.DurationTotal = cls["QuestsBlock"][i]["Quests"][j]["durationtotal"].AsInt;
				quests[chapterName].Add(item);
			}
			// Event quests are appended after the entry's regular quests in the same list. An
			// unknown status string makes Enum.Parse throw.
			for (int j = 0; j < cls["QuestsBlock"][i]["EventPackQuests"].Count; j++)
			{
				SQuest item = default(SQuest);
				item.Name = (string)cls["QuestsBlock"][i]["EventPackQuests"][j]["id"];
				item.State = (Quest.State)((int)Enum.Parse(typeof(Quest.State), (string)cls["QuestsBlock"][i]["EventPackQuests"][j]["status"]));
				item.EndTime = cls["QuestsBlock"][i]["EventPackQuests"][j]["endtime"].AsInt;
				item.TimedBuilding = (string)cls["QuestsBlock"][i]["EventPackQuests"][j]["timedbuilding"];
				item.DurationTotal = cls["QuestsBlock"][i]["EventPackQuests"][j]["durationtotal"].AsInt;
				quests[chapterName].Add(item);
			}
		}
		return quests;
	}
}
