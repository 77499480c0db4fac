// Stand-in for TextMesh Pro: TMP_ColorGradient, a colour gradient preset asset that a text
// element holds in colorGradientPreset.
using UnityEngine;

namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject
    {
    }
}
