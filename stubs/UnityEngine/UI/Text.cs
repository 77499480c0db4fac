// Stand-in for the Unity engine: UnityEngine.UI.Text (holds its text and style; nothing is drawn) and Font.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }
}

namespace UnityEngine
{
    public class Font : Object { }
}
