/*
 * Serializable inspector data naming a building action, its navigation point and facing direction.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingActionData
{
    public string Name;
    public Transform NavigationPoint;
    public int DirectionToLook;
}
