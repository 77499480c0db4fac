// Stand-in for the Unity engine: UnityEngine.UI.Image (holds its sprite and fill; nothing is drawn).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float m_fillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => m_fillAmount; set => m_fillAmount = Mathf.Clamp01(value); }

        // Sizes the rectangle to the sprite's pixels (at the default 100 reference pixels per unit).
        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null) return;
            float scale = 100f / sprite.pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
        }
    }
}
