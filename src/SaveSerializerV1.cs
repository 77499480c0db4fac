/*
 * Converts quest progress and booster counts between live game state and save JSON. Saving walks
 * chapters, days and quests on the QuestSystem singleton and returns an array with one object per
 * chapter. Reading takes a SimpleJSON.JSONClass that holds that array under "QuestsBlock" and
 * returns plain SQuest records keyed by chapter name. Boosters are written as a name-and-count
 * pair per booster under "Boosters" and are read back lazily. Every public method is virtual, so a
 * derived serializer can replace one part of the format and keep the rest.
 */
using static Assets.Scripts.Core.StorageController;
using Assets.Scripts.Quests;
using System;
using System.Collections.Generic;

public class SaveSerializerV1 : ISaveSerializer
{
	public SaveSerializerV1()
	{
	}

	/// <summary>
	/// Returns an empty map with an empty chapter and day 0 when cls is null. If several chapters
	/// are flagged current, the last one read wins.
	/// </summary>
	public virtual Dictionary<string, List<SQuest>> ReadQuests(SimpleJSON.JSONClass cls, out string currentChapter, out int currentDayId)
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
			if (cls["QuestsBlock"][i]["current"].AsBool)
			{
				currentChapter = chapterName;
				currentDayId = cls["QuestsBlock"][i]["currentday"].AsInt;
			}
			// Duplicate chapter names merge their quests into one list.
			if (!quests.ContainsKey(chapterName))
			{
				quests.Add(chapterName, new List<SQuest>());
			}
			for (int j = 0; j < cls["QuestsBlock"][i]["Quests"].Count; j++)
			{
				SQuest item = default(SQuest);
				item.Name = (string)cls["QuestsBlock"][i]["Quests"][j]["id"];
				// Enum.Parse throws on a status name that Quest.State does not define, which
				// aborts the whole read.
				item.State = (Quest.State)((int)Enum.Parse(typeof(Quest.State), (string)cls["QuestsBlock"][i]["Quests"][j]["status"]));
				item.EndTime = cls["QuestsBlock"][i]["Quests"][j]["endtime"].AsInt;
				item.TimedBuilding = (string)cls["QuestsBlock"][i]["Quests"][j]["timedbuilding"];
				item.DurationTotal = cls["QuestsBlock"][i]["Quests"][j]["durationtotal"].AsInt;
				quests[chapterName].Add(item);
			}
		}
		return quests;
	}

	public virtual JSONObject SaveQuests(Dictionary<string, List<SQuest>> cachedQuests)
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
				// currentday is written only on the current chapter, matching ReadQuests, which
				// reads it only there.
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
					// Quests whose Status has numeric value 0 are left out of both the JSON and
					// the SQuest list.
					if (quest.Value.Status != 0)
					{
						JSONObject questJson = new JSONObject();
						questJson.AddField("id", quest.Value.Id);
						questJson.AddField("status", quest.Value.Status.ToString());
						if (!string.IsNullOrEmpty(quest.Value.TimedBuilding))
						{
							questJson.AddField("timedbuilding", quest.Value.TimedBuilding);
						}
						// endtime and durationtotal go through AddFieldIfNotZero, and ReadQuests
						// reads them with AsInt.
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
		return questsBlockJson;
	}

	/// <summary>
	/// Count is stored as a string, for example {"Type":"Hammer","Count":"3"}, and ReadBoosters
	/// reads it back with AsInt.
	/// </summary>
	public virtual void SaveBoosters(JSONObject savesJson, Dictionary<BoosterType, int> boosters)
	{
		JSONObject boostersJson = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<BoosterType, int> booster in boosters)
		{
			// Booster types not accepted by IsBoosterExists are left out of this block.
			if (this.IsBoosterExists(booster.Key))
			{
				JSONObject boosterJson = new JSONObject();
				boosterJson.AddField("Type", booster.Key.ToString());
				boosterJson.AddField("Count", booster.Value.ToString());
				boostersJson.Add(boosterJson);
			}
		}
		savesJson.AddField("Boosters", boostersJson);
	}

	/// <summary>
	/// Runs as an iterator, so nothing is parsed until the caller enumerates it, and an Enum.Parse
	/// failure on an unknown type name surfaces during enumeration.
	/// </summary>
	public virtual IEnumerable<KeyValuePair<BoosterType, int>> ReadBoosters(SimpleJSON.JSONClass cls)
	{
		if (cls["Boosters"] != null)
		{
			for (int i = 0; i < cls["Boosters"].Count; i++)
			{
				BoosterType type = (BoosterType)((int)Enum.Parse(typeof(BoosterType), (string)cls["Boosters"][i]["Type"]));
				int count = cls["Boosters"][i]["Count"].AsInt;
				yield return new KeyValuePair<BoosterType, int>(type, count);
			}
		}
	}

	/// <summary>
	/// Returns true for eight booster types, the only ones written under "Boosters".
	/// </summary>
	private bool IsBoosterExists(BoosterType boosterType)
	{
		switch (boosterType)
		{
		case BoosterType.Lightning:
		case BoosterType.Hammer:
		case BoosterType.Bomb:
		case BoosterType.Dynamite:
		case BoosterType.Warhead:
		case BoosterType.TwoBombs:
		case BoosterType.DynamiteAndLightning:
		case BoosterType.Swap:
			return true;
		default:
			return false;
		}
	}
}
