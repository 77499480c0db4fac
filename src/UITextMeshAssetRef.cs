/*
 * Loading only reapplies every TextStyleComponent on this object; no asset is resolved.
 */
using UnityEngine;

public class UITextMeshAssetRef : BaseAssetReference
{
    public override AssetType GetAssetType()
    {
        return AssetType.TextMesh;
    }

    public override void LoadObject()
    {
        var styleComps = GetComponents<TextStyleComponent>();
        foreach (var styleComp in styleComps)
        {
            styleComp.ApplyStyle();
        }
    }

    public override bool NeedLoad()
    {
        return true;
    }
}
