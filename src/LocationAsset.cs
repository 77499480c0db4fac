/*
 * A location slot whose content is a prefab instantiated as its child. NeedLoad is true only while
 * the slot has no children, so a filled slot is skipped by later passes. ClearObject destroys only
 * the first child. GetFullPath builds a prefab path from assetName: "tree" becomes
 * "Assets/Prefabs/CharacterBundles/LocationCharacters/tree.prefab".
 */
using UnityEngine;

public class LocationAsset : BaseLocationAsset
{
    public string assetName;

    public void PutGameObject(GameObject prefab)
    {
        Instantiate(prefab, transform, false);
    }

    public override bool NeedLoad()
    {
        return transform.childCount == 0;
    }

    public override void PutObject(Object obj)
    {
        if(obj == null)
        {
            Debug.LogError("Asset not found " + assetName, gameObject);
            return;
        }

        // With worldPositionStays false, the instance keeps its prefab-local position and rotation
        // under this transform.
        Instantiate(obj, transform, false);
    }

    public override string GetFullPath()
    {
        return string.Format("Assets/Prefabs/CharacterBundles/LocationCharacters/{0}.prefab", assetName);
    }

    public override LoadAssetType GetLoadAssetType()
    {
        return LoadAssetType.GameObject;
    }

    public override void ClearObject()
    {
        if(transform.childCount > 0)
        {
            Transform child = transform.GetChild(0);
            Destroy(child.gameObject);
        }
    }
}
