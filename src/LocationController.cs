/*
 * Holds the building records read from the buildings settings XML and the shadow controllers of
 * each location, and drives loading of location asset bundles. The config is read in the
 * constructor. Once the bundles finish loading, scene BuildingGameObject instances are attached to
 * their records by name. LoadLocationAssets pauses the ActionManager and shows a loading screen.
 * The load callback then links buildings, hides the screen, resumes actions and raises
 * GameController's OnLocationAssetsLoad.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using UnityEngine;

public class LocationController
{
    private LocationBundlesController _bundlesController;

    public const string CONFIG_PATH = "buildings";

    private Dictionary<string, Building> _buildings = new Dictionary<string, Building>();

    private Dictionary<string, LocationShadows> _locationShadows = new Dictionary<string, LocationShadows>();

    public LocationController()
    {
        Initialize();
        _bundlesController = new LocationBundlesController();
    }

    public Dictionary<string, Building> GetBuildings()
	{
        // Returns the live dictionary, so changes made by callers alter the controller's records.
        return _buildings;
	}

    public Building GetBuildingByName(string nameId)
	{
        if(_buildings.ContainsKey(nameId))
        {
            return _buildings[nameId];
        }

        // Unknown names give null rather than throwing.
        return null;
	}

    public void ProgressBuilding(string buildingName, string skinName)
    {
        Building building = GetBuildingByName(buildingName);
        if (building != null)
            building.StepProgress(skinName);

        // Progress is saved even when no building matches the name.
        MonoSingleton<StorageController>.Instance.SaveAll(false);
    }

    public void Initialize()
    {
        ReadConfig(CONFIG_PATH);
    }

    public void LinkBuildings()
    {
        BuildingGameObject[] buildings = Object.FindObjectsOfType<BuildingGameObject>();
        foreach( var building in buildings)
        {
            // Scene objects with no matching config record are left unlinked.
            if(_buildings.ContainsKey(building.buildingName))
            {
                Building info = _buildings[building.buildingName];
                info.SetGameObject(building);
            }
        }
    }

    // Load location's assets and completes when all of them has been loaded to scene
    public void LoadLocationAssets()
	{
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogWarning("Start load location bundles");
        }

        // Actions stay paused until OnAssetsLoad resumes them.
        ActionManager.Instance.Pause(true);
        _bundlesController.LoadAssetsToScene(OnAssetsStartLoad, OnAssetsLoad);
	}

    public string GetLoadingProgressString()
    {
        return _bundlesController.GetProgressString();
    }

    public float GetLoadingProgressValue()
    {
        return _bundlesController.GetProgressValue();
    }

    public IEnumerable<string> GetLoadedBundlesByLocationIndex()
    {
        return _bundlesController.GetLoadedBundlesByLocationIndex();
    }

    private void UpdateBuildingByProgress()
    {

    }

    private void OnAssetsStartLoad()
	{
	    ShowLoadingScreen();
	}

    private void OnAssetsLoad(bool value)
	{
	    // The load result is only logged; linking, hiding and resuming run on success and failure
	    // alike.
	    if (ResourceManager.GetGeneralSettings().DebugMode)
	    {
	        Debug.LogWarningFormat("Location bundles loaded (result: {0})", value);
	    }

        LinkBuildings();
	    HideLoadingScreen();
        ActionManager.Instance.Pause(false);
        // Copied to a local so that the null check and the call see the same delegate.
        var onLocationAssetsLoadEvent = GameController.Instance.OnLocationAssetsLoad;
	    if (onLocationAssetsLoadEvent != null)
        {
            onLocationAssetsLoadEvent();
        }
	}

    private void ShowLoadingScreen()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogWarning("Location bundles - show loading screen");
        }

        UISceneLoadingScreen loadingWindow = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
        // When the scene loading screen is not already shown, the separate bundles loading window
        // is opened instead. Either way, the scene screen switches to location mode.
        if (!loadingWindow.IsWindowVisible())
        {
            UIMainController.Instance.GetWindow("BundlesLoadingScreen").OpenWindow();
        }
        loadingWindow.ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Locations);
    }

    private void HideLoadingScreen()
    {
        UISceneLoadingScreen loadingWindow = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
        // Closes whichever window matches the scene screen's current visibility, then resets the
        // scene screen's mode.
        if (!loadingWindow.IsWindowVisible())
        {
            UIMainController.Instance.GetWindow("BundlesLoadingScreen").CloseWindow();
        }
        else
        {
            UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen").CloseWindow();
        }
        loadingWindow.ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Default);
    }

	public bool ReadConfig(string path)
    {
		TextAsset xmlText = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);

        // Returns false with a log when the asset cannot be loaded, leaving existing records
        // untouched.
        if (!xmlText)
        {
            Debug.Log("Problem loading Location XML");
            return false;
        }

        var stream = new MemoryStream(xmlText.bytes);
        var reader = XmlReader.Create(stream);

		reader.MoveToContent();

        // Each building element is read by its name attribute. A repeated name reuses the same
        // record, so its ReadXml runs again on the later subtree.
        while (reader.ReadToFollowing("building"))
		{
			if(reader.NodeType != XmlNodeType.Element)
				continue;

            string id = reader.GetAttribute("name");
            if (!_buildings.ContainsKey(id))
            {
                _buildings.Add(id, new Building { buildingName = id });
            }

            _buildings[id].ReadXml(reader.ReadSubtree());
        }

        return true;
	}

    public void AddLocationShadow(LocationShadows location)
    {
        // A later registration for the same location name replaces the earlier one.
        if(!_locationShadows.ContainsKey(location.locationName))
        {
            _locationShadows.Add(location.locationName, location);
        }
        else
        {
            _locationShadows[location.locationName] = location;
        }
    }

    public void ChangeLocationShadow(string locationName, bool side)
    {
        if (_locationShadows.ContainsKey(locationName))
        {
            // True calls ChangeSpritesColorInTime and false calls RestoreToWhiteInTime; unknown
            // location names do nothing.
            if(side)
            {
                _locationShadows[locationName].ChangeSpritesColorInTime();
            }
            else
            {
                _locationShadows[locationName].RestoreToWhiteInTime();
            }
        }
    }


}
