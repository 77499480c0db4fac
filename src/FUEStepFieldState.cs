/*
 * Holds one tutorial step's data as an asset: slot grid coordinates, prefabs for the mask, popup
 * and helpers, the popup text, and two alternative pairs of shown and hidden popup positions.
 */
using System;
using UnityEngine;

public class FUEStepFieldState : ScriptableObject
{
    [Serializable]
    public struct Pos
    {
        public int x;
        public int y;
    }

    public Pos[] availSlotsPos;
    public Pos centerSlotPos;
    public Pos nearSlotPos;

    public GameObject maskPrefab;
    public GameObject popupPrefab;
    public GameObject[] prefabs;
    public string popupText;
    public Vector2 popupShownPos;
    public Vector2 popupHidePos;
    public Vector2 popupShownPos2;
    public Vector2 popupHidePos2;
    public GameObject[] popupItems;
}
