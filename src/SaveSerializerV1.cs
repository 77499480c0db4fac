using static Assets.Scripts.Core.StorageController;
using Assets.Scripts.Quests;
using System;
using System.Collections.Generic;

/// <summary>
/// Oldest save format: chapters under "QuestsBlock" and boosters stored by enum name under
/// "Boosters".
/// </summary>
public class SaveSerializerV1 : ISaveSerializer
{
	public SaveSerializerV1()
	{
	}

	/// <summary>
	/// A null input gives an empty dictionary, an empty chapter and day 0.
	/// </summary>
	public virtual Dictionary<string, List<SQuest>> ReadQuests(SimpleJSON.JSONClass cls, out string currentChapter, out int currentDayId)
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
			// If several blocks are marked current, the last one wins.
			if (cls["QuestsBlock"][i]["current"].AsBool)
			{
				currentChapter = text;
				currentDayId = cls["QuestsBlock"][i]["currentday"].AsInt;
			}
			// Repeated chapter names merge their quests into one list.
			if (!dictionary.ContainsKey(text))
			{
				dictionary.Add(text, new List<SQuest>());
			}
			for (int j = 0; j < cls["QuestsBlock"][i]["Quests"].Count; j++)
			{
				SQuest item = default(SQuest);
				item.Name = (string)cls["QuestsBlock"][i]["Quests"][j]["id"];
				// Enum.Parse throws on a status name that Quest.State lacks, so one bad entry
				// aborts the whole read.
				item.State = (Quest.State)((int)Enum.Parse(typeof(Quest.State), (string)cls["QuestsBlock"][i]["Quests"][j]["status"]));
				item.EndTime = cls["QuestsBlock"][i]["Quests"][j]["endtime"].AsInt;
				item.TimedBuilding = (string)cls["QuestsBlock"][i]["Quests"][j]["timedbuilding"];
				item.DurationTotal = cls["QuestsBlock"][i]["Quests"][j]["durationtotal"].AsInt;
				dictionary[text].Add(item);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// The argument is replaced by a new dictionary, so the caller's dictionary is never filled;
	/// only the returned JSON carries the data.
	/// </summary>
	public virtual JSONObject SaveQuests(Dictionary<string, List<SQuest>> cachedQuests)
	{
		cachedQuests = new Dictionary<string, List<SQuest>>();
		JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
		// Every chapter is written, even one with no started quests, so its name and current flag
		// survive the load.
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
					// Quests whose status is the zero enum value are skipped, which keeps the save
					// small; loading treats an absent quest as that default.
					if (current3.Value.Status != 0)
					{
						JSONObject jSONObject4 = new JSONObject();
						jSONObject4.AddField("id", current3.Value.Id);
						// The status is stored by name, so renaming a Quest.State member breaks
						// older saves.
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
		return jSONObject;
	}

	public virtual void SaveBoosters(JSONObject savesJson, Dictionary<BoosterType, int> boosters)
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<BoosterType, int> current in boosters)
		{
			// Only boosters in the list below are written; other types are silently dropped.
			if (this.IsBoosterExists(current.Key))
			{
				JSONObject jSONObject2 = new JSONObject();
				jSONObject2.AddField("Type", current.Key.ToString());
				jSONObject2.AddField("Count", current.Value.ToString());
				jSONObject.Add(jSONObject2);
			}
		}
		savesJson.AddField("Boosters", jSONObject);
	}

	/// <summary>
	/// Reads lazily; parsing errors surface while the caller iterates, not at the call itself.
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
