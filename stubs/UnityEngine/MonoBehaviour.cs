// Stands in for the Unity engine: Behaviour, MonoBehaviour and its messages, coroutines, scenes, Time, Input and the frame loop (Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Host.Refresh(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, on, held;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Host.Method(GetType(), methodName);
            if (m.info == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Host.StartRoutine(this, (IEnumerator)m.info.Invoke(this, null), methodName);
        }
        // By name it stops only the coroutines started by that name.
        public void StopCoroutine(string methodName) => Host.Stop(this, c => c.name == methodName);
        public void StopAllCoroutines() => Host.Stop(this, c => true);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Host.invokes.Add(new Host.Invocation { owner = this, name = methodName, next = Time.micro + Time.Micro(time), rate = Time.Micro(repeatRate) });

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal object wait;
        internal int frame;
        internal long until;
        internal Coroutine() { }
    }

    public static class Time
    {
        internal static long micro, realMicro, delta;
        internal static bool fixedStep;
        internal static long Micro(float seconds) => (long)Math.Round(seconds * 1e6);
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Both deltas are fixed here. deltaTime is 0.02 times timeScale, rounded to whole
        /// microseconds, and unscaledDeltaTime is always 0.02. Unity's values measure the real
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => fixedStep ? fixedDeltaTime : delta / 1e6f;
        public static float fixedDeltaTime => 0.02f;
        public static float unscaledDeltaTime => 0.02f;
        public static float realtimeSinceStartup => realMicro / 1e6f;
    }

    public enum KeyCode { None = 0, Space = 32 }

    // Keys and the mouse button that the host set hold for one frame.
    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
        internal static bool mouse, nextMouse;
        internal static Vector3 nextPosition;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// This is true only during the one frame after Host.Key. Unity's GetKey stays true on
        /// every frame while the key is held down.
        /// </summary>
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse;
    }

    // HOST SIDE: not part of Unity's API. What Unity's player does around the scripts: the frame loop,
    // scene builders, prefabs, input and a reset between runs.
    public static class Host
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool BuildingPrefabs;
        public static readonly List<string> Logs = new List<string>();

        internal const int KeptScene = -1;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly List<(int index, LoadSceneMode mode)> loads = new List<(int, LoadSceneMode)>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<MonoBehaviour> held = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), (MethodInfo, int)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
        internal static int frameCount, activeScene, buildScene;
        internal static bool inFrame, building, loading;
        internal static int TargetScene => building ? buildScene : activeScene;

        internal class Invocation { public MonoBehaviour owner; public string name; public long next, rate; }

        public static void RegisterScene(int index, Action builder) => builders[index] = builder;
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        public static void Tap(Vector3 screenPos) { Input.nextMouse = true; Input.nextPosition = screenPos; }
        public static void Key(KeyCode key) => Input.nextKeys.Add(key);
        public static void Quit() => PlayerPrefs.Save();
        public static void Pause(bool paused)
        {
            foreach (var mb in Behaviours()) if (mb.awoken && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / 0.02); i < n; i++) Frame();
        }

        public static void Frame()
        {
            inFrame = true;
            frameCount++;
            // Each frame is exactly 20 ms of real time and 20 ms times timeScale of game time, so
            // at timeScale 0.5 Time.micro grows by 10000. realtimeSinceStartup advances only here,
            // not with the wall clock as in Unity.
            Time.delta = (long)Math.Round(20000 * Time.timeScale);
            Time.micro += Time.delta;
            Time.realMicro += 20000;
            (Input.keys, Input.nextKeys) = (Input.nextKeys, Input.keys);
            Input.mouse = Input.nextMouse;
            Input.nextMouse = false;
            if (Input.mouse) Input.mousePosition = Input.nextPosition;
            try
            {
                foreach (var mb in Behaviours()) if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
                // FixedUpdate and the physics step run once per frame whenever timeScale is
                // positive, with fixedDeltaTime still 0.02. Unity runs as many fixed steps as the
                // scaled time needs, so at timeScale 0.5 it would skip every other frame.
                if (Time.timeScale > 0)
                {
                    Time.fixedStep = true;
                    try { Message("FixedUpdate"); } finally { Time.fixedStep = false; }
                    Physics.Step();
                }
                Message("Update");
                foreach (var c in routines.ToArray())
                {
                    if (c.done || c.frame >= frameCount || c.wait is WaitForEndOfFrame) continue;
                    if (c.wait is WaitForSeconds ? Time.micro >= c.until : !(c.wait is Coroutine w) || w.done) Step(c);
                }
                foreach (var iv in invokes.ToArray())
                    for (; iv.owner && Time.micro >= iv.next; iv.next += iv.rate) Call(iv.owner, iv.name);
                foreach (var c in routines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
                foreach (var o in doomed.ToArray()) DestroyNow(o);
                doomed.Clear();
            }
            finally
            {
                inFrame = false;
                Input.keys.Clear();
                Input.mouse = false;
            }
            RunLoads();
            Purge();
        }

        // Destroys everything and forgets scenes, prefabs, input and logs; time starts again at 0.
        public static void Reset()
        {
            foreach (var c in comps) c.destroyed = true;
            foreach (var g in objects) g.destroyed = true;
            objects.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); resources.Clear(); builders.Clear();
            loads.Clear(); doomed.Clear(); held.Clear(); Logs.Clear(); Physics.pairs.Clear();
            Input.keys.Clear(); Input.nextKeys.Clear(); Input.mouse = Input.nextMouse = false; Input.mousePosition = Vector3.zero;
            frameCount = activeScene = 0;
            inFrame = building = loading = BuildingPrefabs = false;
            Time.micro = Time.realMicro = Time.delta = 0;
            Time.timeScale = 1;
            Screen.SetResolution(1280, 720, true);
            platform = RuntimePlatform.Android;
            PlayerPrefs.Unload();
        }

        static MonoBehaviour[] Behaviours() => comps.OfType<MonoBehaviour>().ToArray();
        static void Message(string name)
        {
            // Behaviours get each message in the order their components were added. Unity does not
            // fix the order between scripts unless script execution order sets it.
            foreach (var mb in Behaviours()) if (mb.on && mb.started && !mb.destroyed) Call(mb, name);
        }
        static void Purge()
        {
            objects.RemoveAll(g => g.destroyed);
            comps.RemoveAll(c => c.destroyed);
            routines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => !i.owner);
        }

        // The message on the runtime type or its bases, private included; the most derived one wins.
        internal static (MethodInfo info, int args) Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            return methods[(type, name)] = (found, found?.GetParameters().Length ?? 0);
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            var (m, n) = Method(mb.GetType(), name);
            if (m == null) return false;
            try { m.Invoke(mb, n == 0 ? null : new[] { arg }); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
            return true;
        }

        // Awake on first activation, then OnEnable/OnDisable as the behaviour's state changes.
        internal static void Refresh(MonoBehaviour mb)
        {
            var g = mb.gameObject;
            if (mb.destroyed || mb.held || g.isAsset) return;
            if (!mb.awoken && g.activeInHierarchy) { mb.awoken = true; Call(mb, "Awake"); }
            bool want = !mb.destroyed && mb.enabled && g.activeInHierarchy;
            if (want && !mb.on) { mb.on = true; Call(mb, "OnEnable"); }
            else if (!want && mb.on) { mb.on = false; Call(mb, "OnDisable"); }
            if (!g.activeInHierarchy) Stop(mb, c => true);
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (var g in root.Tree())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) Refresh(mb);
                    else if (c is Rigidbody rb && !g.activeInHierarchy) rb.velocity = Vector3.zero;
                    else if (c is Collider col && !g.activeInHierarchy) Physics.Drop(col);
        }

        // A new component: messages at once, or after the scene builder returns.
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.isAsset) return;
            if (building) { mb.held = true; held.Add(mb); }
            else Refresh(mb);
        }

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!mb || !mb.gameObject.activeInHierarchy || mb.gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (mb ? mb.name : "null") + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine, name = name };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (c.done) return;
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            c.wait = y;
            c.frame = frameCount;
            if (y is WaitForSeconds w) c.until = Time.micro + Time.Micro(w.seconds);
        }

        internal static void Stop(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in routines) if (c.owner == (object)mb && !c.done && which(c)) c.done = true;
        }

        internal static void Destroy(Object o)
        {
            if (!o) return;
            if (!inFrame) DestroyNow(o);
            else if (!doomed.Contains(o)) doomed.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var tree = g.Tree().ToList();
                foreach (var x in tree) foreach (var c in x.components.ToArray()) Kill(c);
                foreach (var x in tree) x.destroyed = true;
                g.transform.m_parent?.children.Remove(g.transform);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                // Only OnDisable is sent on destruction here. Unity would also call OnDestroy on a
                // behaviour whose Awake had run.
                if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
                Stop(mb, r => true);
            }
            c.destroyed = true;
        }

        internal static void RequestLoad(int index, LoadSceneMode mode)
        {
            loads.Add((index, mode));
            if (!inFrame) RunLoads();
        }

        // Runs the scene builders; messages of what they create wait until the builder returns.
        static void RunLoads()
        {
            if (loading) return;
            loading = true;
            try
            {
                while (loads.Count > 0)
                {
                    var (index, mode) = loads[0];
                    loads.RemoveAt(0);
                    if (!builders.TryGetValue(index, out var builder)) { Debug.LogError("Scene " + index + " couldn't be loaded: no builder"); continue; }
                    if (mode == LoadSceneMode.Single)
                    {
                        foreach (var g in objects.ToArray()) if (g && g.transform.m_parent is null && g.scene != KeptScene) DestroyNow(g);
                        activeScene = index;
                    }
                    building = true;
                    buildScene = index;
                    try { builder(); }
                    finally { building = false; }
                    var woken = held.ToArray();
                    held.Clear();
                    foreach (var mb in woken) mb.held = false;
                    foreach (var mb in woken) Refresh(mb);
                }
            }
            finally { loading = false; }
            Purge();
        }

        internal static bool Unload(int index)
        {
            var roots = objects.Where(g => g && g.transform.m_parent is null && g.scene == index).ToArray();
            foreach (var g in roots) DestroyNow(g);
            return roots.Length > 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        // Inside a frame the load happens at its end, as in Unity; outside one, at once.
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Host.RequestLoad(sceneBuildIndex, mode);
        public static bool UnloadScene(int sceneBuildIndex) => Host.Unload(sceneBuildIndex);
    }
}
