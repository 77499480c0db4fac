using System;
using UnityEngine;

/// <summary>
/// A track an animal runs along: it appears at startPoint and moves to endPoint.
/// </summary>
[Serializable]
public class Way
{
    public Vector3 startPoint;
    public Vector3 endPoint;
}
