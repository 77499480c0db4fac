// Stand-in for TextMesh Pro: TMP_FontAsset, a font asset with its glyph atlas texture.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Texture2D atlas;
    }
}
