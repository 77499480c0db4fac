// Stand-in for the Unity engine: UnityEngine.Assertions.Assert (a failed assertion logs an error and throws AssertionException).
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) { }
    }

    public static class Assert
    {
        static void Fail(string what, string message)
        {
            string text = what + (string.IsNullOrEmpty(message) ? "" : "\n" + message);
            Debug.LogError("Assertion failed: " + text);
            throw new AssertionException(text);
        }

        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsNotNull(object value, string message = null) { if (value == null || (value is Object o && !o)) Fail("Value was Null", message); }
    }
}
