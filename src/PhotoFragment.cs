/*
 * Describes one historical photo piece: sprite, size, placement, rotation and unlock state.
 */
using UnityEngine;

public class PhotoFragment
{
    #region properties

    public string Id { get; set; }
    public string SpriteName { get; set; }
    public FragmentSize Size { get; set; }
    public int PointX { get; set; }
    public int PointY { get; set; }
    public bool Rotated { get; set; }
    public bool Unlocked { get; set; }
    public string HistoricalPhotoId { get; set; }

    #endregion

    /// <summary>
    /// Fetched from the asset bundle loader on every access, from the folder named after the owning
    /// photo's id.
    /// </summary>
    public Sprite Sprite { get { return MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "HistoricalPhotos/" + HistoricalPhotoId, SpriteName, "png"); } }
}
