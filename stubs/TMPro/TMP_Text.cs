// Stand-in for TextMesh Pro: TMP_Text, the base of the text components. A UI graphic that holds
// its text and its style (font, font material, size, alignment, colour gradient); nothing is
// drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TMP_FontAsset font;
        public Material fontMaterial;
        public float fontSize = 36f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool enableVertexGradient;
        public TMP_ColorGradient colorGradientPreset;
    }
}
