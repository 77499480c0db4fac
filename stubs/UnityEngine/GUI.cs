// Stand-in for the Unity engine: immediate-mode GUI, GUILayout and Gizmos (nothing is drawn; buttons are never pressed).
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text) => text;
    }

    public static class GUILayout
    {
        public static bool Button(string text) => false;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
