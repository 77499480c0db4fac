using System;
using UnityEngine;

/// <summary>
/// A themed look of a screen: the object switched on when the theme with this name is current
/// ("default" when there is no theme).
/// </summary>
[Serializable]
public class SkinObject
{
    public string name;
    public GameObject gObj;
}
