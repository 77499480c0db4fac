/*
 * UpdateFragment places the fragment's sprite at its stored anchored position and sizes the image
 * to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPhotoFragment : UIObject<PhotoFragment>
{
    public Image fragmentImage;

    public void UpdateFragment()
    {
        RectTransform rectTransform = transform as RectTransform;
        rectTransform.anchoredPosition = new Vector2(Origin.PointX, Origin.PointY);
        fragmentImage.sprite = Origin.Sprite;
        fragmentImage.SetNativeSize();
    }
}
