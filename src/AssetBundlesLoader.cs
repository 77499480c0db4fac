/*
 * Downloads asset bundles by name and serves typed assets from them. Bundles are kept in a static
 * cache, and loaded assets go into a per-bundle asset cache. Each bundle's URL and version come
 * from server parameters, so AddBundleParams must register a bundle before it is loaded, checked
 * in the disk cache or asked for its version; those lookups use the dictionary indexer and throw
 * for unknown names. Loads run as coroutines that report through callbacks and OnAssetBundleLoad.
 * Failed required loads are queued and retried from a lost-connection popup.
 */
using System;
using System.Text.RegularExpressions;
using Assets.Scripts.Core;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundlesLoader : MonoSingleton<AssetBundlesLoader>
{
	/// <summary>
	/// Pairs a loaded bundle with the version it was downloaded at; the out overload of
	/// IsAssetBundleLoaded reports that version.
	/// </summary>
	public struct AssetBundleCached
	{
		public AssetBundle Bundle;
		public int Version;
	}

	public enum AssetBundlesVariant
    {
        GraphicsHD,
        GraphicsSD
    }

    private AssetBundlesVariant _variant;
	/// <summary>
	/// Static, so loaded bundles outlive any one loader instance; Init unloads whatever an earlier
	/// instance left here.
	/// </summary>
	private static Dictionary<string, AssetBundleCached> _bundlesCache = new Dictionary<string, AssetBundleCached>();

	//params of bundles from server
	private Dictionary<string, BundleParams> _serverBundles = new Dictionary<string, BundleParams>();
    //коллекция лоадющихся WWW
    private List<string> _bundlesLoading = new List<string>();

	//collection of asset bundles and their loading assets
	private Dictionary<string, Dictionary<string, UnityEngine.Object>> _assetsCache = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();
    
	/// <summary>
	/// A key here marks a bundle as in flight. Its value is null from the start of the load until
	/// the WWW object exists, which is why progress checks test for null.
	/// </summary>
	private Dictionary<string, WWW> _bundlesLoadingWWW = new Dictionary<string, WWW>();
	/// <summary>
	/// Names of required loads that failed, kept without duplicates until the lost-connection popup
	/// retries them together.
	/// </summary>
	private List<string> _bundlesLoadFailed = new List<string>();

	public event Action<string> OnAssetBundleLoad;

	/// <summary>
	/// The match is unanchored, so any bundle name containing "location_" anywhere skips the
	/// variant postfix.
	/// </summary>
	private static Regex _ignorePostfixRegex = new Regex("location_");

	/// <summary>
	/// Bundles are unloaded with false, so objects already taken from them stay in memory. The
	/// graphics variant is fixed once here from the screen size at start-up.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		UnloadAssetBundles();
		_variant = GetAssetBundleVariant();
		DontDestroyOnLoad(this);
	}

	public T GetResourceAsset<T>(string bundleName, string path, string assetName, string extension, bool useAssetsCache = true) where T : UnityEngine.Object
	{
		// For example, path "icons", asset "coin" and extension "png" give
		// "Assets/Prefabs/ResBundles/icons/coin.png", the name the bundle is queried with.
		var fullPath = string.Format("{0}/{1}/{2}.{3}", "Assets/Prefabs/ResBundles", path, assetName, extension);
		return GetBundleAsset<T>(bundleName, fullPath, useAssetsCache);
	}

	public TextAsset GetSettingsXMLAsset(string path, string assetName)
	{
		return GetSettingsAsset<TextAsset>("settings", path, assetName, "xml");
	}

	public T GetSettingsAsset<T>(string bundleName, string path, string assetName, string extension) where T: UnityEngine.Object
	{
		string fullPath;
		// An empty path drops the middle segment, giving "Assets/SettingsBundles/name.xml" instead
		// of a double slash.
		if (string.IsNullOrEmpty(path))
		{
			fullPath = string.Format("{0}/{1}.{2}", "Assets/SettingsBundles", assetName, extension);
		}
		else
		{
			fullPath = string.Format("{0}/{1}/{2}.{3}", "Assets/SettingsBundles", path, assetName, extension);
		}

		return GetBundleAsset<T>(bundleName, fullPath);
	}

	public T GetBundleAsset<T> (string bundleName, string fullPath, bool useAssetCache = true) where T : UnityEngine.Object 
	{
		if (!_assetsCache.ContainsKey(bundleName))
		{
			_assetsCache.Add(bundleName, new Dictionary<string, UnityEngine.Object>());
		}
		// The key joins the type name and the path, for example "UnityEngine.Sprite" plus the
		// path, so the same path requested as two types gets two cache entries.
		var key = typeof(T) + fullPath;
		if (!_assetsCache[bundleName].ContainsKey(key))
		{
			T obj = null;
			if (IsBundlesDisabled())
			{
				
			}
			else
			{
				obj = LoadAssetFromBundle<T>(bundleName, fullPath);
			}

		    // With caching off, the asset is returned without being stored and is loaded again
		    // next time. With caching on, a null result from a missing bundle is stored too, and
		    // later calls return that null without reloading.
		    if (!useAssetCache)
		    {
		        return obj;
		    }
			_assetsCache[bundleName].Add(key, obj);
		}
		return _assetsCache[bundleName][key] as T;
	}

	public T GetBundleAssetByName<T>(string bundleName, string assetName, bool useAssetCache = true) where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(assetName))
		{
			Debug.LogError("Asset name couldn't not be empty - fix it!");
			return null;
		}
		if (!_assetsCache.ContainsKey(bundleName))
		{
			_assetsCache.Add(bundleName, new Dictionary<string, UnityEngine.Object>());
		}
		// Uses the same type-plus-name key scheme as GetBundleAsset, but the bundle is queried by
		// bare asset name instead of full path.
		var key = typeof(T) + assetName;
		if (!_assetsCache[bundleName].ContainsKey(key))
		{
			T obj = null;
			if (IsBundlesDisabled())
			{
			}
			else
			{
				obj = LoadAssetFromBundleByName<T>(bundleName, assetName);
			}

			if (!useAssetCache)
			{
				return obj;
			}
			_assetsCache[bundleName].Add(key, obj);
		}
		return _assetsCache[bundleName][key] as T;
	}

	public bool IsAssetBundleLoaded(string bundleName)
    {
		return IsBundlesDisabled() || _bundlesCache.ContainsKey(bundleName);
    }

	public bool IsAssetBundleLoaded(string bundleName, out int version)
	{
		if (IsBundlesDisabled())
		{
			version = -1;
			return true;
		}
		var result = _bundlesCache.ContainsKey(bundleName);
		// Version is 0 when the bundle is not loaded, and -1 when bundles are disabled.
		version = result ? _bundlesCache[bundleName].Version : 0;
		return result;
	}

	public void LoadAssetBundle(string bundleName, bool necessaryLoad = true, Action<bool> callback = null)
	{
		if (!_bundlesCache.ContainsKey(bundleName) && !_bundlesLoadingWWW.ContainsKey(bundleName))
		{
			StartCoroutine(LoadAssetBundleWWW(bundleName, necessaryLoad, callback));
		}
	}

	public void UnloadAssetBundle(string bundleName, bool unloadAllLoadedObjects = false)
	{
		if (_bundlesCache.ContainsKey(bundleName))
        {
            // The asset cache for the bundle goes first, so later lookups reload instead of
            // returning objects from the unloaded bundle.
            _assetsCache.Remove(bundleName);
			_bundlesCache[bundleName].Bundle.Unload(unloadAllLoadedObjects);
			_bundlesCache.Remove(bundleName);
			Resources.UnloadUnusedAssets();
		}
	}

	public bool IsBundleCached(string bundleName)
	{
		// Both lookups throw for a bundle not registered through AddBundleParams.
		var bundleURL = GetBundleURL(bundleName);
		var version = GetBundleFullVersion(bundleName);
		return Caching.ready && Caching.IsVersionCached(bundleURL, version);
	}

	public float GeBundleLoadingProgress(string bundleName)
	{
		// Returns 1 when loaded, the WWW progress while downloading, and 0 when not started,
		// failed or still holding the null placeholder.
		if (IsAssetBundleLoaded(bundleName))
		{
			return 1;
		}
		if (_bundlesLoadingWWW.ContainsKey(bundleName))
		{
			var www = _bundlesLoadingWWW[bundleName];
			if (www != null)
			{
				return www.progress;
			}
		}
		
		return 0;
	}
    
    public string AppendVariantName(string bundleName)
	{
		if (_ignorePostfixRegex.IsMatch(bundleName))
		{
			return bundleName;
		}
		string postfix;
	    switch (_variant)
	    {
            case AssetBundlesVariant.GraphicsSD:
		        // For names not matching "location_", the postfix comes from game settings: the SD
		        // postfix for the SD variant, and the HD postfix otherwise.
		        postfix = ResourceManager.GetGameSettings().BundlesPostfixSD;
		        break;
            default:
		        postfix = ResourceManager.GetGameSettings().BundlesPostfixHD;
		        break;
	    }
	    return string.Format("{0}{1}", bundleName, postfix);
    }

	//-----------------------------------------------
	//-----------Object loading with callback--------
	//-----------------------------------------------

	public void PreLoadBundle(string bundleName, Action<bool> callback)
	{
        StartCoroutine(PreLoadBundleСoroutine(bundleName, callback));
	}

	//Возвращает version собранный при сборке бандла с параметром full_build_number
	public int GetBundleFullVersion(string bundleName)
	{
	    return _serverBundles[bundleName].fullVersion;
	}

	//Проверяем отключены ли обычные бандлы жёстко
	public bool IsBundlesDisabled()
	{
		return false;
	}

	//сохранение параметров бандлов загруженных с сервера
	public void AddBundleParams(BundleParams bp)
	{
		// The first parameters registered for a name win; later ones with the same name are
		// ignored.
		if (!_serverBundles.ContainsKey(bp.name))
		{
			_serverBundles.Add(bp.name, bp);
		}
	}

	public IEnumerable<string> GetServerBundleNames()
	{
		return _serverBundles.Keys;
	}

	public bool IsServerContainsBundle(string bundleName)
	{
		return _serverBundles.ContainsKey(bundleName);
	}

    public BundleParams GetServerBundleParams(string bundleName)
    {
        return _serverBundles[bundleName];
    }

    public bool IsBundlesCacheEmpty()
    {
        return _bundlesCache.Count == 0;
    }

	//-----------------------------------------------
	//--------Internal methods for loading and -------
	//------caching asset bundles and their objects-
	//-----------------------------------------------

	//Закачка одного файла
	IEnumerator LoadAssetBundleWWW(string bundleName, bool necessaryLoad = true, Action<bool> callback = null)
	{
		//ждём готовности кэшей
		while (!Caching.ready)
		{
			yield return null;
		}

	    // Checked again after waiting, because two LoadAssetBundle calls made before Caching.ready
	    // both pass that method's test and start coroutines.
	    if (_bundlesCache.ContainsKey(bundleName) || _bundlesLoadingWWW.ContainsKey(bundleName))
	    {
	        yield break;
	    }

		Caching.expirationDelay = ResourceManager.GetGeneralSettings().cacheExpirationDelay;

		if (ResourceManager.GetGeneralSettings().DebugMode)
		{
			Debug.Log("Load Asset Bundle " + bundleName);
		}

	    // Reserves the in-flight slot before the download exists, so LoadAssetBundle rejects
	    // repeat requests from here on.
	    _bundlesLoadingWWW.Add(bundleName, null);

		var bundleURL = GetBundleURL(bundleName);
		var bundleVersion = GetBundleFullVersion(bundleName);
		using (var www = WWW.LoadFromCacheOrDownload(bundleURL, bundleVersion))
		{
			_bundlesLoadingWWW[bundleName] = www;

			yield return www;
			//Ошибка закачки
			if (www.error != null)
			{
				_bundlesLoadingWWW.Remove(bundleName);

				// Only required loads are queued for retry and raise the popup; optional ones just
				// report false to the callback.
				if (necessaryLoad)
				{
					if (!_bundlesLoadFailed.Contains(bundleName))
					{
						_bundlesLoadFailed.Add(bundleName);
					}

					// Retrying is deferred to the popup's callback, which reloads every queued
					// bundle.
					UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection")
						.OpenPopupCheckConnection(TryReloadFailesBundles);
                }

				if (callback != null)
				{
					callback(false);
				}

				yield break;
			}

			AssetBundle bundle = www.assetBundle;
	        // The version is stored so callers can compare it through IsAssetBundleLoaded.
	        _bundlesCache.Add(bundleName, new AssetBundleCached
	        {
	            Bundle = bundle,
	            Version = bundleVersion
	        });

		    _bundlesLoadingWWW.Remove(bundleName);
			if (ResourceManager.GetGeneralSettings().DebugMode)
			{
				Debug.Log("Finish load Asset Bundle " + bundleName);
			}
			if (callback != null)
			{
				callback(true);
			}

		    // The event fires after the caller's own callback, and only on success.
		    if (OnAssetBundleLoad != null)
		    {
		        OnAssetBundleLoad(bundleName);
		    }
		}
	}

	private void TryReloadFailesBundles(PopupCallbackParameters obj)
	{
		// The list is copied and cleared first, so a bundle that fails again is recorded afresh by
		// its new load.
		var failedBundlesLocal = new List<string>(_bundlesLoadFailed);
		_bundlesLoadFailed.Clear();
		foreach (var bundle in failedBundlesLocal)
		{
			LoadAssetBundle(bundle);
		}
	}

	/// Выгружает все бандлы
	private void UnloadAssetBundles()
	{
		foreach (var c in _bundlesCache)
		{
            c.Value.Bundle.Unload(false);
        }
		_bundlesCache.Clear();
	}

	//загрузка бандла
	IEnumerator PreLoadBundleСoroutine(string bundleName, Action<bool> callback)
    {
	    var storage = MonoSingleton<StorageController>.Instance;
	    // If the stored bundle list cannot be read, the callback gets false.
	    if (storage.ReadBundlesListFromFile())
	    {

            if (IsAssetBundleLoaded(bundleName))
	        {
                callback(true);
                yield break;
            }

			//ждём готовности кэшей
			while (!Caching.ready)
			{
				yield return null;
			}

			// Only a bundle already in the disk cache at its registered version is loaded here;
			// any other bundle falls through to a false callback.
			if (IsBundleCached(bundleName))
		    {
		        // A load already in progress is awaited and its result reported.
		        while (_bundlesLoadingWWW.ContainsKey(bundleName))
		        {
		            yield return null;
		        }
		        if (IsAssetBundleLoaded(bundleName))
		        {
		            callback(true);
		            yield break;
		        }
		        // Loads as not required, so a failure reports false without opening the popup.
		        LoadAssetBundle(bundleName, false, callback);
		        yield break;
		    }
	    }
		callback(false);
    }

	private T LoadAssetFromBundle<T>(string bundleName, string path) where T : UnityEngine.Object
	{
		if (!_bundlesCache.ContainsKey(bundleName))
		{
			Debug.Log("Error bundle has not been found " + bundleName + " " + path);
			return null;
		}

		var asset = _bundlesCache[bundleName].Bundle.LoadAsset<T>(path);
		return asset;
	}

	private T LoadAssetFromBundleByName<T>(string bundleName, string assetName) where T : UnityEngine.Object
	{
		if (!_bundlesCache.ContainsKey(bundleName))
		{
			Debug.Log("Error bundle has not been found " + bundleName + " " + assetName);
			return null;
		}

		var asset = _bundlesCache[bundleName].Bundle.LoadAsset<T>(assetName);
		return asset;
	}

	private string GetBundleURL(string bundleName)
	{
		return _serverBundles[bundleName].fileName;
	}

	private AssetBundlesVariant GetAssetBundleVariant()
	{
		// A small side means SD: 1280×800 gives SD because 800 ≤ 900, while 1920×1080 gives HD.
		if (Screen.height <= 900 || Screen.width <= 900)
		{
			return AssetBundlesVariant.GraphicsSD;
		}
		else
		{
			return AssetBundlesVariant.GraphicsHD;
		}
	}
}
