/*
 * Holds one asset reference for BaseAssetReference to resolve by name.
 */
using UnityEngine;

public class AssetReferenceSO : ScriptableObject 
{
    public UnityEngine.Object asset;
}
