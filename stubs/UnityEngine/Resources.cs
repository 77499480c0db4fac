// Stand-in for the Unity engine: Resources and TextAsset. Assets are files under Engine.AssetsRoot/Resources, named by
// their path without extension. A text file (any extension) loads as a TextAsset; a ScriptableObject type loads from a
// JSON file of its serialized fields; a prefab (GameObject or component) comes from the host's builder in Engine.Prefabs, else it loads as null; art (a
// sprite, a clip, a material, ...) has no file and loads as a blank placeholder of that type. A JSON file with
// "m_Script": "ClassName" is a ScriptableObject of that class when it is asked for as that class, a base of it or Object.
// A list field of ScriptableObjects (Unity keeps them as sub-assets of the file) reads nested JSON objects the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        internal TextAsset(string name, byte[] bytes) { m_name = name; m_bytes = bytes; }

        public byte[] bytes => m_bytes;
        public string text => new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Loaded assets stay loaded (as if still referenced): loading one again gives the same object.
        static readonly Dictionary<string, List<Object>> s_loaded = new Dictionary<string, List<Object>>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = AssetFiles.Find(Path.Combine(Engine.AssetsRoot, "Resources"), path, true);
            return AssetFiles.Load(s_loaded, file ?? "?" + path, file == null ? null : () => File.ReadAllBytes(file), Path.GetFileName(path), systemTypeInstance);
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_done = true };

        internal static void Reset() => s_loaded.Clear();
    }

    internal static class AssetFiles
    {
        // The file at root/relativePath, matching each part regardless of case; anyExtension: the last part is a name
        // without extension.
        internal static string Find(string root, string relativePath, bool anyExtension)
        {
            var dir = root;
            var parts = relativePath.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            if (parts.Length == 0 || !Directory.Exists(dir)) return null;
            var last = parts[^1];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
                !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) &&
                (string.Equals(Path.GetFileName(f), last, StringComparison.OrdinalIgnoreCase) ||
                 anyExtension && string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)));
        }

        // The asset of that key already made that fits the type, else a new one (kept in cache).
        internal static Object Load(Dictionary<string, List<Object>> cache, string key, Func<byte[]> read, string name, Type type)
        {
            if (!cache.TryGetValue(key, out var made)) cache[key] = made = new List<Object>();
            var found = made.FirstOrDefault(o => o && type.IsInstanceOfType(o));
            if (found != null) return found;
            var asset = Make(read?.Invoke(), name, type);
            if (asset != null) made.Add(asset);
            return asset;
        }

        // An asset of the asked type from a file's bytes (null: no file). A JSON file holding "m_Script": "ClassName"
        // is an asset of that ScriptableObject class (needed where the asked type is abstract or Object).
        internal static Object Make(byte[] data, string name, Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return Prefab(Path.GetFileNameWithoutExtension(name), type);
            string text = data == null ? null : new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
            var script = ScriptOf(text);
            if (script != null && type.IsAssignableFrom(script)) type = script;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (data == null) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                JsonConvert.PopulateObject(text, so, UnityFields.Settings);
                SubAssets(so, JObject.Parse(text), name);
                so.m_name = name;
                Engine.Track(so);
                Engine.Send(so, "Awake");
                Engine.Send(so, "OnEnable");
                return so;
            }
            if (type == typeof(Object) || type == typeof(TextAsset)) return data == null ? null : new TextAsset(name, data);
            if (type.IsAbstract || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var art = (Object)Activator.CreateInstance(type, true);
            art.m_name = name;
            return art;
        }

        // List fields of ScriptableObjects, which the JSON rules leave out: each nested object becomes a ScriptableObject of
        // its "m_Script" class, else of the list's element class.
        static void SubAssets(ScriptableObject so, JObject json, string name)
        {
            for (var t = so.GetType(); t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!UnityFields.SerializedField(f) || !f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) continue;
                    var item = f.FieldType.GetGenericArguments()[0];
                    if (!typeof(ScriptableObject).IsAssignableFrom(item) || !(json[f.Name] is JArray items)) continue;
                    var list = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (var i in items) list.Add(i is JObject o ? Make(Encoding.UTF8.GetBytes(o.ToString()), name, item) : null);
                    f.SetValue(so, list);
                }
        }

        static GameObject s_prefabsHolder;

        // A prefab from the host's builder, kept under an inactive holder so that it never wakes, as a prefab asset.
        static Object Prefab(string name, Type type)
        {
            if (!Engine.Prefabs.TryGetValue(name, out var build)) return null;
            if (!s_prefabsHolder)
            {
                s_prefabsHolder = new GameObject("Prefabs");
                s_prefabsHolder.SetActive(false);
                Object.DontDestroyOnLoad(s_prefabsHolder);
            }
            var prefab = build(); // made inactive, so that nothing of it wakes before it is under the holder
            prefab.name = name;
            prefab.transform.SetParent(s_prefabsHolder.transform, false);
            prefab.SetActive(true);
            return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
        }

        static Type ScriptOf(string text)
        {
            if (text == null || !text.TrimStart().StartsWith("{")) return null;
            string script;
            try { script = (string)JObject.Parse(text)["m_Script"]; }
            catch (JsonException) { return null; }
            if (script == null) return null;
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => (t.FullName == script || t.Name == script) && typeof(ScriptableObject).IsAssignableFrom(t));
        }
    }
}
