// Stand-in for the Unity engine and player: the ONE class that Unity does not have. It holds the
// scene, steps frames in Unity's message order, loads levels through registered scene builders and
// lets a program or a test play the device (mouse, keys, touches, tilt, orientation). Other parts of
// the stand-in add their own members to this partial class in their files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public static partial class Simulation {
    /// <summary>Seconds of one frame: the example runs at 30 frames a second.</summary>
    public const float FrameTime = 1f / 30f;

    static readonly List<GameObject> s_objects = new List<GameObject>();
    static readonly HashSet<Component> s_awake = new HashSet<Component>();
    static readonly HashSet<Component> s_started = new HashSet<Component>();
    static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
    static readonly List<Timer> s_timers = new List<Timer>();
    static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
    static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
    static readonly List<string> s_sceneOrder = new List<string>();
    static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
    static string s_pendingLevel;
    static AsyncOperation s_loading;

    class Timer { public MonoBehaviour owner; public string method; public float due; }

    /// <summary>Every line that Debug wrote, in order.</summary>
    public static readonly List<string> Log = new List<string>();
    public static int FrameCount { get; private set; }

    // ---- scenes -------------------------------------------------------------------------------

    /// <summary>Registers the builder that makes the scene of this name when it is loaded.</summary>
    public static void RegisterScene(string name, Action build) {
        if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
        s_scenes[name] = build;
    }

    /// <summary>Loads a scene now, as the player does for the first scene.</summary>
    public static void LoadScene(string name) {
        s_pendingLevel = name;
        FinishLevelLoad();
    }

    /// <summary>Marks an object made by a scene builder as a prefab: an asset, not part of the scene.</summary>
    public static T MarkPrefab<T>(T obj) where T : Object {
        GameObject go = obj as GameObject ?? (obj as Component).gameObject;
        go.m_prefab = true;
        foreach (Transform t in go.transform.Hierarchy()) {
            foreach (Component c in t.gameObject.m_components) { s_awake.Remove(c); s_started.Remove(c); }
        }
        return obj;
    }

    /// <summary>Makes an asset loadable with Resources.Load(path).</summary>
    public static void AddResource(string path, Object asset) { s_resources[path] = asset; }
    internal static Object FindResource(string path) { return s_resources.TryGetValue(path, out Object o) ? o : null; }

    /// <summary>Forgets the whole scene and every setting, as a new start of the player.</summary>
    public static void Reset() {
        // The old scene's objects are gone: references kept in static fields compare equal to null.
        foreach (GameObject g in s_objects) { g.m_destroyed = true; foreach (Component c in g.m_components) c.m_destroyed = true; }
        s_objects.Clear(); s_awake.Clear(); s_started.Clear(); s_coroutines.Clear(); s_timers.Clear();
        s_destroy.Clear(); s_scenes.Clear(); s_sceneOrder.Clear(); s_resources.Clear(); Log.Clear();
        s_pendingLevel = null; s_loading = null; FrameCount = 0;
        // Reset always sets the screen to 1024 by 768 here; in Unity, Screen.width and
        // Screen.height report the real display or window size.
        Time.Reset(); Screen.width = 1024; Screen.height = 768; Application.Reset(); PlayerPrefs.Reset();
        ResetInput();
        ResetGUI(); ResetPhysics(); ResetNetwork(); ResetRendering(); ResetPlugins();
    }
    static partial void ResetGUI();
    static partial void ResetPhysics();
    static partial void ResetNetwork();
    static partial void ResetRendering();
    static partial void ResetPlugins();
    static partial void StepPhysics();
    static partial void BeginGUI();
    static partial void EndGUI();

    // ---- objects ------------------------------------------------------------------------------

    internal static void Register(GameObject go) { s_objects.Add(go); }
    /// <summary>Objects of the scene (not prefabs, not destroyed).</summary>
    internal static IEnumerable<GameObject> SceneObjects() {
        return s_objects.Where(g => !g.m_destroyed && !g.transform.root.gameObject.m_prefab).ToList();
    }
    internal static IEnumerable<MonoBehaviour> LiveBehaviours() {
        return SceneObjects().Where(g => g.activeInHierarchy)
                             .SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(b => !b.m_destroyed).ToList();
    }
    internal static bool IsAwake(Component c) { return s_awake.Contains(c); }

    /// <summary>True while a scene builder runs: its objects wake once the scene is complete.</summary>
    static bool s_building;

    internal static void Awaken(Component c) {
        if (s_building || !(c is MonoBehaviour b) || s_awake.Contains(c)) return;
        s_awake.Add(c);
        Messages.Send(b, "Awake", null, false);
        if (b.EnabledRaw && !b.m_destroyed && b.gameObject.IsLive) Messages.Send(b, "OnEnable", null, false);
    }

    /// <summary>Sends Awake/OnEnable to a new live hierarchy (after it is complete, as Instantiate does).</summary>
    internal static void AwakenHierarchy(GameObject root) {
        foreach (Transform t in root.transform.Hierarchy().ToList())
            if (t.gameObject.IsLive)
                foreach (Component c in t.gameObject.m_components.ToList()) Awaken(c);
    }

    internal static void ActiveChanged(GameObject g, bool live) {
        if (s_building) return;
        foreach (MonoBehaviour b in g.m_components.OfType<MonoBehaviour>().ToList()) {
            if (live) {
                if (!s_awake.Contains(b)) Awaken(b);
                else if (b.EnabledRaw) Messages.Send(b, "OnEnable", null, false);
            } else if (s_awake.Contains(b)) {
                if (b.EnabledRaw) Messages.Send(b, "OnDisable", null, false);
                StopCoroutines(b);
            }
        }
    }

    internal static void DestroyLater(Object obj) {
        if (obj) s_destroy.Add(new KeyValuePair<Object, float>(obj, Time.time));
    }

    internal static void DestroyNow(Object obj) {
        if (!obj) return;
        if (obj is GameObject go) {
            foreach (Transform t in go.transform.Hierarchy().Reverse().ToList()) {
                bool live = t.gameObject.IsLive;
                foreach (Component c in t.gameObject.m_components.ToList()) DestroyComponent(c, live);
                t.gameObject.m_destroyed = true;
                s_objects.Remove(t.gameObject);
            }
            Transform p = go.transform.parent;
            if (p != null) p.m_children.Remove(go.transform);
        } else if (obj is Transform tr) {
            DestroyNow(tr.gameObject);
        } else if (obj is Component c) {
            DestroyComponent(c, c.gameObject.IsLive);
            c.gameObject.m_components.Remove(c);
        } else obj.m_destroyed = true;
    }

    static void DestroyComponent(Component c, bool live) {
        if (c is MonoBehaviour b && s_awake.Contains(b) && live) {
            if (b.EnabledRaw) Messages.Send(b, "OnDisable", null, false);
            Messages.Send(b, "OnDestroy", null, false);
        }
        if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelTimers(mb); }
        c.m_destroyed = true;
        s_awake.Remove(c); s_started.Remove(c);
    }

    // ---- coroutines and timers ----------------------------------------------------------------

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
        var co = new Coroutine { m_routine = routine, m_owner = owner };
        s_coroutines.Add(co);
        Advance(co);
        return co;
    }

    static void Advance(Coroutine co) {
        bool more;
        try { more = co.m_routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
        if (!more) { co.m_done = true; s_coroutines.Remove(co); return; }
        object w = co.m_routine.Current;
        if (w is WaitForSeconds ws) ws.m_until = Time.time + ws.m_seconds;
        co.m_waitFor = w;
    }

    static bool Ready(object w, bool endOfFrame) {
        if (w is WaitForEndOfFrame) return endOfFrame;
        if (endOfFrame) return false;
        if (w is WaitForSeconds ws) return Time.time >= ws.m_until;
        if (w is AsyncOperation op) return op.isDone;
        if (w is Coroutine c) return c.m_done;
        // Any other yielded value counts as ready here, so it resumes on the next pass; Unity
        // holds WaitForFixedUpdate until after a physics step instead.
        return true;
    }

    static void RunCoroutines(bool endOfFrame) {
        foreach (Coroutine co in s_coroutines.ToList())
            if (s_coroutines.Contains(co) && Ready(co.m_waitFor, endOfFrame)) Advance(co);
    }

    internal static void StopCoroutines(MonoBehaviour owner) { s_coroutines.RemoveAll(c => c.m_owner == owner); }

    internal static void AddTimer(MonoBehaviour owner, string method, float delay) {
        s_timers.Add(new Timer { owner = owner, method = method, due = Time.time + delay });
    }
    internal static void CancelTimers(MonoBehaviour owner) {
        s_timers.RemoveAll(t => t.owner == owner);
    }

    // ---- the frame ----------------------------------------------------------------------------

    /// <summary>Plays one frame of FrameTime seconds.</summary>
    public static void Step() {
        FrameCount++;
        // Every frame here lasts exactly FrameTime, so Time moves forward by a fixed 1/30 second;
        // in Unity the frame time varies with how long each frame takes.
        Time.Advance(FrameTime);
        BeginInputFrame();

        foreach (MonoBehaviour b in LiveBehaviours())
            if (b.enabled && s_awake.Contains(b) && s_started.Add(b) && b) Messages.Send(b, "Start", null, false);

        foreach (Timer t in s_timers.Where(t => Time.time >= t.due).ToList()) {
            if (!t.owner || !t.owner.gameObject.activeInHierarchy) continue;
            s_timers.Remove(t);
            Messages.Send(t.owner, t.method, null, false);
        }
        // Coroutines waiting on null or WaitForSeconds resume here, before FixedUpdate and Update;
        // Unity resumes these after Update and before LateUpdate.
        RunCoroutines(false);
        // FixedUpdate runs exactly once per frame here, followed by one physics step; Unity runs
        // FixedUpdate and physics on their own fixed timestep, which can mean zero or several
        // calls in one frame.
        ForEachLive("FixedUpdate");
        StepPhysics();

        ForEachLive("Update");
        foreach (GameObject g in SceneObjects())
            if (g.activeInHierarchy)
                foreach (Component c in g.m_components.ToList()) if (!c.m_destroyed) c.EngineUpdate();
        ForEachLive("LateUpdate");

        BeginGUI();
        foreach (MonoBehaviour b in LiveBehaviours())
            if (b.enabled && b && Messages.Has(b, "OnGUI")) {
                // Each behaviour gets OnGUI once per frame here; Unity calls OnGUI several times a
                // frame, once for each GUI event such as layout and repaint.
                GUIOwner = b;
                Messages.Send(b, "OnGUI", null, false);
            }
        GUIOwner = null;
        EndGUI();

        RunCoroutines(true);
        foreach (var d in s_destroy.Where(d => Time.time >= d.Value).ToList()) {
            s_destroy.Remove(d);
            DestroyNow(d.Key);
        }
        if (s_loading != null) {
            s_loading.m_frames++;
            // An asynchronous load finishes after a fixed count of frames, AsyncOperation.Frames,
            // and then loads like a plain request; in Unity its length depends on the actual
            // loading work.
            if (s_loading.m_frames >= AsyncOperation.Frames) { s_pendingLevel = s_loading.m_level; s_loading.m_done = true; s_loading = null; }
        }
        if (s_pendingLevel != null) FinishLevelLoad();
        EndInputFrame();
    }

    /// <summary>Plays frames for this many seconds of real time.</summary>
    public static void Run(float seconds) {
        for (int i = 0, n = Mathf.RoundToInt(seconds / FrameTime); i < n; i++) Step();
    }

    /// <summary>The behaviour whose OnGUI is running.</summary>
    internal static MonoBehaviour GUIOwner;

    static void ForEachLive(string message) {
        foreach (MonoBehaviour b in LiveBehaviours())
            if (b.enabled && b && s_started.Contains(b)) Messages.Send(b, message, null, false);
    }

    internal static void RequestLevel(string name) { s_pendingLevel = name; }
    internal static AsyncOperation RequestLevelAsync(string name) {
        s_loading = new AsyncOperation { m_level = name, m_done = false };
        return s_loading;
    }
    internal static bool IsLoadingLevel { get { return s_loading != null || s_pendingLevel != null; } }

    static void FinishLevelLoad() {
        string name = s_pendingLevel;
        s_pendingLevel = null;
        if (!s_scenes.TryGetValue(name, out Action build)) {
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return;
        }
        foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null && !g.m_keepOnLoad).ToList())
            DestroyNow(g);
        foreach (var d in s_destroy.ToList()) if (!d.Key) s_destroy.Remove(d);
        Application.s_loadedLevelName = name;
        Application.s_loadedLevel = s_sceneOrder.IndexOf(name);
        var before = new HashSet<GameObject>(s_objects);
        s_building = true;
        try { build(); } finally { s_building = false; }
        foreach (GameObject g in s_objects.Where(g => !before.Contains(g)).ToList())
            if (g.transform.parent == null && g.IsLive) AwakenHierarchy(g);
        foreach (MonoBehaviour b in LiveBehaviours())
            Messages.Send(b, "OnLevelWasLoaded", Application.s_loadedLevel, true);
    }
}

