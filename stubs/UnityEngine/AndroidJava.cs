// Stand-in for the Unity engine: AndroidJavaClass / AndroidJavaObject. There is no Java VM here: calls answer default
// values, and a call that answers a Java object answers an empty one (so chained calls reach their own defaults).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {

        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => Answer<T>();
        public T Get<T>(string fieldName) => Answer<T>();
        public T GetStatic<T>(string fieldName) => Answer<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
        public void Dispose() { }

        static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
