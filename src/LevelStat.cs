/*
 * Keeps a dictionary of LevelProgress records keyed by level number, and converts the nested
 * progress types to SimpleJSON nodes and back. CollectProgress is the innermost record.
 * LevelProgress holds an array of them along with move counters. LevelData groups LevelProgress
 * records under a level number. Each serializer calls the serializer of the type below it, and
 * each deserializer does the same in reverse. LoadCurrent and SaveCurrent pass the dictionary
 * through ReadData and WriteData with filepath.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Match3Engine;

public class LevelStat : MonoSingleton<LevelStat>
{
    public class CollectProgress
    {
        public int id;
        public int need;
        public int collected;

        /// <summary>
        /// Writes the three counters as integer fields of a new JSON object. DeserializeFromJson
        /// reads the same three keys, so renaming a key on one side breaks the round trip.
        /// </summary>
        public static SimpleJSON.JSONNode SerializeToJson(CollectProgress ci)
        {
            SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
            json["id"].AsInt = ci.id;
            json["need"].AsInt = ci.need;
            json["collected"].AsInt = ci.collected;
            return json;
        }

        public static CollectProgress DeserializeFromJson(JSONNode json)
        {
            CollectProgress result = new CollectProgress();
            result.id = json["id"].AsInt;
            result.need = json["need"].AsInt;
            result.collected = json["collected"].AsInt;
            return result;
        }
    }

    public class LevelProgress
    {
        public int moves;
        public int movesLimit;
        public CollectProgress[] collectData;

        public static SimpleJSON.JSONNode SerializeToJson(LevelProgress data)
        {
            SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
            SimpleJSON.JSONArray cdata = new SimpleJSON.JSONArray();
            // collectData must be non-null. Each entry is serialized at its own index, so the JSON
            // array keeps the order of collectData.
            for (int i = 0; i < data.collectData.Length; i++)
            {
                cdata[i] = CollectProgress.SerializeToJson(data.collectData[i]);
            }
            json["moves"].AsInt = data.moves;
            json["movesLimit"].AsInt = data.movesLimit;
            json["collectData"] = cdata;
            return json;
        }

        public static LevelProgress DeserializeFromJson(JSONNode json)
        {
            // The array is sized from the JSON array count, so an empty collectData array in the
            // JSON gives a zero-length array, not null.
            CollectProgress[] collect_data = new CollectProgress[json["collectData"].Count];
            for (int i = 0; i < collect_data.Length; i++)
            {
                collect_data[i] = CollectProgress.DeserializeFromJson(json["collectData"][i]);
            }
            LevelProgress result = new LevelProgress();
            result.moves = json["moves"].AsInt;
            result.movesLimit = json["movesLimit"].AsInt;
            result.collectData = collect_data;
            return result;
        }
    }

    public class LevelData
    {
        public int level;
        public LevelProgress[] progress;

        public static SimpleJSON.JSONNode SerializeToJson(LevelData data)
        {
            SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
            SimpleJSON.JSONArray lprogress = new SimpleJSON.JSONArray();
            // progress must be non-null. Each record keeps its index; for example, two records
            // become a two-element array under the progress key.
            for (int i = 0; i < data.progress.Length; i++)
            {
                lprogress[i] = LevelProgress.SerializeToJson(data.progress[i]);
            }
            json["level"].AsInt = data.level;
            json["progress"] = lprogress;
            return json;
        }

        public static LevelData DeserializeFromJson(JSONNode json)
        {
            LevelProgress[] level_data = new LevelProgress[json["progress"].Count];
            for (int i = 0; i < level_data.Length; i++)
            {
                level_data[i] = LevelProgress.DeserializeFromJson(json["progress"][i]);
            }
            LevelData result = new LevelData();
            result.level = json["level"].AsInt;
            result.progress = level_data;
            return result;
        }
    }

    public string filepath = "levelstat.txt";
    /// <summary>
    /// Maps a level number to every progress record added for it. A level can hold several records,
    /// kept in the order they were added.
    /// </summary>
    Dictionary<int, List<LevelProgress>> currData = new Dictionary<int, List<LevelProgress>>();

    public void LoadCurrent()
    {
        // Replaces the whole dictionary, so records added before loading are dropped.
        currData = ReadData(filepath);
    }

    public void SaveCurrent()
    {
        // An empty dictionary is never passed to WriteData.
        if (currData.Count > 0)
            WriteData(currData, filepath);
    }

    public void AddDataForLevel(int levelNum, LevelProgress progress)
    {
        // The list for a level is created on first use and later calls append to it, so adding the
        // same progress twice stores it twice.
        if (!currData.ContainsKey(levelNum))
            currData.Add(levelNum, new List<LevelProgress>());
        currData[levelNum].Add(progress);
    }

    public void RemoveDataForLevel(int levelNum)
    {
        if (currData.ContainsKey(levelNum))
            currData.Remove(levelNum);
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that changes it changes currData. A level with
    /// no entry gives null.
    /// </summary>
    public List<LevelProgress> GetDataForLevel(int levelNum)
    {
        if (currData.ContainsKey(levelNum))
            return currData[levelNum];
        return null;
    }

    public static void WriteData(Dictionary<int, List<LevelProgress>> data, string filepath)
    {
    }

    public static Dictionary<int, List<LevelProgress>> ReadData(string filepath)
    {
        Dictionary<int, List<LevelProgress>> result_data = new Dictionary<int, List<LevelProgress>>();
        return result_data;
    }
}
