// Stand-in for the Unity engine: how Object.Instantiate copies a GameObject tree, as Unity's serializer would. A game
// script gets a new instance (its constructor and field initializers run) with its serialized fields copied (public or
// [SerializeField]; lists, arrays and [Serializable] objects copied deep). An engine part (a stand-in component such as
// Image or Button) is copied whole, with its own copy of the engine objects it holds (a UnityEvent and its listeners).
// References to objects of the copied tree point at their copies; other references (assets, outside objects) stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            var go = CloneObjects(src, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            return go;
        }

        static GameObject CloneObjects(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_name, src.m_transform, false);
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var copy = IsEngine(c.GetType()) ? (Component)c.ShallowCopy() : (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_id = Object.NextId();
                copy.m_destroyed = false;
                copy.m_gameObject = go;
                if (copy is Behaviour b) { b.m_enabled = ((Behaviour)c).m_enabled; b.ResetLifecycle(); }
                go.m_components.Add(copy);
                Engine.Track(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.m_transform.m_children.ToArray())
            {
                var cc = CloneObjects(child.m_gameObject, map, pairs);
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cc.m_transform);
            }
            return go;
        }

        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engine = IsEngine(from.GetType());
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (engine) f.SetValue(to, Copy(f.GetValue(to), map, true)); // the whole copy, after its own ResetLifecycle
                    else if (UnityFields.SerializedField(f)) f.SetValue(to, Copy(f.GetValue(from), map, false));
        }

        static object Copy(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Delegate d) return Delegate.Combine(d.GetInvocationList().Select(x =>
                !x.Method.IsStatic && x.Target is Object target && map.TryGetValue(target, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                map[v] = c;
                for (int i = 0; i < c.Length; i++) c.SetValue(Copy(a.GetValue(i), map, engine), i);
                return c;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var c = (IList)Activator.CreateInstance(type);
                map[v] = c;
                foreach (var e in (IList)v) c.Add(Copy(e, map, engine));
                return c;
            }
            bool deep = engine ? IsEngine(type) && (type.Namespace ?? "").StartsWith("UnityEngine") : UnityFields.SerializableClass(type);
            if (!deep) return v;
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            map[v] = copy;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.FieldType.IsValueType) f.SetValue(copy, Copy(f.GetValue(v), map, engine));
            return copy;
        }
    }
}
