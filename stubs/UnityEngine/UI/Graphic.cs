// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic, the bases of the UI graphics (colour, material,
// raycast target).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material s_defaultMaterial;
        public static Material defaultGraphicMaterial => s_defaultMaterial ?? (s_defaultMaterial = new Material((Shader)null) { name = "Default UI Material" });

        Material m_material;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get => m_material ?? defaultGraphicMaterial; set => m_material = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }
}
