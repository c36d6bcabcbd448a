// Stand-in for the Unity engine (UnityEngine): Time, Screen, Input from the simulated device,
// Application and level loading, PlayerPrefs kept in a file, Resources, Debug and the yield
// instructions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

public static class Time {
    public static float deltaTime { get; private set; }
    public static float time { get; private set; }
    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float realtimeSinceStartup { get; private set; }

    internal static void Advance(float dt) {
        // The clock advances only by the simulated step: realtimeSinceStartup grows by the
        // unscaled dt, not by wall-clock time as in Unity, and deltaTime is that step times
        // timeScale.
        deltaTime = dt * timeScale;
        time += deltaTime;
        realtimeSinceStartup += dt;
    }
    internal static void Reset() { deltaTime = 0; time = 0; timeScale = 1; fixedDeltaTime = 0.02f; realtimeSinceStartup = 0; }
}

public static class Screen {
    /// <summary>
    /// The screen stays at these fixed sizes until Simulation.SetScreen changes them, whereas Unity
    /// reports the real window's size.
    /// </summary>
    public static int width { get; internal set; } = 1024;
    public static int height { get; internal set; } = 768;
}

public enum KeyCode {
    None, Backspace, Tab, Return, Escape, Space,
    Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
    Mouse0, Mouse1, Mouse2
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch {
    public Vector2 position { get; internal set; }
    public TouchPhase phase { get; internal set; }
}

public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

public static class Input {
    // On a touch device the first touch also plays the mouse, as Unity does.
    static bool Touching(int button, params TouchPhase[] phases) {
        return button == 0 && Simulation.s_touches.Count > 0 && phases.Contains(Simulation.s_touches.Values.First().phase);
    }
    public static Vector3 mousePosition {
        get { return Simulation.s_touches.Count > 0 ? (Vector3)Simulation.s_touches.Values.First().position : Simulation.s_mouse; }
    }
    public static bool GetMouseButton(int button) {
        return Simulation.s_buttons[button] || Touching(button, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary);
    }
    public static bool GetMouseButtonDown(int button) { return Simulation.s_buttonsDown[button] || Touching(button, TouchPhase.Began); }
    public static bool GetMouseButtonUp(int button) { return Simulation.s_buttonsUp[button] || Touching(button, TouchPhase.Ended, TouchPhase.Canceled); }
    public static bool GetKey(KeyCode key) { return Simulation.s_keys.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return Simulation.s_keysDown.Contains(key); }
    public static bool GetButton(string buttonName) {
        // Only "Jump" (Space) and "Fire1" (left mouse or first touch) are known, and any other
        // name gives false in this stub, unlike Unity, which throws for a button not set up in its
        // input settings.
        return buttonName == "Jump" ? GetKey(KeyCode.Space) : buttonName == "Fire1" && GetMouseButton(0);
    }
    /// <summary>
    /// The axes jump straight to -1, 0 or 1 from the arrow keys alone, with none of Unity's
    /// smoothing, and an unknown axis name gives 0 here, where Unity throws.
    /// </summary>
    public static float GetAxis(string axisName) {
        switch (axisName) {
            case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
            default: return 0f;
        }
    }
    public static int touchCount { get { return Simulation.s_touches.Count; } }
    public static Touch[] touches { get { return Simulation.s_touches.Values.ToArray(); } }
    public static Vector3 acceleration { get { return Simulation.s_acceleration; } }
    public static DeviceOrientation deviceOrientation { get { return Simulation.s_orientation; } }
}

public static partial class Simulation {
    internal static Vector3 s_mouse;
    internal static readonly bool[] s_buttons = new bool[3], s_buttonsDown = new bool[3], s_buttonsUp = new bool[3];
    static readonly bool[] s_pendingDown = new bool[3], s_pendingUp = new bool[3];
    internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>();
    static readonly HashSet<KeyCode> s_pendingKeysDown = new HashSet<KeyCode>();
    internal static readonly SortedDictionary<int, Touch> s_touches = new SortedDictionary<int, Touch>();
    internal static Vector3 s_acceleration = new Vector3(0, 0, -1);
    internal static DeviceOrientation s_orientation = DeviceOrientation.LandscapeLeft;

    /// <summary>Moves the simulated mouse (Unity's screen pixels, origin bottom left).</summary>
    public static void SetMouse(float x, float y) { s_mouse = new Vector3(x, y, 0); }
    /// <summary>Presses or releases a mouse button; the change shows in the next frame.</summary>
    public static void SetMouseButton(int button, bool down) {
        if (s_buttons[button] == down) return;
        s_buttons[button] = down;
        (down ? s_pendingDown : s_pendingUp)[button] = true;
    }
    public static void SetKey(KeyCode key, bool down) {
        if (!down) s_keys.Remove(key);
        else if (s_keys.Add(key)) s_pendingKeysDown.Add(key);
    }
    /// <summary>Sets touch ID at a position and phase; an ended or cancelled touch goes after one frame.</summary>
    public static void SetTouch(int id, float x, float y, TouchPhase phase) {
        var pos = new Vector2(x, y);
        s_touches[id] = new Touch { position = pos, phase = phase };
    }
    public static void SetTilt(Vector3 acceleration) { s_acceleration = acceleration; }
    public static void SetOrientation(DeviceOrientation orientation) { s_orientation = orientation; }
    public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

