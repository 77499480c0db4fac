/*
 * Persists player progress as one JSON document and restores it in stages. SaveAll gathers state
 * from Progress, the history objects and live scene systems reached through GameController, writes
 * the result to local storage and hands the same JSON to the game server. ReadAll fetches the
 * local JSON. ParseSaves then fills private caches and replaces the history objects, and the
 * parsed progress is swapped into Progress. Quests, buildings and the journal wait in the caches
 * until the matching Apply* method copies them into QuestSystem or GameController. A shared busy
 * flag makes SaveAll and ApplyQuestProgress back off while a read or save is running, and the same
 * class also stores and registers asset bundle lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Quests;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Server;
using CharacterSystem;
using static SocialServices;


namespace Assets.Scripts.Core
{
    /// <summary>
    /// Held as a MonoSingleton, so every caller of Instance shares the caches below and the live
    /// Progress and history objects.
    /// </summary>
    public class StorageController : MonoSingleton<StorageController>
    {
        /// <summary>
        /// In this class it is used only by SaveExists. The save itself is read and written through
        /// GlobalStorageController.Instance.LocalStorage.
        /// </summary>
        public const string SAVE_FILENAME = "data.json";
        public const string SETTINGS_FILENAME = "settings.xml";
        /// <summary>
        /// Format string with one slot for the major bundle version, filled by GetBundlesFileName;
        /// a major version of 3 gives bundles_gv3.json.
        /// </summary>
        public const string BUNDLES_FILENAME = "bundles_gv{0}.json";

        /// <summary>
        /// Set while ReadAll applies progress or SaveAll serializes. SaveAll returns early and
        /// ApplyQuestProgress returns false while it is set.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Cleared at the start of every ReadAll and set at its end.
        /// </summary>
        private bool _gameStarted;

        /// <summary>
        /// While true, SaveAll writes nothing. This class never sets it; ApplyLocationProgress
        /// clears it once the cached buildings have been applied to the scene.
        /// </summary>
        public bool WaitForReapply;

        /// <summary>
        /// Quest state per chapter or event-pack key. The serializer fills it in ReadQuests, and
        /// ApplyQuestProgress and SaveQuests consume it.
        /// </summary>
        private Dictionary<string, List<SQuest>> _cachedQuests;
        /// <summary>
        /// Building records. ReadLocation fills it from the save for ApplyLocationProgress, and
        /// SaveLocation rebuilds it from the scene on each save.
        /// </summary>
        private List<SBuilding> _cachedBuildings;
        /// <summary>
        /// Progress parsed by ReadProgress; it becomes the live Progress only when ApplyProgress
        /// runs. ReadInvitationHistory also reads two values from it as a fallback.
        /// </summary>
        private ProgressData _cachedProgress;
        /// <summary>
        /// Characters that take part in saving, keyed by character name. SaveCharacters writes
        /// every entry, including ones absent from the scene. It refreshes only entries already
        /// present, so a scene character is saved only after AddCharactersInCache or a read has put
        /// it here.
        /// </summary>
        private Dictionary<string, SCharacter> _cachedCharacters = new Dictionary<string, SCharacter>();
        /// <summary>
        /// Journal caches: ReadJournal fills them for ApplyJournalProgress, and SaveJournal
        /// rebuilds them from the live journal on each save.
        /// </summary>
        private List<string> _cachedJournalStory = new List<string>();
        private List<string> _cachedJournalFriends = new List<string>();
        private Dictionary<string, List<string>> _cachedJournalHistoricalPhotos = new Dictionary<string, List<string>>();
        /// <summary>
        /// Magic box caches, rebuilt on each save. On read, ReadMagicBox fills them and passes them
        /// straight to the magic box.
        /// </summary>
        private List<SSkins> _cachedMagicBoxCharacterSkins = new List<SSkins>();
        private List<SPets> _cachedMagicBoxPets = new List<SPets>();
        private List<SMyShop> _cachedMagicBoxMyShop = new List<SMyShop>();
        /// <summary>
        /// Set by SaveProgress from the scene camera, and ReadAll moves the camera there when it is
        /// not Vector3.zero. It is not written to the JSON, so it only carries a position within
        /// the running session.
        /// </summary>
        public Vector3 CameraPosition;

        /// <summary>
        /// Chapter and day come from the serializer's out parameters in ReadQuests.
        /// ApplyQuestProgress makes them current unless the chapter id is empty. ClearSaves resets
        /// them to empty and 0.
        /// </summary>
        private string _currentChapter;
        private int _currentDayId;
        /// <summary>
        /// False until a ReadAll gets past its busy check and finishes.
        /// </summary>
        public bool isReady { get; private set; }
        /// <summary>
        /// Live progress. ReadAll replaces the object instead of updating its fields, so references
        /// taken before a read keep pointing at the old instance.
        /// </summary>
        public ProgressData Progress;
        /// <summary>
        /// These history objects are replaced, not updated, by their Read* methods during
        /// ParseSaves, even when ReadAll later stops at its busy check.
        /// </summary>
        public IAPHistory IAPHistory;
        public DailyChallengeHistory DCHistory;
        public AdsHistory AdsHistory;
        public SessionsHistory SessionsHistory;
        public InvitationHistory InvitationHistory;

        /// <summary>
        /// Invoked by ReadAll right after Progress is replaced and before the camera is moved.
        /// </summary>
        public Action OnUserProgressLoaded;
        public IEnumerable<KeyValuePair<string, Chapter>> QuestManager { get; private set; }

        protected override void Init()
        {
            base.Init();
            // Keeps this object and its caches alive across scene loads; isReady stays false until
            // ReadAll completes.
            DontDestroyOnLoad(this);
            isReady = false;
        }

        /// <summary>
        /// Returns the time stamped by the last SaveAll, which takes it from
        /// DateTimeUtils.GetCurrentTime, or the loaded save time after a ReadAll.
        /// </summary>
        public int GetLastSessionTime()
        {
            return Progress.SaveTime;
        }

        /// <summary>
        /// Replaces each cache and history object with a fresh empty one, so values from a previous
        /// read cannot carry into the next. The magic box pet and shop lists are not reset here;
        /// ReadMagicBox clears them.
        /// </summary>
        private void ClearSaves()
        {
            _cachedProgress = new ProgressData();
            _cachedBuildings = new List<SBuilding>();
            _cachedCharacters = new Dictionary<string, SCharacter>();
            _cachedJournalFriends = new List<string>();
            _cachedJournalHistoricalPhotos = new Dictionary<string, List<string>>();
            _cachedMagicBoxCharacterSkins = new List<SSkins>();
            _cachedJournalStory = new List<string>();
            _cachedQuests = new Dictionary<string, List<SQuest>>();
            _currentChapter = string.Empty;
            _currentDayId = 0;
            Progress = new ProgressData();
            IAPHistory = new IAPHistory();
            DCHistory = new DailyChallengeHistory();
            AdsHistory = new AdsHistory();
            SessionsHistory = new SessionsHistory();
            InvitationHistory = new InvitationHistory();
        }

        /// <summary>
        /// Loads the local save and makes its progress live. Order matters: ClearSaves empties the
        /// old caches, and ParseSaves refills them while already replacing the history objects and
        /// the input dictionary. Only after that does the busy check decide whether Progress is
        /// swapped and listeners are told. Quests, locations and the journal are not applied here;
        /// they stay cached for the Apply* methods.
        /// </summary>
        public void ReadAll()
        {
            _gameStarted = false;

            // A null result is accepted. The readers in this class that test for a null save fall
            // back to fresh, empty data, and the serializer choice falls back to version 0, which
            // is SaveSerializerV1.
            var savesJson = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();

            ClearSaves();
            ParseSaves(savesJson);

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogFormat("Read All called, busy: {0}", _busy);
            }

            // Parsing has already run by this point. A call made while busy still refreshes the
            // caches and histories, but it skips swapping Progress and firing
            // OnUserProgressLoaded.
            if (_busy)
            {
                return;
            }
            _busy = true;

            // _gameStarted was cleared at the top of this method, so this branch and the next run
            // on every call that passes the busy check. ApplyProgress then replaces the empty
            // ProgressData with the parsed one.
            if (!_gameStarted)
            {
                Progress = new ProgressData();
            }
    
            if (!_gameStarted)
            {
                ApplyProgress();
            }

            if (OnUserProgressLoaded != null)
            {
                OnUserProgressLoaded();
            }

            // The camera moves only if SaveProgress captured a position earlier in this session; a
            // position of exactly Vector3.zero counts as none.
            var mainCamera = FindObjectOfType<CameraController>();
            if (mainCamera != null && CameraPosition != Vector3.zero)
            {
                mainCamera.MoveCameraToPosition(CameraPosition, mainCamera.defaultLerpValue, CameraController.CommandPriority.Default);
            }

            // These flags are set last, so isReady turns true only after OnUserProgressLoaded
            // listeners have run.
            _gameStarted = true;
            isReady = true;
            _busy = false;
        }

        /// <summary>
        /// Serializes all progress, then writes it locally and to the server. It returns without
        /// writing in four cases: in the Match3 scene unless fromMatch3 is true, while
        /// WaitForReapply is set, while ActionManager is running, or while _busy is held by another
        /// read or save.
        /// </summary>
        public void SaveAll(bool fromMatch3 = false)
        {
            if (!fromMatch3 && SceneLoader.Instance.CurrentSceneName == "Match3Scene")
            {
                return;
            }

            if (WaitForReapply)
            {
                return;
            }

            if (ActionManager.HasInstance && ActionManager.Instance.IsRunning)
            {
                return;
            }

            if (_busy)
            {
                return;
            }

            _busy = true;

            // Stamped before SaveProgress runs, so the JSON and GetLastSessionTime hold the same
            // time.
            Progress.SaveTime = DateTimeUtils.GetCurrentTime();

            // A save with no creation time takes the first launch time from IAPHistory, which
            // ReadIAPHistory restores. If that is also 0, CreateTime stays 0 and AddFieldIfNotZero
            // leaves it out of the JSON.
            if (Progress.CreateTime == 0)
            {
                Progress.CreateTime = IAPHistory.FirstLaunchUnixTime;
            }

            // Ensures at least one sign-in is recorded, so SaveProgress never drops this field.
            if (Progress.SignInCount == 0)
            {
                Progress.SignInCount = 1;
            }

            // Updated before SaveSessionsHistory reads its values further down.
            SessionsHistory.Update();

            // Saves are always written with the V3 serializer. Both version fields are stored;
            // GetSaveSerializerByJSON prefers VersionX, so a file written here reads back with V3
            // while Version stays 2.
            ISaveSerializer serializer = GetSaveSerializerByVersion(3);
            JSONObject jsonSaves = new JSONObject();
            jsonSaves.AddField("Version", 2);
            jsonSaves.AddField("VersionX", 3);
            jsonSaves.AddField("Progress", SaveProgress());
            jsonSaves.AddField("Mails", SaveMails());
            jsonSaves.AddField("ScheduledFUEs", SaveFue());
            jsonSaves.AddField("Fixes", SaveFixes());

            // Boosters and quests are written in the serializer's format; every other block is
            // built by the methods of this class.
            serializer.SaveBoosters(jsonSaves, Progress.Boosters);

            // Achievements and boost counters are added only when non-empty. ReadProgress checks
            // for each block and leaves the collection empty when the block is missing.
            if (Progress.CompletedAchievements.Count > 0)
            {
                jsonSaves.AddField("CompletedAchievements", SaveAchievements());
            }

            if (Progress.BoostsUsedCounter.Count > 0)
            {
                jsonSaves.AddField("BoostsUseData", SaveUsedBoostsData());
            }

            // The AddField order only fixes key order in the JSON; ParseSaves looks blocks up by
            // key and reads them in its own order.
            jsonSaves.AddField("CharactersData", SaveCharacters());
            jsonSaves.AddField("InputBlock", SaveInput());
            jsonSaves.AddField("LocationBlock", SaveLocation());
            jsonSaves.AddField("QuestsBlock", SaveQuests(serializer));
            jsonSaves.AddField("JournalBlock", SaveJournal());
            jsonSaves.AddField("MagicBoxBlock", SaveMagicBox());
            jsonSaves.AddField("DailyChallengesBlock", SaveDailyChallenges());
            jsonSaves.AddField("IAPHistoryBlock", SaveIAPHistory());
            jsonSaves.AddField("AdsHistoryBlock", SaveAdsHistory());
            jsonSaves.AddField("SHBlock", SaveSessionsHistory());
            jsonSaves.AddField("InviteBlock", SaveInvitationHistory());

            // The same JSONObject goes to local storage first, then to the server upload, and then
            // the session tracker saves the session.
            GlobalStorageController.Instance.LocalStorage.SaveUserProgress(jsonSaves);
            GameServer.Instance.UploadSave(jsonSaves);
            GameServer.Instance.SessionTracker.SaveSession();

            _busy = false;
        }

        /// <summary>
        /// Checks only for a file named data.json under persistentDataPath. It does not look at the
        /// data that LocalStorage.GetLocalSaves returns.
        /// </summary>
        public bool SaveExists()
        {
            return File.Exists(Application.persistentDataPath + "/" + SAVE_FILENAME);
        }

        /// <summary>
        /// Reads each block into a cache, a history object or a live system. ReadProgress must come
        /// before ReadInvitationHistory, which falls back to _cachedProgress when the save has no
        /// InviteBlock. One serializer, chosen from the version fields, handles both boosters and
        /// quests.
        /// </summary>
        private void ParseSaves(JSONClass savesJson)
        {
            ISaveSerializer serializer = GetSaveSerializerByJSON(savesJson);

            ReadProgress(savesJson, serializer);
            ReadCharacters(savesJson);
            ReadQuests(savesJson, serializer);
            ReadLocation(savesJson);
            ReadJournal(savesJson);
            ReadMagicBox(savesJson);
            ReadDailyChallenges(savesJson);
            ReadInput(savesJson);
            ReadIAPHistory(savesJson);
            ReadAdsHistory(savesJson);
            ReadSessionsHistory(savesJson);
            ReadInvitationHistory(savesJson);
        }

        /// <summary>
        /// Chooses the version from VersionX and falls back to Version when VersionX is missing or
        /// 0. For example, {VersionX:3, Version:2} gives 3 and V3, {Version:2} gives V2, and
        /// {Version:1} or a null save gives V1.
        /// </summary>
        private ISaveSerializer GetSaveSerializerByJSON(JSONClass savesJson)
        {
            int version = 0;
            if (savesJson != null)
            {
                version = savesJson["VersionX"].AsInt;
                if (version == 0)
                {
                    version = savesJson["Version"].AsInt;
                }
            }

            return GetSaveSerializerByVersion(version);
        }

        /// <summary>
        /// Mapping: 2 gives V2, 0 or 1 gives V1, and any other value gives V3, including 3, larger
        /// numbers and negatives.
        /// </summary>
        private ISaveSerializer GetSaveSerializerByVersion(int version)
        {
            switch (version)
            {
                case 2:
                    return new SaveSerializerV2();
                case 0:
                case 1:
                    return new SaveSerializerV1();
                default:
                    return new SaveSerializerV3();
            }
        }

        /// <summary>
        /// Builds the Progress block and also records the scene camera position into
        /// CameraPosition. Fields written with AddFieldIfTrue or AddFieldIfNotZero are left out
        /// when they are false or 0. ReadProgress reads a missing key as false or 0 through AsBool
        /// and AsInt, so those values survive the round trip.
        /// </summary>
        private JSONObject SaveProgress()
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Start Save progress");
            }

            JSONObject jsonObj = new JSONObject();

            var mainCamera = FindObjectOfType<CameraController>();
            if (mainCamera)
            {
                CameraPosition = mainCamera.GetPosition();
            }

            jsonObj.AddField("Hearts", Progress.Hearts);
            jsonObj.AddField("Coins", Progress.Coins);
            jsonObj.AddField("Stars", Progress.Stars);
            jsonObj.AddField("Match3Level", Progress.Match3Level);
            jsonObj.AddFieldIfTrue("Match3LevelStarted", Progress.Match3LevelStarted);
            jsonObj.AddFieldIfTrue("WaitingForNextHeart", Progress.WaitingForNextHeart);
            // Written as text; ReadProgress parses it back with AsInt, which reads numeric text.
            jsonObj.AddField("NextHeartRecoveryTime", Progress.NextHeartRecoveryTime.ToString());
            jsonObj.AddField("SaveTime", Progress.SaveTime);
            jsonObj.AddFieldIfNotZero("WinningStreak", Progress.WinningStreak);
            jsonObj.AddFieldIfNotZero("LosingStreak", Progress.LosingStreak);
            jsonObj.AddFieldIfTrue("UsedMesseges", Progress.UsedMessegesEver);
            jsonObj.AddFieldIfNotZero("InviteFriendsAttemts", Progress.InviteFriendsAttemtsCount);
            jsonObj.AddFieldIfNotZero("LastLevelWithInviteFriends", Progress.LastLevelWithInviteFriends);
            jsonObj.AddFieldIfNotZero("FacebookReminderAttemtsCount", Progress.FacebookReminderAttemtsCount);
            jsonObj.AddFieldIfNotZero("LastLevelWithFacebookReminder", Progress.LastLevelWithFacebookReminder);
            jsonObj.AddFieldIfNotZero("LevelsRow", Progress.LevelsInRowWithOutFail);
            jsonObj.AddFieldIfNotZero("LastLevelCompleted", Progress.LastLevelCompleted);
            jsonObj.AddFieldIfNotZero("CurrentAndroidVersion", Progress.CurrentAndroidVersion);
            jsonObj.AddFieldIfNotZero("CurrentIOSVersion", Progress.CurrentIOSVersion);
            jsonObj.AddFieldIfTrue("EverFbLogin", Progress.EverLoginToFacebook);
            jsonObj.AddFieldIfTrue("EverClickRateUs", Progress.EverClickRateUs);
            jsonObj.AddFieldIfTrue("EverClickFollowUs", Progress.EverClickFollowUs);
            jsonObj.AddFieldIfTrue("FbRewardReceived", Progress.FbRewardReceived);
            jsonObj.AddFieldIfTrue("InviteeChecked", Progress.InviteeChecked);
            jsonObj.AddFieldIfNotZero("RateUsAttempts", Progress.RateUsAttempts);
            jsonObj.AddFieldIfNotZero("FollowUsAttempts", Progress.FollowUsAttempts);
            jsonObj.AddFieldIfNotZero("LastLevelWithFollowUs", Progress.LastLevelWithFollowUs);
            jsonObj.AddFieldIfNotZero("LastLevelWithRateUs", Progress.LastLevelWithRateUs);
            jsonObj.AddFieldIfNotZero("CreateTime", Progress.CreateTime);
            // The int cast drops any fractional part before writing, so 125.7 would be stored as
            // 125.
            jsonObj.AddFieldIfNotZero("PlayDuration", (int)Progress.PlayDuration);
            jsonObj.AddFieldIfNotZero("SignInCount", Progress.SignInCount);
            jsonObj.AddFieldIfNotZero("AdsViews", Progress.AdsViews);
            jsonObj.AddFieldIfNotZero("M3Reached", Progress.M3LevelReached);
            jsonObj.AddFieldIfNotZero("Retention", Progress.Retention);
            jsonObj.AddFieldIfNotZero("CoinsSpentCD", Progress.CoinsSpendCurrentDay);
            jsonObj.AddFieldIfNotZero("AdsViewsCD", Progress.AdsViewsCurrentDay);
            return jsonObj;
        }

        /// <summary>
        /// Each mail becomes an object with a Name key (capital N), and ReadProgress looks up the
        /// same key.
        /// </summary>
        private JSONObject SaveMails()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in Progress.Mails)
            {
                JSONObject jsonItem = new JSONObject();
                jsonItem.AddField("Name", item);
                jsonArray.Add(jsonItem);
            }
            return jsonArray;
        }

        /// <summary>
        /// Scheduled FUEs use a lowercase name key, unlike mails; ReadProgress uses the matching
        /// spelling for each.
        /// </summary>
        private JSONObject SaveFue()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in Progress.ScheduledFUEs)
            {
                JSONObject jsonItem = new JSONObject();
                jsonItem.AddField("name", item);
                jsonArray.Add(jsonItem);
            }
            return jsonArray;
        }

        /// <summary>
        /// Fix entries are added to the array as they are, with no wrapping object, and
        /// ReadProgress reads each element directly.
        /// </summary>
        private JSONObject SaveFixes()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var fix in Progress.ProgressFixes)
            {
                jsonArray.Add(fix);
            }
            return jsonArray;
        }

        /// <summary>
        /// Each boost counter becomes an object of the form {id, useCount}.
        /// </summary>
        private JSONObject SaveUsedBoostsData()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in Progress.BoostsUsedCounter)
            {
                JSONObject jsonItem = new JSONObject();
                jsonItem.AddField("id", item.Key);
                jsonItem.AddField("useCount", item.Value);
                jsonArray.Add(jsonItem);
            }
            return jsonArray;
        }

        /// <summary>
        /// Achievement ids are stored by their enum name and read back with Enum.Parse, so renaming
        /// an AchievementIds member makes saves holding the old name fail to parse.
        /// </summary>
        private JSONObject SaveAchievements()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in Progress.CompletedAchievements)
            {
                JSONObject jsonItem = new JSONObject();
                jsonItem.AddField("name", item.Key.ToString());
                jsonItem.AddField("isReported", item.Value);
                jsonArray.Add(jsonItem);
            }
            return jsonArray;
        }

        /// <summary>
        /// Builds a fresh ProgressData from the Progress block and several top-level blocks; with a
        /// null save every field keeps ProgressData's defaults. Boosters, Mails, ScheduledFUEs,
        /// ProgressFixes and BoostsUsedCounter are added to whatever the new ProgressData already
        /// holds.
        /// </summary>
        private void ReadProgress(JSONClass cls, ISaveSerializer serializer)
        {
            _cachedProgress = new ProgressData();

            if (cls != null)
            {
                _cachedProgress.Hearts = cls["Progress"]["Hearts"].AsInt;
                _cachedProgress.Coins = cls["Progress"]["Coins"].AsInt;
                _cachedProgress.Stars = cls["Progress"]["Stars"].AsInt;
                _cachedProgress.Match3Level = cls["Progress"]["Match3Level"].AsInt;
                _cachedProgress.Match3LevelStarted = cls["Progress"]["Match3LevelStarted"].AsBool;
                _cachedProgress.WaitingForNextHeart = cls["Progress"]["WaitingForNextHeart"].AsBool;
                _cachedProgress.NextHeartRecoveryTime = cls["Progress"]["NextHeartRecoveryTime"].AsInt;
                _cachedProgress.SaveTime = cls["Progress"]["SaveTime"].AsInt;
                // LastUpdateTime starts out equal to the loaded save time.
                _cachedProgress.LastUpdateTime = _cachedProgress.SaveTime;
                _cachedProgress.WinningStreak = cls["Progress"]["WinningStreak"].AsInt;
                _cachedProgress.LosingStreak = cls["Progress"]["LosingStreak"].AsInt;
                _cachedProgress.UsedMessegesEver = cls["Progress"]["UsedMesseges"].AsBool;
                _cachedProgress.InviteFriendsAttemtsCount = cls["Progress"]["InviteFriendsAttemts"].AsInt;
                _cachedProgress.LastLevelWithInviteFriends = cls["Progress"]["LastLevelWithInviteFriends"].AsInt;
                _cachedProgress.LastLevelWithFacebookReminder = cls["Progress"]["LastLevelWithFacebookReminder"].AsInt;
                _cachedProgress.FacebookReminderAttemtsCount = cls["Progress"]["FacebookReminderAttemtsCount"].AsInt;
                _cachedProgress.LevelsInRowWithOutFail = cls["Progress"]["LevelsRow"].AsInt;
                _cachedProgress.LastLevelCompleted = cls["Progress"]["LastLevelCompleted"].AsInt;
                _cachedProgress.CurrentAndroidVersion = cls["Progress"]["CurrentAndroidVersion"].AsInt;
                _cachedProgress.CurrentIOSVersion = cls["Progress"]["CurrentIOSVersion"].AsInt;
                _cachedProgress.EverLoginToFacebook = cls["Progress"]["EverFbLogin"].AsBool;
                _cachedProgress.EverClickRateUs = cls["Progress"]["EverClickRateUs"].AsBool;
                _cachedProgress.EverClickFollowUs = cls["Progress"]["EverClickFollowUs"].AsBool;
                _cachedProgress.InviteeChecked = cls["Progress"]["InviteeChecked"].AsBool;
                _cachedProgress.FbRewardReceived = cls["Progress"]["FbRewardReceived"].AsBool;
                _cachedProgress.FollowUsAttempts = cls["Progress"]["FollowUsAttempts"].AsInt;
                _cachedProgress.RateUsAttempts = cls["Progress"]["RateUsAttempts"].AsInt;
                _cachedProgress.LastLevelWithFollowUs = cls["Progress"]["LastLevelWithFollowUs"].AsInt;
                _cachedProgress.LastLevelWithRateUs = cls["Progress"]["LastLevelWithRateUs"].AsInt;
                _cachedProgress.CreateTime = cls["Progress"]["CreateTime"].AsInt;
                _cachedProgress.PlayDuration = cls["Progress"]["PlayDuration"].AsInt;
                _cachedProgress.SignInCount = cls["Progress"]["SignInCount"].AsInt;
                _cachedProgress.AdsViews = cls["Progress"]["AdsViews"].AsInt;
                _cachedProgress.M3LevelReached = cls["Progress"]["M3Reached"].AsInt;
                _cachedProgress.Retention = cls["Progress"]["Retention"].AsInt;
                _cachedProgress.CoinsSpendCurrentDay = cls["Progress"]["CoinsSpentCD"].AsInt;
                _cachedProgress.AdsViewsCurrentDay = cls["Progress"]["AdsViewsCD"].AsInt;

                // SaveProgress does not write these two keys. They are read so that
                // ReadInvitationHistory can use them when a save has no InviteBlock.
                _cachedProgress.FriendsInvited = cls["Progress"]["Invites"].AsInt;
                _cachedProgress.InviterSocialId = cls["Progress"]["InviterSocialId"];

                _cachedProgress.CompletedAchievements = new Dictionary<AchievementIds, bool>();
                if (cls["CompletedAchievements"] != null)
                {
                    for (var i = 0; i < cls["CompletedAchievements"].Count; i++)
                    {
                        var name = cls["CompletedAchievements"][i]["name"];
                        var isReported = cls["CompletedAchievements"][i]["isReported"].AsBool;
                        // Enum.Parse throws on a name that is not an AchievementIds member, and
                        // Add throws if a name appears twice. Neither exception is caught in this
                        // class, so it leaves ReadAll.
                        var enumItem = (AchievementIds)Enum.Parse(typeof(AchievementIds), name);
                        _cachedProgress.CompletedAchievements.Add(enumItem, isReported);
                    }
                }

                if (cls["BoostsUseData"] != null)
                {
                    for (var i = 0; i < cls["BoostsUseData"].Count; i++)
                    {
                        var id = cls["BoostsUseData"][i]["id"];
                        var useCount = cls["BoostsUseData"][i]["useCount"].AsInt;
                        _cachedProgress.BoostsUsedCounter.Add(id, useCount);
                    }
                }

                if (cls["Mails"] != null)
                {
                    for (var i = 0; i < cls["Mails"].Count; i++)
                    {
                        var item = cls["Mails"][i]["Name"];
                        // Repeated mail names in the save are skipped, so each name is kept once.
                        if (_cachedProgress.Mails.Contains(item))
                        {
                            continue;
                        }
                        _cachedProgress.Mails.Add(item);
                    }
                }

                // Saved booster values overwrite entries that Boosters already holds, and new keys
                // are added. For example, existing {A:0, B:0} and saved {B:5, C:1} give {A:0, B:5,
                // C:1}.
                var boosters = serializer.ReadBoosters(cls);
                foreach (var booster in boosters)
                {
                    var key = booster.Key;
                    var val = booster.Value;

                    if (_cachedProgress.Boosters.ContainsKey(key))
                    {
                        _cachedProgress.Boosters[key] = val;
                    }
                    else
                    {
                        _cachedProgress.Boosters.Add(key, val);
                    }
                }

                if (cls["ScheduledFUEs"] != null)
                {
                    for (var i = 0; i < cls["ScheduledFUEs"].Count; i++)
                    {
                        var item = cls["ScheduledFUEs"][i]["name"];
                        // Unlike mails, FUE names are not de-duplicated.
                        _cachedProgress.ScheduledFUEs.Add(item);
                    }
                }

                if (cls["Fixes"] != null)
                {
                    for (var i = 0; i < cls["Fixes"].Count; i++)
                    {
                        var item = cls["Fixes"][i];
                        _cachedProgress.ProgressFixes.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the cached progress live. The cached object itself becomes Progress, so later
        /// changes to Progress also show in _cachedProgress until the next read replaces it.
        /// </summary>
        public void ApplyProgress()
        {
            if (_cachedProgress != null)
            {
                Progress = _cachedProgress;
            }
            else
            {
                Progress = new ProgressData();
            }
        }

        /// <summary>
        /// Refreshes the cached characters from the scene, then writes the whole cache. Null scene
        /// entries are only logged. Other scene characters are updated only if their name is
        /// already cached, and cached characters missing from the scene are still written with
        /// their last stored data.
        /// </summary>
        private JSONObject SaveCharacters()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            var chars = GameController.Instance.GetAllCharacters();
            foreach (var item in chars)
            {
                if (item.Value == null)
                {
                    if (ResourceManager.GetGeneralSettings().DebugMode)
                    {
                        Debug.LogFormat("Character {0} has in charactersList, but not been in the scene", item);
                    }
                }
                else
                {
                    // A character flagged IsDeleteAfterMove is dropped from the cache, so it is
                    // not written and SpawnSavedCharacters will not bring it back after the next
                    // read.
                    if (item.Value.MovementController != null && item.Value.MovementController.IsDeleteAfterMove)
                    {
                        if (_cachedCharacters.ContainsKey(item.Key))
                        {
                            _cachedCharacters.Remove(item.Key);
                        }
                    }
                    else
                    {
                        if (_cachedCharacters.ContainsKey(item.Key))
                        {
                            // A new SCharacter replaces the entry because the struct is stored by
                            // value in the dictionary; editing a copy would leave the cache
                            // unchanged.
                            var newChar = new SCharacter();
                            newChar.Position = item.Value.GetPosition();
                            newChar.Rotation = item.Value.GetRotation();
                            var idleenabled = item.Value.CharacterAI != null && item.Value.CharacterAI.IsEnabled;
                            newChar.IdleEnabled = idleenabled;
                            newChar.PrefabName = item.Value.gameObject.name;
                            newChar.CurrentSkinId = item.Value.GetCurrentCharacterSkin();
                            _cachedCharacters[item.Key] = newChar;
                        }
                    }
                }
            }

            // Every cache entry is written, whether or not it was refreshed from the scene above.
            foreach (var item in _cachedCharacters)
            {
                JSONObject jsonItem = new JSONObject();
                jsonItem.AddField("name", item.Key);
                jsonItem.AddField("prefabname", item.Value.PrefabName);
                jsonItem.AddField("currentskin", item.Value.CurrentSkinId);
                jsonItem.AddFieldIfTrue("idleenabled", item.Value.IdleEnabled);
                // Zero coordinates are left out, and ReadCharacters reads missing ones as 0, so a
                // character at (0, 2, 0) is stored with only y.
                jsonItem.AddFieldIfNotZero("x", item.Value.Position.x);
                jsonItem.AddFieldIfNotZero("y", item.Value.Position.y);
                jsonItem.AddFieldIfNotZero("z", item.Value.Position.z);
                jsonItem.AddFieldIfNotZero("rx", item.Value.Rotation.x);
                jsonItem.AddFieldIfNotZero("ry", item.Value.Rotation.y);
                jsonItem.AddFieldIfNotZero("rz", item.Value.Rotation.z);
                jsonArray.Add(jsonItem);
            }

            return jsonArray;
        }

        /// <summary>
        /// Rebuilds the character cache from CharactersData. If a name appears twice, the later
        /// entry wins. Missing position or rotation parts read as 0.
        /// </summary>
        private void ReadCharacters(JSONClass cls)
        {
            _cachedCharacters.Clear();

            if (cls == null)
            {
                return;
            }

            // A missing CharactersData block has Count 0, so the loop does not run.
            for (var i = 0; i < cls["CharactersData"].Count; i++)
            {
                var name = cls["CharactersData"][i]["name"];
                var x = cls["CharactersData"][i]["x"].AsFloat;
                var y = cls["CharactersData"][i]["y"].AsFloat;
                var z = cls["CharactersData"][i]["z"].AsFloat;
                var rx = cls["CharactersData"][i]["rx"].AsFloat;
                var ry = cls["CharactersData"][i]["ry"].AsFloat;
                var rz = cls["CharactersData"][i]["rz"].AsFloat;

                var newCharacter = new SCharacter();
                newCharacter.PrefabName = cls["CharactersData"][i]["prefabname"].Value;
                newCharacter.CurrentSkinId = cls["CharactersData"][i]["currentskin"].Value;
                newCharacter.IdleEnabled = cls["CharactersData"][i]["idleenabled"].AsBool;
                newCharacter.Position = new Vector3(x, y, z);
                newCharacter.Rotation = new Vector3(rx, ry, rz);
                if (_cachedCharacters.ContainsKey(name))
                {
                    _cachedCharacters[name] = newCharacter;
                }
                else
                {
                    _cachedCharacters.Add(name, newCharacter);
                }
            }
        }

        /// <summary>
        /// Opts a character into saving by storing its current prefab name, skin, idle flag and
        /// transform under its characterName. An existing entry is replaced.
        /// </summary>
        public void AddCharactersInCache(BaseCharacter chr)
        {
            var newCharacter = new SCharacter();
            newCharacter.PrefabName = chr.gameObject.name;
            newCharacter.CurrentSkinId = chr.GetCurrentCharacterSkin();
            var idleenabled = chr.CharacterAI != null && chr.CharacterAI.IsEnabled;
            newCharacter.IdleEnabled = idleenabled;

            newCharacter.Position = chr.GetPosition();
            newCharacter.Rotation = chr.GetRotation();

            if (_cachedCharacters.ContainsKey(chr.characterName))
            {
                _cachedCharacters[chr.characterName] = newCharacter;
            }
            else
            {
                _cachedCharacters.Add(chr.characterName, newCharacter);
            }
        }

        public bool IsCharacterInCacheByName(string name)
        {
            return _cachedCharacters.ContainsKey(name);
        }

        /// <summary>
        /// Once the entry is removed, the next SaveAll no longer writes this character.
        /// </summary>
        public void RemoveCharacterFromCache(BaseCharacter chr)
        {
            if (_cachedCharacters.ContainsKey(chr.characterName))
            {
                _cachedCharacters.Remove(chr.characterName);
            }
        }

        /// <summary>
        /// Creates scene instances for cached characters that are not already present. A name is
        /// skipped only when GameController lists it with a non-null value, so a listed null entry
        /// is spawned again. An empty saved prefab name falls back to the character name. Nothing
        /// spawns in the Match3 scene; this check uses SceneManager, while SaveAll uses
        /// SceneLoader.
        /// </summary>
        public void SpawnSavedCharacters()
        {
            if (SceneManager.GetActiveScene().name == "Match3Scene")
            {
                return;
            }

            foreach (var item in _cachedCharacters)
            {
                var gc = GameController.Instance;
                if (gc.GetAllCharacters().ContainsKey(item.Key))
                {
                    if (gc.GetAllCharacters()[item.Key] != null)
                    {
                        continue;
                    }
                }

                if (ResourceManager.GetGeneralSettings().DebugMode)
                {
                    Debug.LogFormat("Spawning {0}", item.Key);
                }

                var prefabName = item.Value.PrefabName;
                if (string.IsNullOrEmpty(item.Value.PrefabName))
                {
                    prefabName = item.Key;
                }

                gc.CreateCharacterInScene(prefabName, item.Value.Position, item.Value.Rotation, item.Value.IdleEnabled, item.Value.CurrentSkinId);
            }
        }

        /// <summary>
        /// Quest serialization is left to the serializer, which SaveAll always passes as V3,
        /// together with the cache filled by ReadQuests.
        /// </summary>
        private JSONObject SaveQuests(ISaveSerializer serializer)
        {
            JSONObject jsonArray = serializer.SaveQuests(_cachedQuests);

            return jsonArray;
        }

        /// <summary>
        /// Besides the quest cache, the serializer outputs the saved current chapter and day into
        /// the fields that ApplyQuestProgress reads.
        /// </summary>
        private void ReadQuests(JSONClass cls, ISaveSerializer serializer)
        {
            _cachedQuests = serializer.ReadQuests(cls, out _currentChapter, out _currentDayId);
        }

        /// <summary>
        /// Copies cached quest state into QuestSystem. It returns false and changes nothing while
        /// _busy is held or when no quests were read; otherwise it returns true. Each cache key is
        /// looked up both as a chapter and as an event pack, and both are updated when both exist.
        /// </summary>
        public bool ApplyQuestProgress()
        {
            if (_busy)
            {
                return false;
            }

            if (_cachedQuests == null)
            {
                return false;
            }

            foreach (var item in _cachedQuests)
            {
                if (QuestSystem.Instance.Chapters.ContainsKey(item.Key))
                {
                    var chapter = QuestSystem.Instance.Chapters[item.Key];
                    // Each restored chapter starts at day 1 here. The saved day is set at the end,
                    // and only for the saved current chapter.
                    chapter.CurrentDayId = 1;

                    foreach (var quest in item.Value)
                    {
                        // Every day of the chapter is searched, so a quest name that appears in
                        // several days is restored in each of them.
                        foreach (var day in chapter.Days)
                        {
                            if (day.Value.Quests.ContainsKey(quest.Name))
                            {
                                day.Value.Quests[quest.Name].Status = quest.State;
                                day.Value.Quests[quest.Name].TimedBuilding = quest.TimedBuilding;
                                // A quest in Building or Complete makes its QuestsOnStart
                                // available, and a Complete quest also makes its QuestsOnFinish
                                // available. Only ids within the same day are touched. Entries are
                                // handled in cache order, so a dependant that comes later in the
                                // loop has its own saved status set after this call.
                                if (day.Value.Quests[quest.Name].Status == Quest.State.Building ||
                                    day.Value.Quests[quest.Name].Status == Quest.State.Complete)
                                {
                                    foreach (var questId in day.Value.Quests[quest.Name].QuestsOnStart)
                                    {
                                        if (day.Value.Quests.ContainsKey(questId))
                                        {
                                            day.Value.Quests[questId].MakeAvailable(false);
                                        }
                                    }
                                }

                                if (day.Value.Quests[quest.Name].Status == Quest.State.Complete)
                                {
                                    foreach (var questId in day.Value.Quests[quest.Name].QuestsOnFinish)
                                    {
                                        if (day.Value.Quests.ContainsKey(questId))
                                        {
                                            day.Value.Quests[questId].MakeAvailable(false);
                                        }
                                    }
                                }

                                // Timers resume only for timed quests that are still open:
                                // DurationTotal must be positive and the quest must be neither
                                // Complete nor Locked. RestartTimer receives the saved end time,
                                // not a fresh duration.
                                if (quest.DurationTotal > 0 &&
                                    day.Value.Quests[quest.Name].Status != Quest.State.Complete &&
                                    day.Value.Quests[quest.Name].Status != Quest.State.Locked)
                                {
                                    day.Value.Quests[quest.Name].DurationTotal = quest.DurationTotal;
                                    day.Value.Quests[quest.Name].RestartTimer(quest.EndTime);  
                                }
                            }
                        }
                    }
                }
                // Event packs follow the same restore rules as chapter days, applied to the flat
                // EventPackQuests dictionary.
                if (QuestSystem.Instance.EventPacks.ContainsKey(item.Key))
                {
                    var eventPack = QuestSystem.Instance.EventPacks[item.Key];
                    foreach (var quest in item.Value)
                    {
                        if (eventPack.EventPackQuests.ContainsKey(quest.Name))
                        {
                            eventPack.EventPackQuests[quest.Name].Status = quest.State;
                            eventPack.EventPackQuests[quest.Name].TimedBuilding = quest.TimedBuilding;
                            if (eventPack.EventPackQuests[quest.Name].Status == Quest.State.Building ||
                                eventPack.EventPackQuests[quest.Name].Status == Quest.State.Complete)
                            {
                                foreach (var questId in eventPack.EventPackQuests[quest.Name].QuestsOnStart)
                                {
                                    if (eventPack.EventPackQuests.ContainsKey(questId))
                                    {
                                        eventPack.EventPackQuests[questId].MakeAvailable(false);
                                    }
                                }
                            }

                            if (eventPack.EventPackQuests[quest.Name].Status == Quest.State.Complete)
                            {
                                foreach (var questId in eventPack.EventPackQuests[quest.Name].QuestsOnFinish)
                                {
                                    if (eventPack.EventPackQuests.ContainsKey(questId))
                                    {
                                        eventPack.EventPackQuests[questId].MakeAvailable(false);
                                    }
                                }
                            }

                            if (quest.DurationTotal > 0 &&
                                eventPack.EventPackQuests[quest.Name].Status != Quest.State.Complete &&
                                eventPack.EventPackQuests[quest.Name].Status != Quest.State.Locked)
                            {
                                eventPack.EventPackQuests[quest.Name].DurationTotal = quest.DurationTotal;
                                eventPack.EventPackQuests[quest.Name].RestartTimer(quest.EndTime);
                            }
                        }
                    }
                }
            }
            // An empty chapter id, as left by ClearSaves, leaves QuestSystem's current chapter
            // unchanged.
            if (_currentChapter != string.Empty)
            {
                QuestSystem.Instance.CurrentChaperId = _currentChapter;
                QuestSystem.Instance.GetCurrentChapter().CurrentDayId = _currentDayId;
            }

            return true;
        }

        /// <summary>
        /// Writes only buildings whose state differs from the default; ApplyLocationProgress leaves
        /// buildings missing from the list as they are. Only purchased skins are listed, and the
        /// Skins key is left out when there are none. _cachedBuildings is rebuilt to match what is
        /// written.
        /// </summary>
        private JSONObject SaveLocation()
        {
            JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            _cachedBuildings = new List<SBuilding>();
            foreach (var item in GameController.Instance.Locations.GetBuildings())
            {
                var building = item.Value;

                if (building.IsDefaultState())
                {
                    continue;
                }

                JSONObject jsonItem = new JSONObject();
                jsonItem.AddField("name", building.buildingName);
                jsonItem.AddField("state", building.CurrentState.ToString());
                jsonItem.AddField("currentskin", building.CurrentSkin);
                // The struct is declared without new. C# requires every field of such a local to
                // be assigned before it is used, and all four are assigned before the Add.
                SBuilding cachedBuilding;
                cachedBuilding.Name = building.buildingName;
                cachedBuilding.State = building.CurrentState;
                cachedBuilding.CurrentSkin = building.CurrentSkin;
                cachedBuilding.Skins = new List<string>();

                JSONObject skinArray = new JSONObject(JSONObject.Type.ARRAY);
                foreach (var kv in building.SkinOptions)
                {
                    var skin = kv.Value;
                    if (!skin.Purchased)
                    {
                        continue;
                    }
                    JSONObject skinItem = new JSONObject();
                    skinItem.AddField("skin", skin.Name);
                    cachedBuilding.Skins.Add(skin.Name);
                    skinArray.Add(skinItem);
                }

                if (skinArray.Count > 0)
                {
                    jsonItem.AddField("Skins", skinArray);
                }

                _cachedBuildings.Add(cachedBuilding);
                jsonArray.Add(jsonItem);
            }
            return jsonArray;
        }

        /// <summary>
        /// Rebuilds the building cache. The state string goes through Enum.Parse, so a missing or
        /// unknown state throws out of the read. A missing Skins array has Count 0, and repeated
        /// skin names are stored once.
        /// </summary>
        private void ReadLocation(JSONClass cls)
        {
            _cachedBuildings = new List<SBuilding>();
            if (cls == null)
            {
                return;
            }
            for (var i = 0; i < cls["LocationBlock"].Count; i++)
            {
                SBuilding newBuilding;
                newBuilding.Skins = new List<string>();
                newBuilding.Name = cls["LocationBlock"][i]["name"];
                newBuilding.CurrentSkin = cls["LocationBlock"][i]["currentskin"];
                newBuilding.State = (Building.State)Enum.Parse(typeof(Building.State), cls["LocationBlock"][i]["state"]);
                for (var j = 0; j < cls["LocationBlock"][i]["Skins"].Count; j++)
                {
                    var skinName = cls["LocationBlock"][i]["Skins"][j]["skin"];
                    if (newBuilding.Skins.Contains(skinName))
                    {
                        continue;
                    }
                    newBuilding.Skins.Add(skinName);
                }
                _cachedBuildings.Add(newBuilding);
            }
        }

        /// <summary>
        /// Applies cached buildings to scene buildings found by name. Listed skins are marked
        /// purchased first, then the initial state and skin are set. Empty skin names, skins the
        /// building does not offer and buildings missing from the scene are ignored. Returns false
        /// when nothing was read; otherwise it clears WaitForReapply so that SaveAll writes again.
        /// </summary>
        public bool ApplyLocationProgress()
        {
            if (_cachedBuildings == null)
            {
                return false;
            }

            foreach (var item in _cachedBuildings)
            {
                if (GameController.Instance.Locations.GetBuildings().ContainsKey(item.Name))
                {
                    var building = GameController.Instance.Locations.GetBuildingByName(item.Name);
                    foreach (var skin in item.Skins)
                    {
                        if (string.IsNullOrEmpty(skin))
                        {
                            continue;
                        }

                        if (building.SkinOptions.ContainsKey(skin))
                        {
                            building.SkinOptions[skin].Purchased = true;
                        }
                    }

                    building.SetInitialState(item.State);
                    building.SetInitialSkin(item.CurrentSkin);
                }
            }

            WaitForReapply = false;
            return true;
        }

        /// <summary>
        /// Writes three magic box arrays from live data and rebuilds the matching caches. For pets,
        /// the isaval key holds the Unlocked flag, and ReadMagicBox reads it back into Unlocked.
        /// For skins and shop items, isaval holds Available.
        /// </summary>
        private JSONObject SaveMagicBox()
        {
            JSONObject jsonObj = new JSONObject();
            _cachedMagicBoxCharacterSkins.Clear();
            _cachedMagicBoxPets.Clear();
            _cachedMagicBoxMyShop.Clear();

            JSONObject jsonArr = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var skinItem in GameController.Instance.MagicBox.GetAllCharacterSkins())
            {
                SSkins newS;
                var jsonAnm = new JSONObject();
                newS.Id = skinItem.Id;

                newS.Unlocked = skinItem.Unlocked;
                newS.IsAvailable = false || skinItem.Available;
                jsonAnm.AddField("id", skinItem.Id);
                jsonAnm.AddFieldIfTrue("isaval", skinItem.Available);
                jsonAnm.AddFieldIfTrue("unlocked", skinItem.Unlocked);

                _cachedMagicBoxCharacterSkins.Add(newS);
                jsonArr.Add(jsonAnm);
            }

            jsonObj.AddField("CharacterSkins", jsonArr);

            JSONObject jsonArrPets = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var petItem in GameController.Instance.MagicBox.GetAllPetAnimals())
            {
                SPets newP = new SPets();
                var jsonAnm = new JSONObject();
                newP.Id = petItem.Id;
                newP.Unlocked = false || petItem.Unlocked;
                newP.CurrentEatingCount = petItem.CurrentEatingCount;
                newP.LastEatTime = petItem.LastEatTime;

                jsonAnm.AddField("id", petItem.Id);
                jsonAnm.AddFieldIfTrue("isaval", petItem.Unlocked);
                // Zero eating counts and times are left out; ReadMagicBox reads them back as 0.
                jsonAnm.AddFieldIfNotZero("currenteatingcount", petItem.CurrentEatingCount);
                jsonAnm.AddFieldIfNotZero("lasteattime", petItem.LastEatTime);

                _cachedMagicBoxPets.Add(newP);
                jsonArrPets.Add(jsonAnm);
            }

            jsonObj.AddField("PetAnimals", jsonArrPets);

            JSONObject jsonArrShop = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var petItem in GameController.Instance.MagicBox.GetAllShopElements())
            {
                SMyShop newMS;
                var jsonMS = new JSONObject();
                newMS.Id = petItem.Id;
                newMS.IsAvailable = petItem.Available;
                newMS.AvailableInMyShop = petItem.AvailableInMyShop;
                newMS.Unlocked = petItem.Unlocked;

                jsonMS.AddField("id", petItem.Id);
                jsonMS.AddFieldIfTrue("unlocked", petItem.Unlocked);
                jsonMS.AddFieldIfTrue("isaval", petItem.Available);
                jsonMS.AddFieldIfTrue("avalinmyshop", petItem.AvailableInMyShop);

                _cachedMagicBoxMyShop.Add(newMS);
                jsonArrShop.Add(jsonMS);
            }

            jsonObj.AddField("MyShop", jsonArrShop);

            return jsonObj;
        }

        /// <summary>
        /// Fields that are 0 or false are left out, and ReadDailyChallenges reads them back as 0 or
        /// false. Each challenge state is written as its numeric code.
        /// </summary>
        private JSONObject SaveDailyChallenges()
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.AddFieldIfNotZero("DCFueStep", DCHistory.GetFueStep());

            JSONObject jsonArrDaily = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var daily in DCHistory.GetItems())
            {
                JSONObject newOBJ = new JSONObject();

                newOBJ.AddField("id", daily.Id);
                newOBJ.AddFieldIfNotZero("m3Index", daily.M3Index);
                newOBJ.AddFieldIfNotZero("state", daily.CurrentStateCode);
                newOBJ.AddFieldIfNotZero("endtime", daily.EndTime);
                newOBJ.AddFieldIfTrue("m3st", daily.Match3LevelStarted);

                jsonArrDaily.Add(newOBJ);
            }

            jsonObj.AddField("DailyChallenges", jsonArrDaily);

            return jsonObj;
        }

        /// <summary>
        /// Rebuilds the journal caches while writing. Stories are written without filtering,
        /// friends only when unlocked, and every historical photo is written with its unlocked
        /// fragments, even when that list is empty.
        /// </summary>
        private JSONObject SaveJournal()
        {
            JSONObject jsonObj = new JSONObject();

            _cachedJournalFriends.Clear();
            _cachedJournalStory.Clear();
            _cachedJournalHistoricalPhotos.Clear();

            JSONObject jsonArrFriends = new JSONObject(JSONObject.Type.ARRAY);
            var stories = GameController.Instance.Journal.GetUnlockedStoryPhotos();
            foreach (var storyPhoto in stories)
            {
                _cachedJournalStory.Add(storyPhoto.Id);
                var anmImageObj = new JSONObject();
                anmImageObj.AddField("id", storyPhoto.Id);
                jsonArrFriends.Add(anmImageObj);
            }
            jsonObj.AddField("stories", jsonArrFriends);
            JSONObject jsonArrgFriends = new JSONObject(JSONObject.Type.ARRAY);
            var friends = GameController.Instance.Journal.GetAllJournalFriends();
            foreach (var jf in friends)
            {
                if (!jf.Unlocked)
                {
                    continue;
                }
                JSONObject jsonFr = new JSONObject();
                _cachedJournalFriends.Add(jf.Id);
                jsonFr.AddField("id", jf.Id);
                jsonArrgFriends.Add(jsonFr);
            }
            jsonObj.AddField("Friends", jsonArrgFriends);
            JSONObject jsonArrgHP = new JSONObject(JSONObject.Type.ARRAY);
            var historicalPhotos = GameController.Instance.Journal.GetAllHistoricalPhotos();
            foreach (var hp in historicalPhotos)
            {
                var currList = new List<string>();
                JSONObject jsonHi = new JSONObject();
                jsonHi.AddField("id", hp.Id);
                JSONObject jsonArrPf = new JSONObject(JSONObject.Type.ARRAY);
                var fragments = hp.GetUnlockedFragments();
                foreach (var item in fragments)
                {
                    JSONObject jsonF = new JSONObject();
                    var newItemId = item.Id;
                    currList.Add(newItemId);
                    jsonF.AddField("id", newItemId);
                    jsonArrPf.Add(jsonF);
                }
                jsonHi.AddField("fragments", jsonArrPf);
                jsonArrgHP.Add(jsonHi);
                _cachedJournalHistoricalPhotos.Add(hp.Id, currList);
            }
            jsonObj.AddField("Historical", jsonArrgHP);

            return jsonObj;
        }

        /// <summary>
        /// Replaces DCHistory before parsing. The FUE step is applied even when it is missing, as
        /// 0, and each challenge is added in saved order.
        /// </summary>
        private void ReadDailyChallenges(JSONClass cls)
        {
            DCHistory = new DailyChallengeHistory();
            if (cls == null)
            {
                return;
            }

            var fueStep = cls["DailyChallengesBlock"]["DCFueStep"].AsInt;
            DCHistory.ApplyFueProgress(fueStep);

            for (var i = 0; i < cls["DailyChallengesBlock"]["DailyChallenges"].Count; i++)
            {
                var id = cls["DailyChallengesBlock"]["DailyChallenges"][i]["id"];
                var m3Index = cls["DailyChallengesBlock"]["DailyChallenges"][i]["m3Index"].AsInt;
                var state = cls["DailyChallengesBlock"]["DailyChallenges"][i]["state"].AsInt;
                var endtime = cls["DailyChallengesBlock"]["DailyChallenges"][i]["endtime"].AsInt;
                var isM3LevelStarted = cls["DailyChallengesBlock"]["DailyChallenges"][i]["m3st"].AsBool;

                DCHistory.AddDailyChallengehistoryItem(id, m3Index, state, endtime, isM3LevelStarted);
            }
        }

        /// <summary>
        /// Unlike most readers, this one applies the parsed data to
        /// GameController.Instance.MagicBox at once, during ParseSaves. With a null save it returns
        /// before that call, so the magic box keeps its current data while the caches are empty.
        /// </summary>
        private void ReadMagicBox(JSONClass cls)
        {
            _cachedMagicBoxCharacterSkins.Clear();
            _cachedMagicBoxPets.Clear();
            _cachedMagicBoxMyShop.Clear();

            const string blockKey = "MagicBoxBlock";
            const string skinsKey = "CharacterSkins";
            const string petsKey = "PetAnimals";
            const string myshopKey = "MyShop";
            if (cls == null)
            {
                return;
            }

            for (var i = 0; i < cls[blockKey][skinsKey].Count; i++)
            {
                SSkins newSkins;
                newSkins.Id = cls[blockKey][skinsKey][i]["id"];
                newSkins.IsAvailable = cls[blockKey][skinsKey][i]["isaval"].AsBool;
                newSkins.Unlocked = cls[blockKey][skinsKey][i]["unlocked"].AsBool;
                _cachedMagicBoxCharacterSkins.Add(newSkins);
            }
            for (var i = 0; i < cls[blockKey][petsKey].Count; i++)
            {
                SPets newPets;
                newPets.Id = cls[blockKey][petsKey][i]["id"];
                newPets.CurrentProgressCount = cls[blockKey][petsKey][i]["curm3unlcount"].AsInt;
                newPets.Unlocked = cls[blockKey][petsKey][i]["isaval"].AsBool;
                newPets.CurrentEatingCount = cls[blockKey][petsKey][i]["currenteatingcount"].AsInt;
                newPets.LastEatTime = cls[blockKey][petsKey][i]["lasteattime"].AsInt;
                _cachedMagicBoxPets.Add(newPets);
            }
            for (var i = 0; i < cls[blockKey][myshopKey].Count; i++)
            {
                SMyShop newMs;
                newMs.Id = cls[blockKey][myshopKey][i]["id"];
                newMs.Unlocked = cls[blockKey][myshopKey][i]["unlocked"].AsBool;
                newMs.IsAvailable = cls[blockKey][myshopKey][i]["isaval"].AsBool;
                newMs.AvailableInMyShop = cls[blockKey][myshopKey][i]["avalinmyshop"].AsBool;
                _cachedMagicBoxMyShop.Add(newMs);
            }

            GameController.Instance.MagicBox.ApplyProgress(_cachedMagicBoxCharacterSkins, _cachedMagicBoxPets, _cachedMagicBoxMyShop);
        }

        /// <summary>
        /// Refills the journal caches for ApplyJournalProgress. Historical photos with no fragments
        /// are left out, so the empty entries that SaveJournal writes disappear on the next read.
        /// </summary>
        private void ReadJournal(JSONClass cls)
        {
            _cachedJournalFriends.Clear();
            _cachedJournalStory.Clear();
            _cachedJournalHistoricalPhotos.Clear();

            if (cls == null)
            {
                return;
            }

            for (var i = 0; i < cls["JournalBlock"]["stories"].Count; i++)
            {
                _cachedJournalStory.Add(cls["JournalBlock"]["stories"][i]["id"]);
            }
            for (var i = 0; i < cls["JournalBlock"]["Friends"].Count; i++)
            {
                _cachedJournalFriends.Add(cls["JournalBlock"]["Friends"][i]["id"]);
            }
            for (var i = 0; i < cls["JournalBlock"]["Historical"].Count; i++)
            {
                var id = cls["JournalBlock"]["Historical"][i]["id"];

                var listHF = new List<string>();
                for (var j = 0; j < cls["JournalBlock"]["Historical"][i]["fragments"].Count; j++)
                {
                    listHF.Add(cls["JournalBlock"]["Historical"][i]["fragments"][j]["id"]);
                }

                if (listHF.Count > 0)
                {
                    _cachedJournalHistoricalPhotos.Add(id, listHF);
                }
            }
        }

        /// <summary>
        /// Hands over whatever the journal caches hold at call time: the data parsed by the last
        /// ReadAll or, after a SaveAll, the lists that SaveJournal rebuilt.
        /// </summary>
        public void ApplyJournalProgress()
        {
            GameController.Instance.Journal.ApplyProgress(_cachedJournalStory, _cachedJournalFriends, _cachedJournalHistoricalPhotos);
        }

        /// <summary>
        /// Saves the live user input dictionary as {id, value} entries. Values are written with
        /// AddFieldEscaped, ids with plain AddField.
        /// </summary>
        private JSONObject SaveInput()
        {
            JSONObject jsonObj = new JSONObject(JSONObject.Type.ARRAY);
            var nameCacheInfo = GameController.Instance.GetUserInputDict();
            foreach (var input in nameCacheInfo)
            {
                var jsonInput = new JSONObject();
                jsonInput.AddField("id", input.Key);
                jsonInput.AddFieldEscaped("value", input.Value);
                jsonObj.Add(jsonInput);
            }
            return jsonObj;
        }

        /// <summary>
        /// Clears the live input dictionary first, even for a null save, then refills it directly
        /// and skips entries with an empty id.
        /// </summary>
        private void ReadInput(JSONClass cls)
        {
            var nameCacheInfo = GameController.Instance.GetUserInputDict();
            nameCacheInfo.Clear();

            if (cls == null)
            {
                return;
            }

            for (var i = 0; i < cls["InputBlock"].Count; i++)
            {
                string id = cls["InputBlock"][i]["id"];
                if (id == string.Empty)
                {
                    continue;
                }
                var value = cls["InputBlock"][i]["value"];

                nameCacheInfo.Add(id, value);
            }
        }

        /// <summary>
        /// Counts, times, amounts and flags that are 0 or false are left out; ReadIAPHistory
        /// restores them as 0 or false.
        /// </summary>
        private JSONObject SaveIAPHistory()
        {
            JSONObject jsonObj = new JSONObject();
            JSONObject jsonObjItems = new JSONObject(JSONObject.Type.ARRAY);
            var items = this.IAPHistory.GetItems();
            foreach (var item in items)
            {
                var jsonObjItem = new JSONObject();
                jsonObjItem.AddField("key", item.ProductKey);
                jsonObjItem.AddFieldIfNotZero("count", item.PurchaseCount);
                jsonObjItem.AddFieldIfNotZero("lasttime", item.LastPurchaseUnixTime);
                jsonObjItem.AddFieldIfNotZero("ov", item.OfferVersion);
                jsonObjItems.Add(jsonObjItem);
            }

            JSONObject jsonObjViewedOffers = new JSONObject(JSONObject.Type.ARRAY);
            var viewedOffers = this.IAPHistory.GetViewedOffers();
            foreach (var offer in viewedOffers)
            {
                var jsonObjItem = new JSONObject();
                jsonObjItem.AddField("id", offer.Id);
                jsonObjItem.AddFieldIfNotZero("ov", offer.OfferVersion);
                jsonObjViewedOffers.Add(jsonObjItem);
            }

            jsonObj.AddField("viewedOffers", jsonObjViewedOffers);

            jsonObj.AddField("items", jsonObjItems);
            jsonObj.AddFieldIfNotZero("moneyspent", this.IAPHistory.TotalMoneySpent);
            jsonObj.AddFieldIfNotZero("lastvalue", this.IAPHistory.LastDepositValue);
            jsonObj.AddFieldIfNotZero("maxvalue", this.IAPHistory.MaxDepositValue);
            jsonObj.AddFieldIfNotZero("firstlaunchtime", this.IAPHistory.FirstLaunchUnixTime);
            jsonObj.AddFieldIfTrue("bankfueshowed", this.IAPHistory.IsBankFUEShowed);
            return jsonObj;
        }

        /// <summary>
        /// Starts from a new IAPHistory. AsObject gives null when the block is missing or is not an
        /// object, and the history then stays empty. Purchases with an empty key and offer views
        /// with an empty id are skipped. Recalculate runs last, after every stored value is in
        /// place.
        /// </summary>
        private void ReadIAPHistory(JSONClass cls)
        {
            this.IAPHistory = new IAPHistory();
            if (cls == null)
            {
                return;
            }

            var history = cls["IAPHistoryBlock"].AsObject;

            if (history == null)
            {
                return;
            }
            var items = history["items"];
            for (var i = 0; i < items.Count; i++)
            {
                string key = items[i]["key"];
                if (key == string.Empty)
                {
                    continue;
                }

                var cnt = items[i]["count"].AsInt;
                var lastTime = items[i]["lasttime"].AsInt;
                var version = items[i]["ov"].AsInt;

                IAPHistory.WritePurchase(key, cnt, lastTime, version);
            }

            var viewedOffers = history["viewedOffers"];
            for (var i = 0; i < viewedOffers.Count; i++)
            {
                var id = viewedOffers[i]["id"];
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                var version = viewedOffers[i]["ov"].AsInt;

                IAPHistory.AddOfferView(id, version);
            }

            IAPHistory.TotalMoneySpent = history["moneyspent"].AsFloat;
            IAPHistory.LastDepositValue = history["lastvalue"].AsFloat;
            IAPHistory.MaxDepositValue = history["maxvalue"].AsFloat;
            // SaveAll uses this value to fill a Progress.CreateTime that is still 0.
            IAPHistory.FirstLaunchUnixTime = history["firstlaunchtime"].AsInt;
            IAPHistory.IsBankFUEShowed = history["bankfueshowed"].AsBool;
            IAPHistory.Recalculate();
        }

        /// <summary>
        /// Each ad location is stored as its numeric enum value, and ReadAdsHistory passes that int
        /// back to WriteAdsItem.
        /// </summary>
        private JSONObject SaveAdsHistory()
        {
            JSONObject jsonObj = new JSONObject();
            JSONObject jsonObjItems = new JSONObject(JSONObject.Type.ARRAY);
            var items = this.AdsHistory.GetItems();
            foreach (var item in items)
            {
                var jsonObjItem = new JSONObject();
                jsonObjItem.AddField("id", (int)item.Location);
                jsonObjItem.AddFieldIfNotZero("dst", item.DayStartTime);
                jsonObjItem.AddFieldIfNotZero("dv", item.DayViews);
                jsonObjItems.Add(jsonObjItem);
            }
            jsonObj.AddField("items", jsonObjItems);
            return jsonObj;
        }

        private void ReadAdsHistory(JSONClass cls)
        {
            this.AdsHistory = new AdsHistory();
            if (cls == null)
            {
                return;
            }

            var history = cls["AdsHistoryBlock"].AsObject;

            if (history == null)
            {
                return;
            }
            var items = history["items"];
            for (var i = 0; i < items.Count; i++)
            {
                var loc = items[i]["id"].AsInt;
                var startTime = items[i]["dst"].AsInt;
                var views = items[i]["dv"].AsInt;

                AdsHistory.WriteAdsItem(loc, startTime, views);
            }
        }

        private JSONObject SaveSessionsHistory()
        {
            JSONObject jsonObj = new JSONObject();

            jsonObj.AddFieldIfNotNullAndNotEmpty("webLastSid", this.SessionsHistory.WebGLLastSessionId);
            jsonObj.AddFieldIfNotZero("webLastSave", this.SessionsHistory.WebGLLastSaveTime);

            return jsonObj;
        }

        /// <summary>
        /// Replaces SessionsHistory and restores the last WebGL session id and save time only when
        /// an SHBlock object exists.
        /// </summary>
        private void ReadSessionsHistory(JSONClass cls)
        {
            this.SessionsHistory = new SessionsHistory();
            if (cls == null)
            {
                return;
            }

            var history = cls["SHBlock"].AsObject;

            if (history == null)
            {
                return;
            }
            this.SessionsHistory.WebGLLastSessionId = history["webLastSid"];
            this.SessionsHistory.WebGLLastSaveTime = history["webLastSave"].AsInt;
        }

        /// <summary>
        /// Zero counts and a null or empty inviter id are left out.
        /// </summary>
        private JSONObject SaveInvitationHistory()
        {
            JSONObject jsonObj = new JSONObject();

            jsonObj.AddFieldIfNotZero("Invites", this.InvitationHistory.FriendsInvited);
            jsonObj.AddFieldIfNotNullAndNotEmpty("InviterSocialId", this.InvitationHistory.InviterSocialId);
            jsonObj.AddFieldIfNotZero("RDST", this.InvitationHistory.RewardDayStartTime);
            jsonObj.AddFieldIfNotZero("RDC", this.InvitationHistory.RewardDayCount);

            return jsonObj;
        }

        /// <summary>
        /// When there is no InviteBlock, the invite count and inviter id come from the Progress
        /// block via _cachedProgress; this relies on ReadProgress running first in ParseSaves. With
        /// a null save neither path runs and the history stays new. UpdateFBInviterId runs once the
        /// values are filled by either path.
        /// </summary>
        private void ReadInvitationHistory(JSONClass cls)
        {
            this.InvitationHistory = new InvitationHistory();
            if (cls == null)
            {
                return;
            }

            var history = cls["InviteBlock"].AsObject;

            if (history == null)
            {
                this.InvitationHistory.FriendsInvited = _cachedProgress.FriendsInvited;
                this.InvitationHistory.InviterSocialId = _cachedProgress.InviterSocialId;
                this.InvitationHistory.UpdateFBInviterId();
                return;
            }
            this.InvitationHistory.FriendsInvited = history["Invites"].AsInt;
            this.InvitationHistory.InviterSocialId = history["InviterSocialId"];
            this.InvitationHistory.RewardDayStartTime = history["RDST"].AsInt;
            this.InvitationHistory.RewardDayCount = history["RDC"].AsInt;
            this.InvitationHistory.UpdateFBInviterId();
        }

        /// <summary>
        /// Writes the bundle list to the versioned file, then registers its bundles. An empty
        /// string writes nothing and returns false. File.Create overwrites any existing file, and
        /// the file stays written even when ReadBundlesJson returns false.
        /// </summary>
        public bool SaveBundlesList(string str)
        {
            var strBytes = System.Text.Encoding.UTF8.GetBytes(str);
            if (strBytes.Length < 1)
            {
                return false;
            }

            var saveFile = File.Create(Application.persistentDataPath + "/" + GetBundlesFileName());
            saveFile.Write(strBytes, 0, strBytes.Length);
            saveFile.Flush();
            saveFile.Close();
            return ReadBundlesJson(str);
        }

        /// <summary>
        /// Registers bundles from the file for the current major bundle version. A missing file is
        /// logged as an error and returns false.
        /// </summary>
        public bool ReadBundlesListFromFile()
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Try read file from path: " + Application.persistentDataPath + "/" + GetBundlesFileName());
            }
            if (!File.Exists(Application.persistentDataPath + "/" + GetBundlesFileName()))
            {
                Debug.LogError("Bundles file not exists");
                return false;
            }

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Try to write file to path: " + Application.persistentDataPath + "/" + GetBundlesFileName());
            }

            var str = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Application.persistentDataPath + "/" + GetBundlesFileName()));

            return ReadBundlesJson(str);
        }

        /// <summary>
        /// Returns the live dictionary itself, not a copy, so a caller's changes affect what
        /// SaveCharacters writes.
        /// </summary>
        public Dictionary<string, SCharacter> GetCachedCharacters()
        {
            return _cachedCharacters;
        }

        /// <summary>
        /// One saved quest. EndTime is handed to RestartTimer, and a positive DurationTotal is what
        /// ApplyQuestProgress uses to treat a quest as timed.
        /// </summary>
        public struct SQuest
        {
            public string Name;
            public Quest.State State;
            public int EndTime;
            public string TimedBuilding;
            public int DurationTotal;
        }

        /// <summary>
        /// A building record; Skins holds the names of purchased skins only.
        /// </summary>
        private struct SBuilding
        {
            public string Name;
            public string CurrentSkin;
            public Building.State State;
            public List<string> Skins;
        }

        /// <summary>
        /// A cached character. PrefabName may be empty, in which case SpawnSavedCharacters uses the
        /// character name instead.
        /// </summary>
        public struct SCharacter
        {
            public string PrefabName;
            public string CurrentSkinId;
            public bool IdleEnabled;
            public Vector3 Position;
            public Vector3 Rotation;
        }

        public struct SSkins
        {
            public string Id;
            public bool IsAvailable;
            public bool Unlocked;
        }
        /// <summary>
        /// Pet data handed to the magic box; Unlocked corresponds to the isaval key in the JSON.
        /// </summary>
        public struct SPets
        {
            public string Id;
            public bool Unlocked;
            public int CurrentProgressCount;
            public int LastEatTime;
            public int CurrentEatingCount;
        }
        /// <summary>
        /// Shop item data handed to the magic box; each flag maps to its own JSON key.
        /// </summary>
        public struct SMyShop
        {
            public string Id;
            public bool Unlocked;
            public bool IsAvailable;
            public bool AvailableInMyShop;
        }

        /// <summary>
        /// Expects a JSON object with a "data" object that maps each bundle name to its integer
        /// version. Any exception, in the parse or inside the loop, is logged and returns false.
        /// Bundles registered before the failure stay registered.
        /// </summary>
        private bool ReadBundlesJson(string str)
        {
            try
            {
                var bundlesData = JSON.Parse(str);
                var bundles = bundlesData.AsObject["data"] as JSONClass;
                foreach (var bundle in bundles)
                {
                    var bundleItem = new BundleParams();
                    // The enumerated items are untyped here, so each is cast to a nullable
                    // key/value pair. An item of another type makes .Value throw, and the catch
                    // then returns false.
                    var bundleInfo = bundle as KeyValuePair<string, JSONNode>?;
                    bundleItem.name = bundleInfo.Value.Key;
                    var ver = bundleInfo.Value.Value.AsInt;
                    bundleItem.version = ver;
                    bundleItem.fullVersion = GetFullBundleVersion(ver);
                    // The URL is built from the base URL, v2-bundles/, the bundle type, and then
                    // /gv{major}/v{version}/{name}.bundle. With major 3, version 17 and name ui,
                    // the path ends in gv3/v17/ui.bundle.
                    bundleItem.fileName = string.Format("{0}{1}{2}/gv{3}/v{4}/{5}.bundle", ConstantsNetwork.GetBaseURL(), "v2-bundles/", ConstantsNetwork.GetBundleType() , ResourceManager.GetGeneralSettings().MajorBundleVersionInt, ver, bundleItem.name);
                    MonoSingleton<AssetBundlesLoader>.Instance.AddBundleParams(bundleItem);
                }
            }
            catch (Exception e)
            {
                Debug.LogFormat("Exception reading bundles json {0}", e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Names the bundle list file per major version, so changing the major version points to a
        /// different file; major 3 gives bundles_gv3.json.
        /// </summary>
        private string GetBundlesFileName()
        {
            return string.Format(BUNDLES_FILENAME, ResourceManager.GetGeneralSettings().MajorBundleVersionInt);
        }

        /// <summary>
        /// Packs the major version and the bundle version into one number: major 3 and version 17
        /// give 30017. Bundle versions of 10000 or more run into the next major's range; major 2
        /// with version 10017 also gives 30017.
        /// </summary>
        private int GetFullBundleVersion(int version)
        {
            return ResourceManager.GetGeneralSettings().MajorBundleVersionInt * 10000 + version;
        }
    }
}
