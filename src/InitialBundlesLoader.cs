/*
 * Runs the first loading pass over a fixed set of six bundles. LoadInitialBundles subscribes to
 * the AssetBundlesLoader load event, builds the tasks, invokes the start callback if any task
 * wants a loading screen, may clear Unity's cache, then runs every task. Each load event reruns
 * the matching unfinished task. When all tasks are complete, their post-actions run, the handler
 * is unsubscribed and the stored callback receives true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InitialBundlesLoader
{
    // esli false, to sciptu net neobhodimosti rabotat' bol'she
    // ispol'zuetsa dlya nachal'noj zagruzki igry
    private bool _bundlesLoading;

    private Action<bool> _assetsLoadCallback;

    /// <summary>
    /// Keyed by bundle name, so a load event can be routed straight to its task.
    /// </summary>
    private Dictionary<string, BaseBundleAssetTask> _tasksDict;

    public void LoadInitialBundles(Action assetsStartLoadCallback, Action<bool> assetsLoadCallback)
    {
        // A call made while a pass is running is ignored, and its callbacks are never invoked.
        if (_bundlesLoading == true)
            return;

        if (MonoSingleton<AssetBundlesLoader>.HasInstance == false)
        {
            MonoSingleton<AssetBundlesLoader>.CreateInstance(true);
        }
        MonoSingleton<AssetBundlesLoader>.Instance.OnAssetBundleLoad += OnAssetBundleLoad;
        _bundlesLoading = true;
        _assetsLoadCallback = assetsLoadCallback;

        CreateTasks();
        if (_tasksDict.Values.Any(x => x.IsLoadingScreenRequeired()))
        {
            assetsStartLoadCallback.Invoke();
        }

        CheckForAnyCache();
        DoTasks();
    }

    /// <summary>
    /// Averages the loader's per-bundle progress over all tasks. For progress values 1, 1, 0.5, 0,
    /// 0 and 0, the result is 2.5 / 6 ≈ 0.417. After completion the dictionary is empty, so the
    /// result is 1.
    /// </summary>
    public float GetProgressValue()
    {
        int taskCount = 0;
        float progressSum = 0f;
        foreach (BaseBundleAssetTask task in _tasksDict.Values)
        {
            taskCount++;
            progressSum += MonoSingleton<AssetBundlesLoader>.Instance.GeBundleLoadingProgress(task.BundleName);
        }

        return (taskCount > 0) ? (progressSum / taskCount) : 1;
    }

    private void CreateTasks()
    {
        _tasksDict = new Dictionary<string, BaseBundleAssetTask>();
        _tasksDict.Add("commonresources", new LoadInitialBundleTask("commonresources"));
        _tasksDict.Add("settings", new LoadSettingsBundleTask("settings"));
        _tasksDict.Add("uibundle", new LoadInitialBundleTask("uibundle"));
        _tasksDict.Add("location_all", new LoadInitialBundleTask("location_all"));
        _tasksDict.Add("audioresources", new LoadInitialBundleTask("audioresources"));
        _tasksDict.Add("fonts", new LoadSettingsBundleTask("fonts"));
    }

    private void CheckAllBundlesLoaded()
    {
        // Stops the completion steps from running again after the pass has finished.
        if(_bundlesLoading == false)
        {
            return;
        }

        if(_tasksDict.Values.Any(x => x.IsCompleted == false) == false)
        {
            foreach(BaseBundleAssetTask task in _tasksDict.Values)
            {
                task.DoPostAction();
            }
            // The dictionary is cleared and the handler removed before the callback runs, so a new
            // pass can start from inside the callback.
            _tasksDict.Clear();
            _bundlesLoading = false;
            MonoSingleton<AssetBundlesLoader>.Instance.OnAssetBundleLoad -= OnAssetBundleLoad;
            _assetsLoadCallback(true);
        }
    }

    private void CheckForAnyCache()
    {
        // Unity's whole cache is cleaned only when the loader reports an empty bundle cache and
        // none of these six bundles is cached either.
        if (MonoSingleton<AssetBundlesLoader>.Instance.IsBundlesCacheEmpty())
        {
            if (_tasksDict.Values.Any(x => x.IsBundleCached()) == false)
            {
                bool val = Caching.CleanCache();
                Debug.LogWarning("CLEAN CACHE RESULT = " + val);
            }
        }
    }

    private void DoTasks()
    {
        foreach(BaseBundleAssetTask task in _tasksDict.Values)
        {
            task.Do();
        }
        // Tasks can complete during Do without any load event, for example when bundles are
        // disabled or a matching version is already loaded. The check here finishes the pass in
        // that case.
        CheckAllBundlesLoaded();
    }

    private void OnAssetBundleLoad(string bundleName)
    {
        // Events for bundles outside this pass, or for tasks that are already complete, only
        // trigger the completion check.
        if (_tasksDict.ContainsKey(bundleName) && _tasksDict[bundleName].IsCompleted == false)
        {
            _tasksDict[bundleName].Do();
        }
        CheckAllBundlesLoaded();
    }
}