    static void BeginInputFrame() {
        for (int i = 0; i < 3; i++) {
            s_buttonsDown[i] = s_pendingDown[i]; s_buttonsUp[i] = s_pendingUp[i];
            s_pendingDown[i] = s_pendingUp[i] = false;
        }
        s_keysDown.Clear(); s_keysDown.UnionWith(s_pendingKeysDown); s_pendingKeysDown.Clear();
    }

    static void EndInputFrame() {
        foreach (var t in s_touches.ToList()) {
            if (t.Value.phase == TouchPhase.Ended || t.Value.phase == TouchPhase.Canceled) s_touches.Remove(t.Key);
            else s_touches[t.Key] = new Touch { position = t.Value.position, phase = TouchPhase.Stationary };
        }
    }

    static void ResetInput() {
        s_mouse = Vector3.zero;
        for (int i = 0; i < 3; i++) s_buttons[i] = s_buttonsDown[i] = s_buttonsUp[i] = s_pendingDown[i] = s_pendingUp[i] = false;
        s_keys.Clear(); s_keysDown.Clear(); s_pendingKeysDown.Clear();
        s_touches.Clear(); s_acceleration = new Vector3(0, 0, -1); s_orientation = DeviceOrientation.LandscapeLeft;
    }

    /// <summary>The folder behind Application.persistentDataPath (PlayerPrefs live there too).</summary>
    public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Game");
    public static SystemLanguage Language = SystemLanguage.English;
}

public enum SystemLanguage {
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
    Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
    Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
    Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
}

public static class Application {
    internal static string s_loadedLevelName = "";
    internal static int s_loadedLevel = -1;

    public static void LoadLevel(string name) { Simulation.RequestLevel(name); }
    public static AsyncOperation LoadLevelAsync(string levelName) { return Simulation.RequestLevelAsync(levelName); }
    public static bool isLoadingLevel { get { return Simulation.IsLoadingLevel; } }
    public static string loadedLevelName { get { return s_loadedLevelName; } }
    public static string persistentDataPath {
        get { Directory.CreateDirectory(Simulation.DataPath); return Simulation.DataPath; }
    }
    public static SystemLanguage systemLanguage { get { return Simulation.Language; } }
    internal static void Reset() { s_loadedLevelName = ""; s_loadedLevel = -1; }
}

public class YieldInstruction { }

public sealed class AsyncOperation : YieldInstruction {
    /// <summary>Frames that an asynchronous level load takes.</summary>
    internal const int Frames = 5;
    internal string m_level;
    internal int m_frames;
    internal bool m_done = true;
    public bool isDone { get { return m_done; } }
    public float progress { get { return m_level == null || m_done ? 1f : 0.9f * m_frames / Frames; } }
    internal AsyncOperation() { }
}

public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float m_seconds;
    internal float m_until;
    public WaitForSeconds(float seconds) { m_seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

public static class PlayerPrefs {
    static Dictionary<string, string> s_values;
    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

    static Dictionary<string, string> Values {
        get {
            if (s_values != null) return s_values;
            s_values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath)) {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) s_values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                }
            return s_values;
        }
    }
    public static bool HasKey(string key) { return Values.ContainsKey(key); }
    public static string GetString(string key) { return GetString(key, ""); }
    public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
    /// <summary>
    /// Each SetString writes the whole file at once, whereas Unity keeps changes in memory until
    /// Save or quit.
    /// </summary>
    public static void SetString(string key, string value) { Values[key] = value; Save(); }
    public static void Save() {
        File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
    }
    internal static void Reset() { s_values = null; }
}

public class TextAsset : Object {
    readonly string m_text;
    public TextAsset(string text) { m_text = text; }
    public string text { get { return m_text; } }
}

public static class Resources {
    public static T Load<T>(string path) where T : Object {
        Object asset = Simulation.FindResource(path);
        if (asset == null && typeof(T).IsAssignableFrom(typeof(TextAsset))) {
            string file = Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Resources"))
                ? Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*", SearchOption.AllDirectories)
                           .FirstOrDefault(f => Path.ChangeExtension(Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), f), null)
                                                   .Replace('\\', '/') == path)
                : null;
            if (file != null) asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
        return asset as T;
    }
    /// <summary>
    /// This unloads nothing and returns an operation that is already done.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
}

public static class Debug {
    static void Write(string line) {
        Simulation.Log.Add(line);
        Console.WriteLine(line);
    }
    public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
    public static void LogWarning(object message) { Write("Warning: " + message); }
    /// <summary>
    /// The context object is ignored here.
    /// </summary>
    public static void LogWarning(object message, Object context) { LogWarning(message); }
    public static void LogError(object message) { Write("Error: " + message); }
    public static void LogException(Exception exception) { Write("Exception: " + exception); }
    /// <summary>
    /// Only the two end points are recorded; the colour and duration are ignored.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {
        Simulation.DebugLines.Add(new KeyValuePair<Vector3, Vector3>(start, end));
    }
}

public static partial class Simulation {
    /// <summary>Lines that Debug.DrawLine drew, in order.</summary>
    public static readonly List<KeyValuePair<Vector3, Vector3>> DebugLines = new List<KeyValuePair<Vector3, Vector3>>();
}
}
