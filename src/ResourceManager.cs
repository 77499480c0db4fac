/*
 * Central access point for settings and data assets. Several getters prefer the "settings" asset
 * bundle when AssetBundlesLoader has an instance with that bundle loaded, and otherwise fall back
 * to Resources. Other getters go straight to GetResource, which stores successful Resources loads
 * in a static dictionary keyed by type and path. Bundle lookups skip that dictionary, so only the
 * Resources path benefits from it. ClearCache empties the dictionary and asks Unity to unload
 * unused assets.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public static class ResourceManager
{
    /// <summary>
    /// Each key is the type name followed by the resource path, and only successful loads are
    /// stored.
    /// </summary>
    private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

    public static GeneralSettings GetGeneralSettings()
    {
        return GetResource<GeneralSettings>("GeneralSettings");
    }

    public static GameSettings GetGameSettings()
    {
        if (AssetBundlesLoader.HasInstance && AssetBundlesLoader.Instance.IsAssetBundleLoaded("settings"))
        {
            // The bundle copy needs the full project asset path, while the Resources fallback
            // below takes a Resources-relative name.
            return AssetBundlesLoader.Instance.GetBundleAsset<GameSettings>("settings", "Assets/Resources/GameSettings.asset");
        }
        else
        {
            return GetResource<GameSettings>("GameSettings");
        }
    }

    public static FontTexturesLoader GetFontTextureLoader()
    {
        return GetResource<FontTexturesLoader>("FontTextureLoader");
    }

    public static TextAsset GetProductData()
    {
        if (AssetBundlesLoader.HasInstance && AssetBundlesLoader.Instance.IsAssetBundleLoaded("settings"))
        {
            return AssetBundlesLoader.Instance.GetBundleAsset<TextAsset>("settings", "Assets/Resources/StoreProductsData.txt");
        }
        else
        {
            return GetResource<TextAsset>("StoreProductsData");
        }
    }

    public static TextAsset GetSpecialOffersData()
    {
        if (AssetBundlesLoader.HasInstance && AssetBundlesLoader.Instance.IsAssetBundleLoaded("settings"))
        {
            return AssetBundlesLoader.Instance.GetBundleAsset<TextAsset>("settings", "Assets/Resources/SpecialOffers.txt");
        }
        else
        {
            return GetResource<TextAsset>("SpecialOffers");
        }
    }

    public static AnalyticsSettings GetAnalyticsSettings()
    {
        return GetResource<AnalyticsSettings>("AnalyticsSettings");
    }

    public static AdsSettings GetAdsSettings()
    {
        return GetResource<AdsSettings>("AdsSettings");
    }

    public static TextAsset GetLanguageFile(string path)
    {
        if (AssetBundlesLoader.HasInstance && AssetBundlesLoader.Instance.IsAssetBundleLoaded("settings"))
        {
            // For example, path "Lang/en" becomes "Assets/Localization/Resources/Lang/en.xml" in
            // the bundle, but stays "Lang/en" for Resources.
            string assetPath = string.Format("Assets/Localization/Resources/{0}.xml", path);
            return AssetBundlesLoader.Instance.GetBundleAsset<TextAsset>("settings", assetPath);           
        }
        else
        {
            return GetResource<TextAsset>(path);
        }
    }

    public static GameObject GetNavigationPoints()
    {
        // Reads only the settings bundle and has no Resources fallback.
        return AssetBundlesLoader.Instance.GetBundleAssetByName<GameObject>("settings", "Waypoints");
    }

    public static T GetLocationAsset<T>(string assetName) where T : Object
    {
        // The shared location bundle is tried first, then each loaded location bundle in the order
        // returned, stopping at the first match. The result is null when none has the asset or
        // GameController has no instance.
        T asset = AssetBundlesLoader.Instance.GetBundleAssetByName<T>("location_all", assetName);
        if (asset == null && GameController.HasInstance)
        {
            foreach(var bundle in GameController.Instance.Locations.GetLoadedBundlesByLocationIndex())
            {
                asset = AssetBundlesLoader.Instance.GetBundleAssetByName<T>(bundle, assetName);
                if (asset != null)
                {
                    break;
                }
            }
        }
        return asset;
    }

    public static T GetResource<T>(string path, string prefabName = "") where T: Object
    {
        string fullPath = path;
        // An empty prefabName leaves path unchanged; otherwise the two are joined with a slash, so
        // "UI" and "Button" give "UI/Button".
        if (prefabName != string.Empty && prefabName.Length > 0)
        {
            fullPath += "/" + prefabName;
        }

        // The type prefix keeps one path loaded as two different types in separate entries.
        string cacheKey = typeof(T) + fullPath;
        if(!_cache.ContainsKey(cacheKey))
        {
            T go = Resources.Load<T>(fullPath);
            if(go != null)
            {
                _cache.Add(cacheKey, go);
            }
            else
            {
                // Failed loads are not cached, so every later call for this key tries
                // Resources.Load again.
                return null;
            }
        }

        return _cache[cacheKey] as T;
    }

    public static void ClearCache()
    {
        _cache.Clear();
        // Clearing the dictionary first releases its references, so the assets it held can be
        // unloaded.
        Resources.UnloadUnusedAssets();
    }
}
