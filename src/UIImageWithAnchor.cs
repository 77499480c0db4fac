/*
 * Sets a sprite on the sibling Image at native size, then moves the RectTransform so that the
 * sprite's pivot lands on the anchor, on each axis not flagged to be ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
public class UIImageWithAnchor : MonoBehaviour
{
	public bool ignoreX;
	public bool ignoreY;

	public void SetSprite( Sprite sprite )
	{
		Image image = GetComponent<Image>();
		image.sprite = sprite;
		image.SetNativeSize();
		
		RectTransform rectTransform = transform as RectTransform;
		
		// Converts sprite pixels to UI units. For example, if pixelsPerUnit equals the reference
		// constant, the factor is 1; a pivot of (32, 10) with positive scale then gives (-32,
		// -10), and a negative x scale flips x to +32.
		float unitSizeInPixel = UIConstants.REFERENCE_PIXELS_PER_UNIT / sprite.pixelsPerUnit;
		float xPosition = ignoreX ? rectTransform.anchoredPosition.x : - Mathf.Sign( rectTransform.localScale.x ) * sprite.pivot.x * unitSizeInPixel;
		float yPosition = ignoreY ? rectTransform.anchoredPosition.y : - Mathf.Sign( rectTransform.localScale.y ) * sprite.pivot.y * unitSizeInPixel;
		rectTransform.anchoredPosition = new Vector2( xPosition, yPosition );
	}
}
