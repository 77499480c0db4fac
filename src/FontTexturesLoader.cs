using UnityEngine;

/// <summary>
/// Settings asset loaded from Resources ("FontTextureLoader").
/// </summary>
public class FontTexturesLoader : ScriptableObject
{
}
