// Stand-in for the Unity engine: the player loop. Not a Unity type — the host and the tests drive the game through it:
// Frame(dt) runs one frame on a simulated clock (Start, Update, Invokes, coroutines, LateUpdate, OnGUI, end of frame,
// pending destroys, a pending scene load); RunUntil runs frames until a condition holds; Reset clears everything.
// Script messages (Awake, OnEnable, Start, Update, ...) are found by reflection, whatever their access, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> s_assets = new List<ScriptableObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double at)> s_invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double at)> s_destroys = new List<(Object, double)>();
        static readonly List<Task> s_requests = new List<Task>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_inFrame;
        internal static string s_pendingScene;

        /// <summary>The project's Assets/ folder: Resources/ and the asset bundle folders are read under it.</summary>
        public static string AssetsRoot { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        /// <summary>One builder per scene name; SceneManager.LoadScene calls it to create the scene's root objects.</summary>
        public static Dictionary<string, Action> SceneBuilders { get; } = new Dictionary<string, Action>();

        /// <summary>
        /// Prefabs are engine assets with no file here: the host registers a builder per prefab name (the asset's name
        /// without folder or extension); the builder makes it inactive, and Resources.Load / AssetBundle.LoadAsset of a
        /// GameObject or component make it once and keep it, active, under an inactive holder.
        /// </summary>
        public static Dictionary<string, Func<GameObject>> Prefabs { get; } = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This machine's hosts file for the web requests (WWW): a request whose URL starts with a key goes to the value
        /// followed by the rest of the URL, so an address the game's code names is pointed at a stand-in here. Reset clears it.
        /// </summary>
        public static Dictionary<string, string> Hosts { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static string Route(string url)
        {
            foreach (var h in Hosts) if (url.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase)) return h.Value + url.Substring(h.Key.Length);
            return url;
        }

        /// <summary>True once Application.Quit (or Engine.Quit) ran; RunUntil stops then.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>How long (real seconds) a frame waits for web requests still in flight before it runs.</summary>
        public static float RequestTimeoutSeconds { get; set; } = 30f;

        internal static bool InFrame => s_inFrame;

        // The thread that runs the frames (the last to call Reset, else the first to call Frame or LoadScene); the game's
        // scripts run on it.
        static int s_mainThread;
        internal static bool OnMainThread => s_mainThread == 0 || s_mainThread == Environment.CurrentManagedThreadId;
        internal static void ClaimMainThread() { if (s_mainThread == 0) s_mainThread = Environment.CurrentManagedThreadId; }

        // ---------------- the loop ----------------

        public static void Frame(float dt = 1f / 30f)
        {
            if (s_inFrame) throw new InvalidOperationException("Engine.Frame was called from inside a frame.");
            ClaimMainThread();
            WaitForRequests();
            s_inFrame = true;
            try
            {
                // Destroys asked for between frames (a scene's Awake) are done before the frame, so those objects never Start.
                DestroyDue();
                Time.Advance(dt);
                foreach (var mb in s_behaviours.ToArray())
                    if (!mb.m_destroyed && mb.m_awoken && !mb.m_started && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                    {
                        mb.m_started = true;
                        Send(mb, "Start");
                    }
                foreach (var mb in s_behaviours.ToArray()) if (Runs(mb)) Send(mb, "FixedUpdate");
                foreach (var mb in s_behaviours.ToArray()) if (Runs(mb)) Send(mb, "Update");
                RunInvokes();
                RunCoroutines(false);
                foreach (var mb in s_behaviours.ToArray()) if (Runs(mb)) Send(mb, "LateUpdate");
                foreach (var mb in s_behaviours.ToArray()) if (Runs(mb)) Send(mb, "OnGUI");
                GUI.EndPass();
                RunCoroutines(true);
                DestroyDue();
            }
            finally { s_inFrame = false; }
            if (s_pendingScene != null)
            {
                var scene = s_pendingScene;
                s_pendingScene = null;
                SceneManager.Load(scene);
                // What the new scene's Awake destroyed (a second singleton) goes in the frame that loaded it, as in Unity.
                DestroyDue();
            }
        }

        static void DestroyDue()
        {
            foreach (var d in s_destroys.ToArray())
                if (d.at <= Time.timeAsDouble) { s_destroys.Remove(d); DestroyNow(d.obj); }
        }

        /// <summary>Runs frames until condition() holds (true) or maxSeconds of simulated time passed or the game quit (false).</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 30f)
        {
            double end = Time.realtimeSinceStartupAsDouble + maxSeconds;
            while (true)
            {
                if (condition()) return true;
                if (HasQuit || Time.realtimeSinceStartupAsDouble >= end) return false;
                Frame(dt);
            }
        }

        /// <summary>Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to the scripts of active objects.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) { Send(mb, "OnApplicationPause", paused); Send(mb, "OnApplicationFocus", !paused); }
        }

        /// <summary>Sends OnApplicationQuit to the scripts of active objects and marks the game as quit.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Send(mb, "OnApplicationQuit");
        }

        /// <summary>For tests: drops every object (no messages), and clears time, scenes, loaded resources, the PlayerPrefs cache, input, the hosts and the quit state.</summary>
        public static void Reset()
        {
            s_mainThread = Environment.CurrentManagedThreadId;
            foreach (var go in s_objects) { go.m_destroyed = true; foreach (var c in go.m_components) c.m_destroyed = true; }
            foreach (var so in s_assets) so.m_destroyed = true;
            s_objects.Clear(); s_behaviours.Clear(); s_assets.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear();
            lock (s_requests) s_requests.Clear();
            s_pendingScene = null;
            HasQuit = false;
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Input.Reset();
            Application.Reset();
            Hosts.Clear();
        }

        static bool Runs(MonoBehaviour mb) => !mb.m_destroyed && mb.m_started && mb.m_enabled && mb.m_gameObject.activeInHierarchy;

        // ---------------- web requests ----------------

        internal static void TrackRequest(Task task) { lock (s_requests) s_requests.Add(task); }

        // Requests in flight finish before the next frame, so a coroutine waiting on one resumes the frame after it was sent.
        static void WaitForRequests()
        {
            Task[] pending;
            lock (s_requests) { pending = s_requests.ToArray(); s_requests.Clear(); }
            if (pending.Length > 0)
                try { Task.WaitAll(pending, TimeSpan.FromSeconds(RequestTimeoutSeconds)); } catch (AggregateException) { }
        }

        // ---------------- objects and messages ----------------

        internal static void Register(GameObject go)
        {
            go.m_scene = SceneManager.s_active;
            s_objects.Add(go);
        }

        internal static void Track(Object o)
        {
            if (o is MonoBehaviour mb) s_behaviours.Add(mb);
            else if (o is ScriptableObject so) s_assets.Add(so);
        }

        internal static IEnumerable<GameObject> LiveObjects() => s_objects.ToArray();

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in s_objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_components) if (type.IsInstanceOfType(c)) yield return c;
            }
            foreach (var so in s_assets.ToArray()) if (type.IsInstanceOfType(so)) yield return so;
        }

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                    if (m != null) break;
                }
                s_methods[(type, name)] = m;
                return m;
            }
        }

        // Calls the script's message method if it has one (an IEnumerator Start runs as a coroutine). False if it has none.
        internal static bool Send(Object target, string method, object arg = null)
        {
            var m = FindMethod(target.GetType(), method, arg == null ? 0 : 1);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(target, arg == null ? null : new[] { arg });
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        // A component added to an active object, or its object made active for the first time: Awake, then OnEnable.
        internal static void AwakeAndEnable(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        // go's activeInHierarchy changed: its scripts and those of the children that follow it get Awake/OnEnable or OnDisable.
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var affected = new List<GameObject>();
            void Collect(GameObject g)
            {
                affected.Add(g);
                foreach (var child in g.m_transform.m_children) if (child.m_gameObject.m_activeSelf) Collect(child.m_gameObject);
            }
            Collect(go);
            foreach (var g in affected)
                foreach (var c in g.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                    if (nowActive) { if (g.activeInHierarchy) AwakeAndEnable(mb); }
                    else
                    {
                        if (mb.m_awoken && mb.m_enabled) Send(mb, "OnDisable");
                        StopCoroutines(mb, co => true);
                    }
                }
        }

        internal static void Activate(GameObject go)
        {
            if (go.activeInHierarchy) ActiveChanged(go, true);
        }

        internal static void ScheduleDestroy(Object obj, float t) => s_destroys.Add((obj, Time.timeAsDouble + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.Descendants(true).ToList();
                foreach (var g in all)
                    if (g.activeInHierarchy)
                        foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                            if (!mb.m_destroyed && mb.m_awoken && mb.m_enabled) Send(mb, "OnDisable");
                foreach (var g in all)
                    foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.m_destroyed && mb.m_awoken) Send(mb, "OnDestroy");
                foreach (var g in all)
                {
                    g.m_destroyed = true;
                    foreach (var c in g.m_components) Forget(c);
                    s_objects.Remove(g);
                }
                go.m_transform.m_parent?.m_children.Remove(go.m_transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.m_awoken)
                {
                    if (mb.m_enabled && mb.m_gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
                Forget(c);
                c.m_gameObject.m_components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject so) { Send(so, "OnDestroy"); s_assets.Remove(so); }
                obj.m_destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Remove(mb);
                StopCoroutines(mb, co => true);
                s_invokes.RemoveAll(i => i.owner == mb);
            }
        }

        // ---------------- Invoke ----------------

        internal static void Invoke(MonoBehaviour owner, string method, float time) => s_invokes.Add((owner, method, Time.timeAsDouble + time));

        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (inv.at > Time.timeAsDouble || !s_invokes.Remove(inv) || inv.owner.m_destroyed) continue;
                if (!Send(inv.owner, inv.method)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in s_coroutines.ToArray()) if (co.m_owner == owner && which(co)) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
        }

        // Runs the routine to its next yield and notes what it waits for.
        static void Step(Coroutine co)
        {
            try
            {
                if (!co.m_routine.MoveNext()) { Finish(co); return; }
            }
            catch (Exception e) { Finish(co); Debug.LogException(e); return; }
            var y = co.m_routine.Current;
            co.m_wait = y;
            co.m_yieldFrame = Time.frameCount;
            co.m_child = null;
            if (y is WaitForSeconds w) co.m_resumeAt = Time.timeAsDouble + w.m_Seconds;
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction)) co.m_child = StartCoroutine(co.m_owner, nested);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.m_wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.m_yieldFrame >= Time.frameCount) return false;
            switch (y)
            {
                case WaitForSeconds _: return Time.timeAsDouble >= co.m_resumeAt;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.m_done;
                case AsyncOperation op: return op.isDone;
                default: return co.m_child == null || co.m_child.m_done;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy) { Finish(co); continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { Finish(co); Debug.LogException(e); continue; }
                if (ready) Step(co);
            }
        }
    }
}
