using static Assets.Scripts.Core.StorageController;
using Assets.Scripts.Quests;
using System;
using System.Collections.Generic;

/// <summary>
/// Adds event packs to the V1 layout; they are written as extra entries in the same array as the
/// chapters.
/// </summary>
public class SaveSerializerV2 : SaveSerializerV1
{
	public SaveSerializerV2()
	{
	}

	public override JSONObject SaveQuests(Dictionary<string, List<SQuest>> cachedQuests)
	{
		cachedQuests = new Dictionary<string, List<SQuest>>();
		JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<string, Chapter> current in MonoSingleton<QuestSystem>.Instance.Chapters)
		{
			JSONObject jSONObject2 = new JSONObject();
			jSONObject2.AddField("name", current.Key);
			if (MonoSingleton<QuestSystem>.Instance.CurrentChaperId == current.Key)
			{
				jSONObject2.AddField("current", true);
				jSONObject2.AddFieldIfNotZero("currentday", MonoSingleton<QuestSystem>.Instance.GetCurrentChapter().CurrentDayId);
			}
			if (!cachedQuests.ContainsKey(current.Key))
			{
				cachedQuests.Add(current.Key, new List<SQuest>());
			}
			JSONObject jSONObject3 = new JSONObject(JSONObject.Type.ARRAY);
			foreach (KeyValuePair<int, Day> current2 in current.Value.Days)
			{
				foreach (KeyValuePair<string, Quest> current3 in current2.Value.Quests)
				{
					if (current3.Value.Status != 0)
					{
						JSONObject jSONObject4 = new JSONObject();
						jSONObject4.AddField("id", current3.Value.Id);
						jSONObject4.AddField("status", current3.Value.Status.ToString());
						if (!string.IsNullOrEmpty(current3.Value.TimedBuilding))
						{
							jSONObject4.AddField("timedbuilding", current3.Value.TimedBuilding);
						}
						jSONObject4.AddFieldIfNotZero("endtime", current3.Value.GetEndTime());
						jSONObject4.AddFieldIfNotZero("durationtotal", current3.Value.DurationTotal);
						jSONObject3.Add(jSONObject4);
						SQuest item = default(SQuest);
						item.Name = current3.Value.Id;
						item.State = current3.Value.Status;
						item.TimedBuilding = current3.Value.TimedBuilding;
						item.EndTime = current3.Value.GetEndTime();
						item.DurationTotal = current3.Value.DurationTotal;
						cachedQuests[current.Key].Add(item);
					}
				}
			}
			jSONObject2.AddField("Quests", jSONObject3);
			jSONObject.Add(jSONObject2);
		}
		// Event pack entries carry a "name" and "EventPackQuests" but never "current" or "Quests",
		// so the reader treats them as chapters that have only event quests.
		foreach (KeyValuePair<string, EventPack> current4 in MonoSingleton<QuestSystem>.Instance.EventPacks)
		{
			JSONObject jSONObject6 = new JSONObject();
			jSONObject6.AddField("name", current4.Key);
			// If an event pack shares a name with a chapter, its quests join that chapter's list.
			if (!cachedQuests.ContainsKey(current4.Key))
			{
				cachedQuests.Add(current4.Key, new List<SQuest>());
			}
			JSONObject jSONObject7 = new JSONObject(JSONObject.Type.ARRAY);
			foreach (KeyValuePair<string, Quest> current5 in current4.Value.EventPackQuests)
			{
				if (current5.Value.Status != 0)
				{
					JSONObject jSONObject8 = new JSONObject();
					jSONObject8.AddField("id", current5.Value.Id);
					jSONObject8.AddField("status", current5.Value.Status.ToString());
					if (!string.IsNullOrEmpty(current5.Value.TimedBuilding))
					{
						jSONObject8.AddField("timedbuilding", current5.Value.TimedBuilding);
					}
					jSONObject8.AddFieldIfNotZero("endtime", current5.Value.GetEndTime());
					jSONObject8.AddFieldIfNotZero("durationtotal", current5.Value.DurationTotal);
					jSONObject7.Add(jSONObject8);
					SQuest item2 = default(SQuest);
					item2.Name = current5.Value.Id;
					item2.State = current5.Value.Status;
					item2.TimedBuilding = current5.Value.TimedBuilding;
					item2.EndTime = current5.Value.GetEndTime();
					item2.DurationTotal = current5.Value.DurationTotal;
					cachedQuests[current4.Key].Add(item2);
				}
			}
			jSONObject6.AddField("EventPackQuests", jSONObject7);
			jSONObject.Add(jSONObject6);
		}
		return jSONObject;
	}

	public override Dictionary<string, List<SQuest>> ReadQuests(SimpleJSON.JSONClass cls, out string currentChapter, out int currentDayId)
	{
		Dictionary<string, List<SQuest>> dictionary = new Dictionary<string, List<SQuest>>();
		currentChapter = string.Empty;
		currentDayId = 0;
		if (cls == null)
		{
			return dictionary;
		}
		for (int i = 0; i < cls["QuestsBlock"].Count; i++)
		{
			string text = (string)cls["QuestsBlock"][i]["name"];
			if (cls["QuestsBlock"][i]["current"].AsBool)
			{
				currentChapter = text;
				currentDayId = cls["QuestsBlock"][i]["currentday"].AsInt;
			}
			if (!dictionary.ContainsKey(text))
			{
				dictionary.Add(text, new List<SQuest>());
			}
			for (int j = 0; j < cls["QuestsBlock"][i]["Quests"].Count; j++)
			{
				SQuest item = default(SQuest);
				item.Name = (string)cls["QuestsBlock"][i]["Quests"][j]["id"];
				item.State = (Quest.State)((int)Enum.Parse(typeof(Quest.State), (string)cls["QuestsBlock"][i]["Quests"][j]["status"]));
				item.EndTime = cls["QuestsBlock"][i]["Quests"][j]["endtime"].AsInt;
				item.TimedBuilding = (string)cls["QuestsBlock"][i]["Quests"][j]["timedbuilding"];
				item.DurationTotal = cls["QuestsBlock"][i]["Quests"][j]["durationtotal"].AsInt;
				dictionary[text].Add(item);
			}
			// Runs for every block, so chapter blocks with no "EventPackQuests" simply read zero
			// entries.
			for (int i2 = 0; i2 < cls["QuestsBlock"][i]["EventPackQuests"].Count; i2++)
			{
				SQuest item2 = default(SQuest);
				item2.Name = (string)cls["QuestsBlock"][i]["EventPackQuests"][i2]["id"];
				item2.State = (Quest.State)((int)Enum.Parse(typeof(Quest.State), (string)cls["QuestsBlock"][i]["EventPackQuests"][i2]["status"]));
				item2.EndTime = cls["QuestsBlock"][i]["EventPackQuests"][i2]["endtime"].AsInt;
				item2.TimedBuilding = (string)cls["QuestsBlock"][i]["EventPackQuests"][i2]["timedbuilding"];
				item2.DurationTotal = cls["QuestsBlock"][i]["EventPackQuests"][i2]["durationtotal"].AsInt;
				dictionary[text].Add(item2);
			}
		}
		return dictionary;
	}
}
