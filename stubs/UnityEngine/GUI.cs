// Stand-in for the Unity engine: immediate-mode GUI, GUILayout and Gizmos. Nothing is drawn: the engine sends OnGUI once
// a frame, and the texts the pass drew (labels, buttons, text fields, in order) are kept in GUI.Shown; a button that the
// host or a test pressed by its text (GUI.Press) answers true in the next pass, and text typed (GUI.Type) goes into the
// next pass's first text field, as keyboard input goes into the focused field.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> s_drawn = new List<string>();
        static readonly HashSet<string> s_pressed = new HashSet<string>();
        static string s_typed;

        /// <summary>The texts the last OnGUI pass drew.</summary>
        public static IReadOnlyList<string> Shown { get; private set; } = new string[0];

        /// <summary>Presses the button with this text in the next pass.</summary>
        public static void Press(string buttonText) => s_pressed.Add(buttonText);

        /// <summary>Types this text into the next pass's first text field.</summary>
        public static void Type(string text) => s_typed = text;

        internal static void EndPass()
        {
            Shown = s_drawn.ToArray();
            s_drawn.Clear();
            s_pressed.Clear();
            s_typed = null;
        }

        public static bool Button(Rect position, string text)
        {
            s_drawn.Add(text);
            return s_pressed.Remove(text);
        }

        public static void Label(Rect position, string text) => s_drawn.Add(text);

        public static string TextField(Rect position, string text)
        {
            if (s_typed != null) { text = s_typed; s_typed = null; }
            s_drawn.Add(text);
            return text;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text) => GUI.Button(default, text);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
