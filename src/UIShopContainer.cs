using System.Collections.Generic;
using Assets.Scripts.Core;

/// <summary>
/// Pooled list of the shop items in the magic box.
/// </summary>
public class UIShopContainer : UIContainerWithPool<UILockedObject, BaseLockedObject>
{
    protected override string GetKey(BaseLockedObject origin)
    {
        return origin.Id;
    }

    /// <summary>
    /// Creates the tiles still missing and refreshes every tile.
    /// </summary>
    public void UpdateContainer()
    {
        IEnumerable<ShopElement> shopElements = MonoSingleton<GameController>.Instance.MagicBox.GetAllShopElements();

        foreach (ShopElement origin in shopElements)
        {
            if (!Contains(origin))
            {
                Add(origin);
            }

            GetByOrigin(origin).ParentContainer = this;
            GetByOrigin(origin).UpdateImage();
        }
    }
}