/// <summary>Finds and calls a script's message methods by name, private ones too, as Unity does.</summary>
internal static class Messages {
    static readonly Dictionary<(Type, string), System.Reflection.MethodInfo> s_cache =
        new Dictionary<(Type, string), System.Reflection.MethodInfo>();

    internal static System.Reflection.MethodInfo Find(Type type, string name) {
        if (s_cache.TryGetValue((type, name), out var m)) return m;
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                     System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && m == null; t = t.BaseType)
            m = t.GetMethods(flags).Where(x => x.Name == name && x.GetParameters().Length <= 1)
                 .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
        return s_cache[(type, name)] = m;
    }

    internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

    /// <summary>Calls the method; returns whether there was one.</summary>
    internal static bool Send(Component c, string name, object value, bool withArg) {
        var m = Find(c.GetType(), name);
        if (m == null) return false;
        object r = Call(c, m, value, withArg);
        if (r is IEnumerator e && c is MonoBehaviour b) b.StartCoroutine(e);
        return true;
    }

    internal static object Invoke(Component c, string name, object value) {
        var m = Find(c.GetType(), name);
        return m == null ? null : Call(c, m, value, true);
    }

    static object Call(Component c, System.Reflection.MethodInfo m, object value, bool withArg) {
        var ps = m.GetParameters();
        object[] args = ps.Length == 0 ? null : new[] { withArg && value != null ? value :
                        ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
        try {
            return m.Invoke(c, args);
        } catch (System.Reflection.TargetInvocationException e) {
            Debug.LogException(e.InnerException);
            return null;
        }
    }
}
}
