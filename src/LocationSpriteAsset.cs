/*
 * A location slot whose content is a sprite on this object's SpriteRenderer. The sorting layer,
 * order, flips and material are stored here, so they can be captured from an existing renderer and
 * reapplied whenever a sprite is put. NeedLoad is always true, so every pass supplies the sprite
 * again. ClearObject destroys the whole renderer, and the next PutObject adds a new one and
 * restores these settings.
 */
using System;
using UnityEngine;

public class LocationSpriteAsset : BaseLocationAsset
{
    public string spritePath;

    // hardcoded data
    public string sortingLayerName;
    public int sortingOrder;
    public bool flipX;
    public bool flipY;
    public Material material;

    public void FillFieldsBySpriteRenderer(SpriteRenderer sr)
    {
        sortingLayerName = sr.sortingLayerName;
        sortingOrder = sr.sortingOrder;
        flipX = sr.flipX;
        flipY = sr.flipY;
        material = sr.sharedMaterial;
    }

    public void FillSpriteRendererFields(SpriteRenderer sr)
    {
        sr.sortingLayerName = sortingLayerName;
        sr.sortingOrder = sortingOrder;
        sr.flipX = flipX;
        sr.flipY = flipY;
        // A null material leaves the renderer's current material, which is the default one on a
        // newly added renderer.
        if(material != null)
        {
            sr.sharedMaterial = material;
        }
    }

    public override bool NeedLoad()
    {
        return true;
    }

    public override void PutObject(UnityEngine.Object obj)
    {
        // A null result and a loaded object that is not a Sprite both end here with the same
        // error.
        Sprite sprite = obj as Sprite;
        if (sprite == null)
        {
            Debug.LogError("sprite not found at path: " + spritePath, gameObject);
            return;
        }

        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if(sr == null)
        {
            sr = gameObject.AddComponent<SpriteRenderer>();
        }
        sr.sprite = sprite;
        FillSpriteRendererFields(sr);
    }

    public override string GetFullPath()
    {
        return spritePath;
    }

    public override LoadAssetType GetLoadAssetType()
    {
        return LoadAssetType.Sprite;
    }

    public override void ClearObject()
    {
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if(sr != null)
        {
            Destroy(sr);
        }
    }
}
