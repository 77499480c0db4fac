using System.Collections.Generic;
using Assets.Scripts.Core;
using SimpleJSON;

namespace Assets.Scripts.Quests
{
    /// <summary>
    /// Reads and writes the quest and booster blocks of a save in one save-format version.
    /// </summary>
    public interface ISaveSerializer
    {
        Dictionary<string, List<StorageController.SQuest>> ReadQuests(JSONClass cls, out string currentChapter, out int currentDayId);

        JSONObject SaveQuests(Dictionary<string, List<StorageController.SQuest>> cachedQuests);

        void SaveBoosters(JSONObject savesJson, Dictionary<BoosterType, int> boosters);

        IEnumerable<KeyValuePair<BoosterType, int>> ReadBoosters(JSONClass cls);
    }
}
