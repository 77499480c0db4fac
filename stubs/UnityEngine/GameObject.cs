// Stand-in for the Unity engine: GameObject — a named holder of components with a transform (always a RectTransform
// here, so UI and world objects alike answer GetComponent<RectTransform>()), active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        internal int m_scene;

        /// <summary>
        /// Any string is kept as the tag in this stub, unlike Unity, which throws when it is given
        /// a tag that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which rejects a value outside
        /// 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null, false) { }
        public GameObject(string name, params Type[] components) : this(name, null, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        // template: a transform whose local position, rotation, scale and rect the new transform copies (Instantiate).
        internal GameObject(string name, Transform template, bool unused)
        {
            m_name = name;
            var t = new RectTransform();
            t.m_gameObject = this;
            if (template != null) t.CopyLocal(template);
            m_transform = t;
            m_components.Add(t);
            Engine.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (activeInHierarchy != was) Engine.ActiveChanged(this, !was);
        }

        /// <summary>
        /// A tag that is not defined just compares as false in this stub, unlike Unity, which also
        /// logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Engine.Track(c);
            if (activeInHierarchy) Engine.AwakeAndEnable(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.m_components.OfType<T>()).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.m_components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>() => Ancestors().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<T>()).FirstOrDefault();

        // Depth first, self first; inactive objects (and so their children) are skipped unless includeInactive.
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in m_transform.m_children.ToArray())
                foreach (var g in child.m_gameObject.Descendants(includeInactive)) yield return g;
        }

        IEnumerable<GameObject> Ancestors()
        {
            for (var t = m_transform; t != null; t = t.m_parent) yield return t.m_gameObject;
        }

        // An active object by name, or by a path "a/b/c" from a root object.
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                foreach (var root in Engine.LiveObjects().Where(g => g.m_transform.m_parent == null && g.activeInHierarchy && g.m_name == path.Substring(0, i)))
                {
                    var t = root.m_transform.Find(path.Substring(i + 1));
                    if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
                }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.m_name == name && g.activeInHierarchy);
        }
    }
}
