using System;

/// <summary>
/// Where a referenced asset lives: an asset in a bundle, or with no bundle name an
/// AssetReferences entry in Resources.
/// </summary>
[Serializable]
public class RefInfo
{
    public string bundleName;
    public string assetName;
}
