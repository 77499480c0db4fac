/*
 * Base class for map icons pinned to a building. Attaching stores the building, anchors the icon
 * at its icon attach point with no offset, and forwards clicks to the building.
 */
using Assets.Scripts.Quests;
using UnityEngine;

public abstract class UIBuildingIconBase : UIMapAttachedElement
{
    protected Building _parent;

    public void AttachToBuilding(Building building)
    {
        _parent = building;
        SetTarget(building.Object.iconAttachPoint, Vector3.zero);
    }

    public void OnIconClick()
    {
        _parent.OnBuildingClick();
    }

    public abstract BuildingIconType GetIconType();
}
