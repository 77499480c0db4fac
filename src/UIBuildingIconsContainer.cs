/*
 * Keeps at most one state icon per building, keyed by building name, plus one shared arrow icon
 * for interactions. Adding an icon either creates a new one from the prefab for the requested type
 * or swaps the existing one when its type differs. Each new icon is parented under iconsRoot, is
 * given this container's RectTransform as its parent rect, and is attached to its building.
 * Removal drops the map entry and destroys the GameObject. Awake must run before any icon is
 * added, since the prefab lookup is built there.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuildingIconsContainer : MonoBehaviour
{
    public UIBuildingIconBuildingState buildingStatePrefab;
    public UIBuildingIconWaitingForButtonState waitingForButtonStatePrefab;

    public Transform iconsRoot;

    public UIBuildingArrowIcon buildingArrowIcon;

    /// <summary>
    /// Two buildings with the same buildingName share one slot, so the later add replaces or keeps
    /// the earlier building's icon.
    /// </summary>
    private Dictionary<string, UIBuildingIconBase> _icons = new Dictionary<string, UIBuildingIconBase>();
    private Dictionary<BuildingIconType, UIBuildingIconBase> _prefabs;

    private void Awake()
    {
        _prefabs = new Dictionary<BuildingIconType, UIBuildingIconBase>
        {
            { BuildingIconType.BuildingState, buildingStatePrefab },
            { BuildingIconType.WaitingForButton, waitingForButtonStatePrefab },
        };
    }

    public void AddBuildingIcon(Building building, BuildingIconType type)
    {
        string buildingName = building.buildingName;
        if (_icons.ContainsKey(buildingName))
        {
            UIBuildingIconBase oldIcon = _icons[buildingName];
            // Requesting the type already shown is a no-op. The existing icon stays attached and
            // is not recreated.
            if (type != oldIcon.GetIconType())
            {
                UIBuildingIconBase buildingIcon = CreateBuildingIcon(type);
                buildingIcon.AttachToBuilding(building);
                // The replacement is stored before the old icon is destroyed, so the map never
                // points at a destroyed icon.
                _icons[buildingName] = buildingIcon;
                DestoryBuildingIcon(oldIcon);
            }
        }
        else
        {
            UIBuildingIconBase buildingIcon = CreateBuildingIcon(type);
            buildingIcon.AttachToBuilding(building);
            _icons.Add(buildingName, buildingIcon);
        }
    }

    public void RemoveBuildingIcon(Building building)
    {
        string buildingName = building.buildingName;
        // Removing a building that has no icon does nothing.
        if (_icons.ContainsKey(buildingName))
        {
            UIBuildingIconBase icon = _icons[buildingName];
            _icons.Remove(buildingName);
            DestoryBuildingIcon(icon);
        }
    }

    public void ShowPressArrow(BuildingInteract buildingInteract)
    {
        buildingArrowIcon.AttachToBuildingInteract(buildingInteract);
    }

    /// <summary>
    /// The arrow is a single shared icon, so hiding detaches it whatever interact is passed.
    /// </summary>
    public void HidePressArrow(BuildingInteract buildingInteract)
    {
        buildingArrowIcon.DetachIcon();
    }

    private UIBuildingIconBase CreateBuildingIcon(BuildingIconType type)
    {
        // A type missing from the prefab map throws KeyNotFoundException here.
        UIBuildingIconBase icon = ((GameObject)Instantiate(_prefabs[type].gameObject)).GetComponent<UIBuildingIconBase>();
        // Passing false keeps the prefab's local position, rotation and scale instead of
        // preserving its world placement.
        icon.transform.SetParent(iconsRoot, false);
        MakeDirtyIconsRoot();
        icon.parentRectTransform = transform as RectTransform;
        return icon;
    }

    private void DestoryBuildingIcon(UIBuildingIconBase icon)
    {
        Destroy(icon.gameObject);
    }

    /// <summary>
    /// Turning the root off and on in the same call makes Unity run OnDisable and OnEnable on it
    /// and its active children, which refreshes components that rebuild when enabled.
    /// </summary>
    private void MakeDirtyIconsRoot()
    {
        iconsRoot.gameObject.SetActive(false);
        iconsRoot.gameObject.SetActive(true);
    }
}
