/*
 * Loads the bundles for the quest system's current location. Each server bundle named location_N
 * becomes a task: the current index is loaded and filled, the next index is preloaded, and any
 * other index is unloaded. Every BaseLocationAsset under the Locations object that needs loading
 * is then attached to the task for its bundle. That bundle is either a location_N task or a new
 * task chosen by the locNdef and locNrep rules. The pass then runs on load events until all tasks
 * are complete, like the initial loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Assets.Scripts.Quests;

public class LocationBundlesController
{
    /// <summary>
    /// True from LoadAssetsToScene until all tasks complete; it keeps the completion steps from
    /// running twice.
    /// </summary>
    private bool _bundlesLoading;

    private Action<bool> _assetsLoadCallback;

    // costants
    private static readonly Regex _locBundleDefault = new Regex("loc([\\d]*)def");
    private static readonly Regex _locBundleRepaired = new Regex("loc([\\d]*)rep");
    /// <summary>
    /// Selects server bundles that contain "location_" followed by at least one digit; only these
    /// get index-based tasks.
    /// </summary>
    private static readonly Regex _locIndexBundle = new Regex("location_([\\d]+)");
    /// <summary>
    /// The index as a whole number: index 2 matches "location_2" and "location_2_a", not "location_22".
    /// </summary>
    private static readonly string _locIndexPatternString = "_({0})([^\\d]|$)";
    /// <summary>
    /// Names of the location_N bundles loaded for the current index in the latest pass; the list is
    /// rebuilt by every CreateTasks call.
    /// </summary>
    private readonly List<string> _loadedBundlesByLocationIndex = new List<string>();

    private Dictionary<string, BaseBundleAssetTask> _tasksDict;

    // task maker
    private Regex _locCurrentIndex;
    private Regex _locNextIndex;

    public void LoadAssetsToScene(Action assetsStartLoadCallback, Action<bool> assetsLoadCallback)
    {
        if(MonoSingleton<AssetBundlesLoader>.HasInstance == false)
        {
            MonoSingleton<AssetBundlesLoader>.CreateInstance(true);
        }
        MonoSingleton<AssetBundlesLoader>.Instance.OnAssetBundleLoad += OnAssetBundleLoad;
        _bundlesLoading = true;
        _assetsLoadCallback = assetsLoadCallback;

        CreateTasks();
        if(_tasksDict.Values.Any(x => x.IsLoadingScreenRequeired()))
        {
            // The start callback runs only when at least one task's bundle is not cached.
            assetsStartLoadCallback.Invoke();
        }
        DoTasks();
    }

    /// <summary>
    /// Counts only LoadLocationAssetsTask entries; for example, two of five finished gives "2/5".
    /// After completion the dictionary is empty, so the string becomes "0/0".
    /// </summary>
    public string GetProgressString()
    {
        int loadTaskCount = 0;
        int completed = 0;
        foreach (BaseBundleAssetTask task in _tasksDict.Values)
        {
            if(task is LoadLocationAssetsTask)
            {
                loadTaskCount++;
                if(task.IsCompleted)
                {
                    completed++;
                }
            }
        }

        return string.Format("{0}/{1}", completed, loadTaskCount);
    }

    /// <summary>
    /// Averages the loader's progress over LoadLocationAssetsTask entries only; preload and unload
    /// tasks do not affect it. The result is 1 when there are none.
    /// </summary>
    public float GetProgressValue()
    {
        int loadTaskCount = 0;
        float progressSum = 0f;
        foreach(BaseBundleAssetTask task in _tasksDict.Values)
        {
            if (task is LoadLocationAssetsTask)
            {
                loadTaskCount++;
                progressSum += MonoSingleton<AssetBundlesLoader>.Instance.GeBundleLoadingProgress(task.BundleName);
            }
        }

        return (loadTaskCount > 0) ? (progressSum / loadTaskCount) : 1;
    }

    #region service
    public IEnumerable<string> GetLoadedBundlesByLocationIndex()
    {
        return _loadedBundlesByLocationIndex;
    }
    #endregion

    #region assets loader
    /// <summary>
    /// Example with current index 3: location_3 and location_3_a get load tasks, location_4 a
    /// preload task, and location_1 and location_33 unload tasks.
    /// </summary>
    private void CreateTasks()
    {
        _tasksDict = new Dictionary<string, BaseBundleAssetTask>();
        _loadedBundlesByLocationIndex.Clear();

        int index = GetCurrentLocationIndex();
        _locCurrentIndex = new Regex(string.Format(_locIndexPatternString, index));
        _locNextIndex = new Regex(string.Format(_locIndexPatternString, index + 1));

        IEnumerable<string> serverBundleNames = MonoSingleton<AssetBundlesLoader>.Instance.GetServerBundleNames();
        foreach(string key in serverBundleNames)
        {
            // use only location_index assets.
            if (_locIndexBundle.IsMatch(key))
            {
                BaseBundleAssetTask task = CreateTaskByLocationIndex(key);
                _tasksDict.Add(key, task);
                if(task is LoadLocationAssetsTask)
                {
                    _loadedBundlesByLocationIndex.Add(key);
                }
            }
        }

        // Passing true includes inactive children, so assets in hidden parts of the location are
        // also considered.
        BaseLocationAsset[] locationAssets = GameObject.Find("Locations").GetComponentsInChildren<BaseLocationAsset>(true);
        foreach(BaseLocationAsset asset in locationAssets)
        {
           if(asset.NeedLoad())
            {
                AddLocationAssetToTask(asset);
            }
        }
    }

    /// <summary>
    /// When the asset's bundle already has a location_N task, the asset joins that task. An unload
    /// task then clears it, and a preload task never touches it.
    /// </summary>
    private void AddLocationAssetToTask(BaseLocationAsset locationAsset)
    {
        var bundleName = locationAsset.bundleName;

        // The loader appends its variant name, so the key matches the names used by the loader's
        // load events.
        bundleName = MonoSingleton<AssetBundlesLoader>.Instance.AppendVariantName(bundleName);
        if (_tasksDict.ContainsKey(bundleName) == false)
        {
            _tasksDict.Add(bundleName, CreateTask(bundleName));              
        }
        _tasksDict[bundleName].AddLocationAsset(locationAsset);
    }

    private void DoTasks()
    {
        IEnumerable<BaseBundleAssetTask> task_list = _tasksDict.Values.AsEnumerable();
        foreach (BaseBundleAssetTask task in task_list)
        {
            task.Do();
        }
        // Covers passes whose tasks all complete during Do, where no load event would arrive to
        // trigger the check.
        CheckAllTasksCompleted();
    }

    private void CheckAllTasksCompleted()
    {
        if (_bundlesLoading == false)
        {
            return;
        }

        if (_tasksDict.Values.Any(x => x.IsCompleted == false) == false)
        {
            foreach (var task in _tasksDict.Values)
            {
                task.DoPostAction();
            }
            _tasksDict.Clear();
            _bundlesLoading = false;
            MonoSingleton<AssetBundlesLoader>.Instance.OnAssetBundleLoad -= OnAssetBundleLoad;
            _assetsLoadCallback(true);
        }
    }

    private void OnAssetBundleLoad(string bundleName)
    {
        if (_tasksDict.ContainsKey(bundleName) && _tasksDict[bundleName].IsCompleted == false)
        {
            _tasksDict[bundleName].Do();
        }
        CheckAllTasksCompleted();
    }
    #endregion

    #region task maker
    private BaseBundleAssetTask CreateTaskByLocationIndex(string bundleName)
    {
        // The current-index check comes first, so a name matching both index patterns is loaded
        // rather than preloaded.
        if (_locCurrentIndex.IsMatch(bundleName))
        {
            return new LoadLocationAssetsTask(bundleName);
        }
        if (_locNextIndex.IsMatch(bundleName))
        {
            return new PreloadLocationAssetTask(bundleName);
        }
        return new UnloadLocationAssetTask(bundleName);
    }

    /// <summary>
    /// Rules, checked in order: "locNdef" below the current index is unloaded; "locNrep" beyond the
    /// next index is unloaded; "locNrep" equal to the next index is preloaded; everything else is
    /// loaded. With current index 3: loc2def is unloaded, loc5rep unloaded, loc4rep preloaded, and
    /// loc3rep and loc3def loaded.
    /// </summary>
    private BaseBundleAssetTask CreateTask(string bundleName)
    {
        Match matchDef = _locBundleDefault.Match(bundleName);
        if (matchDef.Success)
        {
            int locIndex = int.Parse(matchDef.Groups[1].Value);
            if (locIndex < GetCurrentLocationIndex())
            {
                return new UnloadLocationAssetTask(bundleName);
            }
        }
        Match match_rep = _locBundleRepaired.Match(bundleName);
        if (match_rep.Success)
        {
            int locIndex = int.Parse(match_rep.Groups[1].Value);
            if (locIndex > GetCurrentLocationIndex() + 1)
            {
                return new UnloadLocationAssetTask(bundleName);
            }
            else if (locIndex == GetCurrentLocationIndex() + 1)
            {
                return new PreloadLocationAssetTask(bundleName);
            }
        }

        return new LoadLocationAssetsTask(bundleName);
    }
    #endregion

    private int GetCurrentLocationIndex()
    {
        // The index is read again on each call, so it follows the quest system's current chapter.
        Chapter currentChapter = MonoSingleton<QuestSystem>.Instance.GetCurrentChapter();
        return currentChapter.LocationIndex;
    }
}
