// Stand-in for the Unity engine: Input — no touches, keys or mouse unless the host or a test feeds them
// (Input.touches, Input.SetKey, Input.SetMouseButton, Input.mousePosition, Input.SetAxis).
// "Down" states last for the frame after they were fed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_keyDownFrame = new Dictionary<KeyCode, int>();
        static readonly HashSet<int> s_buttons = new HashSet<int>();
        static readonly Dictionary<int, int> s_buttonDownFrame = new Dictionary<int, int>();
        static readonly Dictionary<string, int> s_namedDownFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        /// <summary>The touches of the current frames; the host or a test fills and clears it.</summary>
        public static List<Touch> touches { get; } = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keyDownFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => s_buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => s_buttonDownFrame.TryGetValue(button, out var f) && f == Time.frameCount;
        public static bool GetButtonDown(string buttonName) => s_namedDownFrame.TryGetValue(buttonName, out var f) && f == Time.frameCount;
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;

        // Feeding: a press is "down" during the next frame and held until released.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_keys.Add(key)) s_keyDownFrame[key] = Time.frameCount + 1;
            if (!pressed) s_keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && s_buttons.Add(button)) s_buttonDownFrame[button] = Time.frameCount + 1;
            if (!pressed) s_buttons.Remove(button);
        }

        public static void PressButton(string buttonName) => s_namedDownFrame[buttonName] = Time.frameCount + 1;
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;

        internal static void Reset()
        {
            touches.Clear(); s_keys.Clear(); s_keyDownFrame.Clear(); s_buttons.Clear(); s_buttonDownFrame.Clear();
            s_namedDownFrame.Clear(); s_axes.Clear(); mousePosition = Vector3.zero;
        }
    }
}
