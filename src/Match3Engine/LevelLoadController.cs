/*
 * Finds, parses and builds match-3 levels, and tracks an optional run of levels played in order,
 * keeping all of its state in static members. GetFieldData reads a level's XML by number, caches
 * the last parsed field in currFieldData and picks that level's balance entry. LoadLevel and
 * CreateLevel turn the field data into a board and start a session, while GetLevelTasks turns the
 * same data into a goal list for the UI. SetLevelSequence must run before the other sequence
 * methods, because they index _levelSequence and read the length it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using UnityEngine.SocialPlatforms;

namespace Match3Engine
{
    /// <summary>
    /// Singleton component whose members, apart from Start and OnDestroy, are static and so outlive
    /// any one instance.
    /// </summary>
    public class LevelLoadController : MonoSingleton<LevelLoadController>
    {
        /// <summary>
        /// Last field parsed by GetFieldData, tagged with its level id. A repeat request for that
        /// id returns this same object, so changes such as fixedTasks persist between calls.
        /// </summary>
        public static Match3Level.FieldData currFieldData = null;
        /// <summary>
        /// Balance entry whose levelId matches the level most recently parsed, or null when no
        /// entry matches. It is not touched when GetFieldData answers from the cache.
        /// </summary>
        public static Match3Level.LevelBalance currLevelBalance;
        private static LevelSequenceMod _sequenceMode;
        /// <summary>
        /// Holds only the tail of the sequence: with CurrSequenceLength 10 and four items, the
        /// items cover positions 7 to 10.
        /// </summary>
        private static int[] _levelSequence;

        /// <summary>
        /// Balance table parsed from Levels/Match3Levels on the first GetFieldData call that finds
        /// the asset, then kept for the life of the process.
        /// </summary>
        private static Match3Level.LevelsBalance _levelsBalance;

        public static LevelSequenceMod SequenceMode
        {
            get { return _sequenceMode; }
        }

        /// <summary>
        /// 1-based position of the level last chosen by LoadLevelFromSequence.
        /// </summary>
        public static int CurrSequenceNum { get; private set; }
        /// <summary>
        /// Total sequence length as passed to SetLevelSequence. It may exceed the length of
        /// _levelSequence.
        /// </summary>
        public static int CurrSequenceLength { get; private set; }

        /// <summary>
        /// Последний загруженный уровень
        /// </summary>
        public static int LoadedLevelNum { get; private set; }

        public bool AutoLoad;
        public int[] debugLevelSequence;

        void Start()
        {
            if (AutoLoad)
            {
                int lvl = 1;

                // The sequence path is taken only when a mode is set and a non-empty array was
                // stored. Otherwise the level number comes from GameController, and its task panel
                // is shown after the level loads.
                if (SequenceMode != LevelSequenceMod.None && _levelSequence != null && _levelSequence.Length > 0)
                {
                    LoadLevelFromSequence(GetSeqFirstLevelNum());
                }
                else
                {
                    lvl = GameController.Instance.GetMatch3Level();

                    LoadLevel(lvl);

                    // Receives the same goal list that GetLevelTasks builds, which is null for a
                    // level with no goals.
                    HUDController.ShowTaskPanel(lvl, GetLevelTasks(lvl), 0.3f);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Statics survive the component, so the position, length and mode are cleared here.
            // _levelSequence stays assigned until the next SetLevelSequence.
            CurrSequenceNum = 0;
            CurrSequenceLength = 0;
            _sequenceMode = LevelSequenceMod.None;
        }

        public static void SetLevelSequence(LevelSequenceMod mod, int[] sequence, int seqLenght)
        {
            _sequenceMode = mod;

            // The mode is stored even on this early return. With None or an empty array, the
            // earlier array and counters are left as they were.
            if (mod == LevelSequenceMod.None || sequence.Length == 0)
                return;

            _levelSequence = sequence;

            CurrSequenceLength = seqLenght;
            // With seqLenght 10 and a 4-item array, CurrSequenceNum starts at 7.
            CurrSequenceNum = GetSeqFirstLevelNum();
        }

        public static bool IsSequenceComplete()
        {
            if (SequenceMode != LevelSequenceMod.None)
            {
                // True as soon as the position reaches the length, so position 10 of 10 already
                // counts while that level is current.
                return CurrSequenceNum >= CurrSequenceLength;
            }

            return false;
        }

        public static bool LoadNextLevelFromSequence()
        {
            // Past the end the number is rejected and this returns false.
            return LoadLevelFromSequence(CurrSequenceNum + 1);
        }

        public static bool RestartLevelSequence()
        {
            return LoadLevelFromSequence(GetSeqFirstLevelNum());
        }

        public static int GetSeqFirstLevelNum()
        {
            // Length 10 with a 4-item array gives 10 - 4 + 1 = 7. When the two lengths are equal,
            // the result is 1.
            return CurrSequenceLength - _levelSequence.Length + 1;
        }

        public static bool LoadLevelFromSequence(int num)
        {
            // Rejects the call when no mode is set or num falls outside 1..CurrSequenceLength,
            // leaving the position and LoadedLevelNum unchanged.
            if (SequenceMode != LevelSequenceMod.None && num > 0 && num <= CurrSequenceLength)
            {
                CurrSequenceNum = num;
                // With length 10 and 4 items, position 7 reads index 0 and position 10 reads index
                // 3.
                LoadedLevelNum = _levelSequence[CurrSequenceNum - 1 - (CurrSequenceLength - _levelSequence.Length)];
                // Only records the level number and opens the task window in sequence mode.
                // LoadLevel is not called here.
                UIMatch3TaskAdvancedWindow taw = UIMainController.Instance.GetWindow<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced");
                taw.OpenWindowSequence();
                return true;
            }

            return false;
        }

        public static void LoadCurrLevel()
        {
            LoadLevel(LoadedLevelNum);
        }

        public static void LoadLevel(int levelNum)
        {
            LoadedLevelNum = levelNum;

            // If no data exists for levelNum, CreateLevel returns without building anything, and
            // the session is still started.
            CreateLevel(GetFieldData(levelNum));

            SessionAssistant.main.StartSession(levelNum);
        }

        public static void CreateLevel(Match3Level.FieldData fieldData)
        {
            if (fieldData == null)
                return;

            FixLevelTasks(fieldData);

            Field field = new Field(fieldData.width, fieldData.height);

            // Clearing first keeps an earlier level's chips out of this level's set.
            ChipSet.Clear();
            foreach (Match3Level.Fruits fruit in fieldData.fruits)
            {
                ChipSet.AddChip(fruit.num, fruit.probability);
            }

            FieldAssistant.main.CreateField(field, fieldData);
        }

        public static Dictionary<string, KeyValuePair<int, int>> GetCurrLevelTasks()
        {
            return GetLevelTasks(LoadedLevelNum);
        }

        /// <summary>
        /// Возвращает список задач для уровня вида <локализованное название, номер задачи + необходимое количество>
        /// </summary>
        public static Dictionary<string, KeyValuePair<int, int>> GetLevelTasks(int levelNum)
        {
            Match3Level.FieldData fd = GetFieldData(levelNum);
            // Keys are display text and values pair a task id with its target count. An empty
            // dictionary is returned only when the level data is missing.
            Dictionary<string, KeyValuePair<int, int>> list = new Dictionary<string, KeyValuePair<int, int>>();

            if (fd == null)
            {
                return list;
            }

            FixLevelTasks(fd);

            // A photo id adds one item with id 11 and count 1.
            if (fd.photoFragment != null && !string.IsNullOrEmpty(fd.photoFragment.photoId))
            {
                list.Add(LocalizationUtils.GetPluralized("CollectGnome", "Match3", 1),
                         new KeyValuePair<int, int>(11, 1));
            }

            if (fd.jam != null)
            {
                list.Add(LocalizationUtils.GetPluralized("CollectJam", "Match3", fd.jam.total),
                        new KeyValuePair<int, int>(8, fd.jam.total));
            }

            if (fd.goal1 != null)
            {
                // colorId both picks the localization key and serves as the task id.
                // Dictionary.Add throws if two goals yield the same text.
                list.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fd.goal1.colorId], "Match3", fd.goal1.count),
                         new KeyValuePair<int, int>(fd.goal1.colorId, fd.goal1.count));
            }

            if (fd.goal2 != null)
            {
                list.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fd.goal2.colorId], "Match3", fd.goal2.count),
                         new KeyValuePair<int, int>(fd.goal2.colorId, fd.goal2.count));
            }

            if (fd.goal3 != null)
            {
                list.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fd.goal3.colorId], "Match3", fd.goal3.count),
                        new KeyValuePair<int, int>(fd.goal3.colorId, fd.goal3.count));
            }

            if (fd.yogurt != null)
            {
                // Honey uses Language.Get with count 0, so its text is not pluralized.
                list.Add(Language.Get("ClearHoney", "Match3"), new KeyValuePair<int, int>(16, 0));
            }

            if (fd.lizardSettings != null)
            {
                list.Add(LocalizationUtils.GetPluralized("CollectLizards", "Match3", fd.lizardSettings.squidLevelTarget),
                    new KeyValuePair<int, int>(15, fd.lizardSettings.squidLevelTarget));
            }

            if (fd.starGoal1 != null)
            {
                list.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fd.starGoal1.colorId], "Match3", fd.starGoal1.count),
                         new KeyValuePair<int, int>(fd.starGoal1.colorId, fd.starGoal1.count));
            }

            if (fd.starGoal2 != null)
            {
                list.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fd.starGoal2.colorId], "Match3", fd.starGoal2.count),
                         new KeyValuePair<int, int>(fd.starGoal2.colorId, fd.starGoal2.count));
            }

            int coinsForCollect = 0;
            // Each cell whose mud contains "coins" counts once: three such cells give one entry
            // with id 12 and count 3.
            foreach (Match3Level.LineData lineData in fd.lines)
            {
                foreach (Match3Level.CellData cellData in lineData.cells)
                {
                    if (!string.IsNullOrEmpty(cellData.mud) && cellData.mud.Contains("coins"))
                    {
                        coinsForCollect++;
                    }
                }
            }

            if (coinsForCollect > 0)
            {
                list.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[12], "Match3", coinsForCollect),
                        new KeyValuePair<int, int>(12, coinsForCollect));
            }

            // Returns null rather than an empty dictionary when there are no goals, so callers
            // must handle both null and empty.
            return list.Count > 0 ? list : null;
        }

        public static void FixLevelTasks(Match3Level.FieldData fieldData)
        {
            // Sets the flag once. Later calls with the same object do nothing, and null is
            // ignored.
            if (fieldData != null && !fieldData.fixedTasks)
            {
                fieldData.fixedTasks = true;
            }
        }

        public static Match3Level.FieldData GetFieldData(int levelNum)
        {
            // If the asset is absent, the table stays null and loading is tried again on the next
            // call.
            if (_levelsBalance == null)
            {
                TextAsset levelBalanceXML = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, "Levels/Match3Levels");
                if (levelBalanceXML)
                {
                    LevelLoaderXML reader = new LevelLoaderXML(new MemoryStream(levelBalanceXML.bytes));
                    _levelsBalance = reader.Load<Match3Level.LevelsBalance>();
                }
            }


            // Pads to at least three digits: 7 gives "st007" and 1234 gives "st1234".
            string levelId = "st" + levelNum.ToString("D3");

            // A cache hit skips the asset read and leaves currLevelBalance as it was.
            if (currFieldData != null && currFieldData.LevelId == levelId)
            {
                return currFieldData;
            }

            string levelPath = "Levels/" + levelId;
            TextAsset asset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, levelPath);

            // A missing asset leaves currFieldData holding the previous level.
            if (!asset)
            {
                Debug.Log("No such resource: " + levelPath);
                return null;
            }
            
            LevelLoaderXML loader = new LevelLoaderXML(new MemoryStream(asset.bytes));

            Match3Level.LevelData levelData = loader.Load<Match3Level.LevelData>();

            currFieldData = levelData.levelData;
            currFieldData.LevelId = levelId;

            // Reset before the search so that a level without a balance entry gets null rather
            // than the previous level's balance. The first match wins.
            currLevelBalance = null;
            foreach (var levelBalance in _levelsBalance.levels)
            {
                if (levelBalance.levelId == levelId)
                {
                    currLevelBalance = levelBalance;
                    break;
                }
            }

            return currFieldData;
        }
    }
}
