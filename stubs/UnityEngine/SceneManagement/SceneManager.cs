// Stand-in for the Unity engine: UnityEngine.SceneManagement — scenes are made by the host's builders
// (Engine.SceneBuilders, one per scene name); loading one drops the objects not kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        public string name => SceneManager.NameOf(m_Handle);

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        static int s_nextHandle;
        internal static int s_active;
        static bool s_loading;

        public static event Action<Scene, Scene> activeSceneChanged;

        internal static string NameOf(int handle) => handle == -1 ? "DontDestroyOnLoad" : s_names.TryGetValue(handle, out var n) ? n : "";

        public static Scene GetActiveScene() => new Scene(s_active);

        // The scene last loaded under that name (an invalid scene if none was).
        public static Scene GetSceneByName(string name) => new Scene(s_names.Where(p => p.Value == name).Select(p => p.Key).DefaultIfEmpty(0).Max());

        // Inside a frame (or a scene's building) the load happens at the end of the frame, as in Unity; outside one (the
        // host) at once.
        public static void LoadScene(string sceneName)
        {
            if (!Engine.SceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has no builder (Engine.SceneBuilders).");
                return;
            }
            if (Engine.InFrame || s_loading) Engine.s_pendingScene = sceneName;
            else Load(sceneName);
        }

        // buildIndex: the position of the scene's builder in Engine.SceneBuilders.
        public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.SceneBuilders.Keys.ElementAt(sceneBuildIndex));

        internal static void Load(string sceneName)
        {
            Engine.ClaimMainThread();
            foreach (var go in Engine.LiveObjects())
                if (go.m_transform.m_parent == null && !go.m_dontDestroy) Engine.DestroyNow(go);
            var old = new Scene(s_active);
            s_active = ++s_nextHandle;
            s_names[s_active] = sceneName;
            s_loading = true;
            try { Engine.SceneBuilders[sceneName](); }
            finally { s_loading = false; }
            foreach (var handler in activeSceneChanged?.GetInvocationList() ?? new Delegate[0])
                try { ((Action<Scene, Scene>)handler)(old, new Scene(s_active)); }
                catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            s_names.Clear();
            s_active = 0;
            s_loading = false;
            activeSceneChanged = null;
        }
    }
}
