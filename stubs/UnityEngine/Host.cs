// Stand-in for the Unity engine (not on this machine): the player loop that drives MonoBehaviours, coroutines,
// Invoke, physics events and scene loading, plus the host driver the example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string method, object value = null) =>
            StartCoroutine((IEnumerator)Host.Call(this, method, value));
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }

        public void Invoke(string method, float time) => Host.invokes.Add(new Host.Invocation { owner = this, method = method, at = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string method, float time, float rate) =>
            Host.invokes.Add(new Host.Invocation { owner = this, method = method, at = Time.time + time, repeat = rate });
        public void CancelInvoke(string method) => Host.invokes.RemoveAll(i => i.owner == this && i.method == method);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float waitUntil;
        internal Func<bool> waitFor;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress;
        public bool isDone;
        internal int scene;
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at a thirtieth of a second, and time advances by exactly that each
        /// frame, unlike Unity, where both follow real frame timing.
        /// </summary>
        public static float time, deltaTime = Host.FrameTime;
        public static int frameCount;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude => Host.Gyro;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
        internal static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        internal static bool?[] pending = new bool?[3];
        public static Gyroscope gyro = new Gyroscope();
        /// <summary>
        /// A key from Host.Key counts for one frame only, so GetKey matches GetKeyDown here, unlike
        /// Unity, where GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode k) => keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k);
        public static bool GetMouseButton(int b) => held[b];
        public static bool GetMouseButtonDown(int b) => down[b];
        public static bool GetMouseButtonUp(int b) => up[b];

        internal static void BeginFrame()
        {
            keys = pendingKeys; pendingKeys = new HashSet<KeyCode>();
            for (int b = 0; b < 3; b++)
            {
                down[b] = pending[b] == true && !held[b];
                up[b] = pending[b] == false && held[b];
                if (pending[b] != null) held[b] = pending[b].Value;
                pending[b] = null;
            }
        }
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Escape, Return }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, where Unity reports the real screen or window size.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values stay in memory for this process only, where Unity's PlayerPrefs keep them across
        /// runs.
        /// </summary>
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int v) => values[key] = v;
        public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out object v) ? (int)v : def;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    interface ITick { void Tick(); }

    /// <summary>The host driver: loads scenes from builders, steps frames at 30 a second and presses input.</summary>
    public static class Host
    {
        public const float FrameTime = 1f / 30;
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static AsyncOperation loading;
        static bool building;

        public static Quaternion Gyro = Quaternion.identity;

        public static IEnumerable<GameObject> Objects => all.Where(g => !g.destroyed && !InAsset(g)).ToList();
        static bool InAsset(GameObject g) => g.isAsset || (g.transform.parent != null && InAsset(g.transform.parent.gameObject));
        internal static IEnumerable<T> Live<T>() => Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        public static void Register(int index, Action build) => scenes[index] = build;

        public static void Load(Action build)
        {
            // Objects of the old scene are marked destroyed without any OnDestroy call, unlike
            // Unity, which calls OnDestroy when a scene is unloaded.
            foreach (GameObject g in all) g.destroyed = true;
            foreach (GameObject g in all) foreach (Component c in g.components) c.destroyed = true;
            all.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); touching.Clear();
            loading = null;
            Time.time = Time.frameCount = 0;
            Input.held = new bool[3]; Input.pending = new bool?[3]; Input.pendingKeys.Clear(); Gyro = Quaternion.identity;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject g in all.ToList()) if (g.transform.parent == null && !InAsset(g)) Wake(g);
        }

        public static GameObject Prefab(GameObject go) { go.isAsset = true; return go; }

        public static void Run(float seconds) => Step((int)Math.Round(seconds / FrameTime));
        public static void Key(KeyCode k) => Input.pendingKeys.Add(k);
        public static void Mouse(int button, bool down) => Input.pending[button] = down;
        public static void Click(int button = 0) { Mouse(button, true); Step(); Mouse(button, false); Step(); }

        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames; f++) Frame();
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * FrameTime;
            Input.BeginFrame();
            var behaviours = Live<MonoBehaviour>().Where(b => b.awoken).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    if (Call(b, "Start", null) is IEnumerator e) StartCoroutine(b, e);
                }
            // FixedUpdate runs exactly once a frame, just before Update, unlike Unity, where it
            // follows its own fixed timestep and can run several times or not at all in a frame.
            foreach (string msg in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour b in behaviours)
                    if (b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, msg, null);
            foreach (ITick t in Live<ITick>()) if (t is Behaviour bh ? bh.enabled : true) t.Tick();
            // Contact messages go out after Update here, unlike Unity, which sends them in the
            // physics step before Update.
            Physics.SendEvents(touching);
            foreach (Coroutine c in coroutines.ToList()) Resume(c);
            coroutines.RemoveAll(c => c.done);
            foreach (Invocation i in invokes.ToList())
            {
                if (Time.time + 1e-4f < i.at || !invokes.Contains(i)) continue;
                if (i.repeat < 0) invokes.Remove(i); else i.at += i.repeat;
                if (i.owner) Call(i.owner, i.method, null); else invokes.Remove(i);
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "LateUpdate", null);
            foreach (var d in toDestroy.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                toDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            if (loading != null)
            {
                // Progress gains a tenth each frame and the scene swaps in once it reaches 0.9, so
                // loading takes a fixed number of frames, where Unity's load time depends on the
                // scene.
                loading.progress = Math.Min(0.9f, loading.progress + 0.1f);
                if (loading.progress >= 0.9f)
                {
                    AsyncOperation op = loading;
                    Load(scenes[op.scene]);
                    op.progress = 1; op.isDone = true;
                    Debug.Log("Loaded scene " + op.scene);
                }
            }
        }

        internal static AsyncOperation LoadAsync(int index)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                return null;
            }
            return loading = new AsyncOperation { scene = index };
        }

        internal static void Add(GameObject g) { all.Add(g); g.woken = !building; }

        internal static void Wake(GameObject g)
        {
            if (building || !g.activeInHierarchy) return;
            foreach (Transform t in g.transform.SelfAndBelow(false))
            {
                t.gameObject.woken = true;
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList()) Awake(mb);
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls a method by name, as the engine sends its messages; exceptions are logged, as the engine does.</summary>
        internal static object Call(Component c, string name, object value, bool require = false)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null)
            {
                if (require) Debug.LogError(c.GetType().Name + " has no receiver for " + name);
                return null;
            }
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
                return null;
            }
        }

        internal static void Send(GameObject g, string method, object value, bool require)
        {
            bool found = false;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                if (FindMethod(mb.GetType(), method) != null) { found = true; Call(mb, method, value); }
            if (!found && require) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            if (c.done) return;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            if (c.waitFor != null && !c.waitFor()) return;
            if (Time.time + 1e-4f < c.waitUntil) return;
            c.waitFor = null;
            while (c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.Log(ex); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                else if (y is AsyncOperation op) c.waitFor = () => op.isDone;
                else if (y is Coroutine other) c.waitFor = () => other.done;
                return;
            }
            c.done = true;
        }

        internal static void QueueDestroy(Object obj, float at) => toDestroy.Add((obj, at));

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                ((Transform)g.components[0]).Detach();
                foreach (Transform t in g.transform.SelfAndBelow(true).ToList())
                {
                    foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken) Call(mb, "OnDestroy", null);
                    foreach (Component c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    all.Remove(t.gameObject);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        /// <summary>Instantiate: a deep copy of the hierarchy, references into it pointed at the copies.</summary>
        internal static Object Clone(Object original, Transform parent, bool deferWake = false)
        {
            GameObject root = original is GameObject go ? go : ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject copyRoot = null;
            foreach (Transform t in root.transform.SelfAndBelow(true))
            {
                GameObject src = t.gameObject;
                var g = new GameObject(src == root ? src.name + "(Clone)" : src.name)
                { tag = src.tag, layer = src.layer, activeSelfField = src.activeSelfField, woken = false };
                map[src] = g;
                map[t] = g.transform;
                g.transform.localPosition = t.localPosition;
                g.transform.localRotation = t.localRotation;
                g.transform.localScale = t.localScale;
                if (src == root) { copyRoot = g; g.transform.SetParent(parent, false); }
                else g.transform.SetParent((Transform)map[t.parent], false);
                foreach (Component c in src.components.Skip(1))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType());
                    n.gameObject = g;
                    g.components.Add(n);
                    map[c] = n;
                    pairs.Add((c, n));
                }
            }
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (!deferWake) Wake(copyRoot);
            return (Object)map[original];
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (t == typeof(MonoBehaviour)) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        static object MapValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(MapValue(n.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) n.Add(MapValue(x, map));
                return n;
            }
            // Dictionary fields are copied here, which Unity's serializer does not do; there,
            // Instantiate leaves such a field as the new component's constructor made it.
            if (v is IDictionary d && v.GetType().IsGenericType)
            {
                var n = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry e in d) n[e.Key] = e.Value;
                return n;
            }
            // An object of a plain class held in a field ends up shared by original and copy,
            // where Unity's Instantiate gives the copy its own instance of a serializable class.
            return v;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Host.LoadAsync(sceneBuildIndex);
    }
}
