/*
 * Stores boosters a second time, in a compact numeric form. Saving writes integer type and count
 * pairs under "BoostsV3" and then also writes the V1 "Boosters" block. Reading uses only
 * "BoostsV3".
 */
using System;
using System.Collections.Generic;

public class SaveSerializerV3 : SaveSerializerV2
{
	public SaveSerializerV3()
	{
	}

	public override void SaveBoosters(JSONObject savesJson, Dictionary<BoosterType, int> boosters)
	{
		JSONObject boostersJson = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<BoosterType, int> booster in boosters)
		{
			JSONObject boosterJson = new JSONObject();
			// Zero counts are dropped here but not in the V1 block.
			if (booster.Value != 0)
			{
				// The type is stored as its integer enum value, so changing BoosterType numbering
				// changes what saved numbers mean.
				boosterJson.AddField("Type", (int)booster.Key);
				boosterJson.AddField("Count", booster.Value);
				boostersJson.Add(boosterJson);
			}
		}
		savesJson.AddField("BoostsV3", boostersJson);
		// Keeps the named "Boosters" array next to "BoostsV3" in the same save.
		base.SaveBoosters(savesJson, boosters);
	}

	public override IEnumerable<KeyValuePair<BoosterType, int>> ReadBoosters(SimpleJSON.JSONClass cls)
	{
		if (cls["BoostsV3"] != null)
		{
			for (int i = 0; i < cls["BoostsV3"].Count; i++)
			{
				BoosterType type = (BoosterType)cls["BoostsV3"][i]["Type"].AsInt;
				int count = cls["BoostsV3"][i]["Count"].AsInt;
				yield return new KeyValuePair<BoosterType, int>(type, count);
			}
		}
	}
}
