// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin,
// GUIContent, RectOffset). Nothing is rendered: each frame's OnGUI pass records every label, button,
// toggle, box, texture, slider and window with its screen rect, and a mouse click answers the topmost
// button or toggle under it, once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine {

public class GUIContent {
    public string text;
    public Texture image;
    public GUIContent(string text) { this.text = text; }
    public GUIContent(Texture image) { this.image = image; }
    public static GUIContent none { get { return new GUIContent(""); } }
}

[Serializable]
public class RectOffset {
    public int left, right, top, bottom;
    public RectOffset() { }
    public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    public int horizontal { get { return left + right; } }
    public int vertical { get { return top + bottom; } }
}

[Serializable]
public class GUIStyleState {
    public Texture2D background { get; set; }
}

[Serializable]
public class GUIStyle {
    /// <summary>The font size used when fontSize is 0 (the font's own size).</summary>
    internal const int DefaultFontSize = 16;
    GUIStyleState m_normal = new GUIStyleState();
    public string name { get; set; } = "";
    public int fontSize { get; set; }
    public float fixedWidth { get; set; }
    public float fixedHeight { get; set; }
    public RectOffset padding { get; set; } = new RectOffset();
    public GUIStyleState normal { get { return m_normal; } }
    public GUIStyle() { }

    /// <summary>Size of the content in this style: every character is half the font size wide and every
    /// line the font size high; an image adds its pixel size beside the text; the padding goes around;
    /// fixedWidth/fixedHeight (when not 0) replace the result.</summary>
    public Vector2 CalcSize(GUIContent content) {
        float w = 0, h = 0;
        if (content != null && content.image) { w = content.image.width; h = content.image.height; }
        if (content != null && !string.IsNullOrEmpty(content.text)) {
            int size = fontSize > 0 ? fontSize : DefaultFontSize;
            string[] lines = content.text.Split('\n');
            w += Mathf.Ceil(lines.Max(l => l.Length) * size * 0.5f);
            h = Mathf.Max(h, lines.Length * size);
        }
        w += padding.left + padding.right;
        h += padding.top + padding.bottom;
        return new Vector2(fixedWidth > 0 ? fixedWidth : w, fixedHeight > 0 ? fixedHeight : h);
    }

    public override string ToString() { return name; }
}

public class GUISkin : ScriptableObject {
    public GUIStyle button = new GUIStyle { name = "button", padding = new RectOffset(6, 6, 3, 3) };
    public GUIStyle label = new GUIStyle { name = "label" };
    public GUIStyle box = new GUIStyle { name = "box", padding = new RectOffset(6, 6, 3, 3) };
    public GUIStyle toggle = new GUIStyle { name = "toggle", padding = new RectOffset(15, 0, 3, 3) };
    public GUIStyle window = new GUIStyle { name = "window", padding = new RectOffset(8, 8, 20, 8) };
    public GUIStyle[] customStyles = new GUIStyle[0];

    /// <summary>The built-in style or custom style of this name (case ignored), or null.</summary>
    public GUIStyle FindStyle(string styleName) {
        return new[] { button, label, box, toggle, window }.Concat(customStyles ?? new GUIStyle[0])
               .FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
    }
}

public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

public sealed class GUILayoutOption {
    internal readonly bool width;
    internal readonly float value;
    internal GUILayoutOption(bool width, float value) { this.width = width; this.value = value; }
}

public class GUI {
    public delegate void WindowFunction(int id);

    /// <summary>The skin of this OnGUI call; the default skin when none (or null) is set.</summary>
    public static GUISkin skin {
        get { return IMGUI.Sync().skin; }
        set { IMGUI.Sync().skin = value ? value : IMGUI.DefaultSkin; }
    }
    public static Color color { get { return IMGUI.Sync().color; } set { IMGUI.Sync().color = value; } }
    /// <summary>Lower depth is on top; it starts at 0 in every OnGUI call.</summary>
    public static int depth { get { return IMGUI.Sync().depth; } set { IMGUI.Sync().depth = value; } }
    /// <summary>Maps GUI coordinates to the screen; identity at the start of every OnGUI call.</summary>
    public static Matrix4x4 matrix { get { return IMGUI.Sync().matrix; } set { IMGUI.Sync().matrix = value; } }

    public static bool Button(Rect position, GUIContent content, GUIStyle style) { return IMGUI.Control("button", position, content, true); }
    public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
    public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
    public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
    /// <summary>Returns the value, flipped in the frame the toggle is clicked.</summary>
    public static bool Toggle(Rect position, bool value, string text, GUIStyle style) {
        return IMGUI.Control(value ? "toggle on" : "toggle off", position, new GUIContent(text), true) ? !value : value;
    }
    public static void Box(Rect position, string text) { IMGUI.Control("box", position, new GUIContent(text), false); }
    public static void Label(Rect position, GUIContent content, GUIStyle style) { IMGUI.Control("label", position, content, false); }
    public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
    public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
    public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
    public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) {
        if (image) IMGUI.Control("texture", position, new GUIContent(image), false);
    }
    public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

    /// <summary>Later controls are placed relative to the group's corner and clipped to it.</summary>
    public static void BeginGroup(Rect position) { IMGUI.PushClip("group", position, position.position); }
    public static void EndGroup() { IMGUI.PopClip("group"); }

    /// <summary>A group showing viewRect's contents moved by the scroll position (kept inside the view);
    /// dragging the pointer over it scrolls it, as a touch does.</summary>
    public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
        return IMGUI.BeginScroll(position, scrollPosition, viewRect.position, viewRect.size);
    }
    public static void EndScrollView() { IMGUI.PopClip("scroll"); }

    /// <summary>Inside a window function: pressing in the window and moving the pointer moves it.</summary>
    public static void DragWindow() { IMGUI.DragWindow(); }
}

public class GUILayout {
    public static GUILayoutOption Width(float width) { return new GUILayoutOption(true, width); }
    public static GUILayoutOption Height(float height) { return new GUILayoutOption(false, height); }

    public static bool Button(string text, params GUILayoutOption[] options) {
        var content = new GUIContent(text);
        return GUI.Button(IMGUI.LayoutRect(GUI.skin.button.CalcSize(content), options), content, GUI.skin.button);
    }
    public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) {
        return GUI.Toggle(IMGUI.LayoutRect((style ?? GUI.skin.toggle).CalcSize(new GUIContent(text)), options), value, text, style);
    }
    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {
        var content = new GUIContent(text);
        GUI.Label(IMGUI.LayoutRect((style ?? GUI.skin.label).CalcSize(content), options), content, style);
    }
    public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.label, options); }
    /// <summary>Draws a slider (100 x 12 unless sized) and returns the value kept inside its range.</summary>
    public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
        value = Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
        IMGUI.Control("slider", IMGUI.LayoutRect(new Vector2(100, 12), options),
                      new GUIContent(IMGUI.Num(value) + " (" + IMGUI.Num(leftValue) + ".." + IMGUI.Num(rightValue) + ")"), false);
        return value;
    }
    public static void Space(float pixels) { IMGUI.Space(pixels); }
    /// <summary>Takes an equal share of the room its group has left over (measured the frame before).</summary>
    public static void FlexibleSpace() { IMGUI.FlexibleSpace(); }

    public static void BeginArea(Rect screenRect) { IMGUI.BeginArea(screenRect); }
    public static void EndArea() { IMGUI.EndLayout("area"); }
    public static void BeginHorizontal(params GUILayoutOption[] options) { IMGUI.BeginLayout(false, options); }
    public static void EndHorizontal() { IMGUI.EndLayout("horizontal"); }
    public static void BeginVertical(params GUILayoutOption[] options) { IMGUI.BeginLayout(true, options); }
    public static void EndVertical() { IMGUI.EndLayout("vertical"); }
    public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
        return IMGUI.BeginLayoutScroll(scrollPosition, options);
    }
    public static void EndScrollView() { IMGUI.EndLayout("scroll"); }

    /// <summary>Draws the window box and calls func(id) with the layout inside the window; returns the
    /// rect, moved if the window was dragged.</summary>
    public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) {
        return IMGUI.Window(id, screenRect, func, text);
    }
}

/// <summary>One control drawn by the GUI: what it is, its text (or texture name), its rect on the screen
/// in GUI coordinates (pixels, origin top left, after GUI.matrix and groups), depth, color and the
/// behaviour whose OnGUI drew it.</summary>
public sealed class GUIDrawn {
    public string kind, text;
    public bool image;
    public Rect rect;
    public int depth;
    public Color color;
    public MonoBehaviour owner;
    internal bool clickable;
    internal int index;
    internal Rect hit;

    /// <summary>e.g. <c>button "Play" [gui 412,300,200,50] depth 99 owner Options:GUIButton</c>.</summary>
    public override string ToString() {
        string s = kind + (image ? " image" : "") + " \"" + text + "\" [gui " + IMGUI.Num(rect.x) + "," + IMGUI.Num(rect.y) + ","
                   + IMGUI.Num(rect.width) + "," + IMGUI.Num(rect.height) + "] depth " + depth;
        if (color.a < 1f) s += " alpha " + IMGUI.Num(color.a);
        return s + " owner " + (owner ? owner.gameObject.name + ":" + owner.GetType().Name : "-");
    }
}

/// <summary>The state of the OnGUI pass: what each behaviour's OnGUI has set, the group and layout
/// stacks, what was drawn, and which control the mouse clicked.</summary>
internal static class IMGUI {
    internal class State {
        public MonoBehaviour owner;
        public GUISkin skin = DefaultSkin;
        public Color color = Color.white;
        public int depth;
        public Matrix4x4 matrix = Matrix4x4.identity;
        public readonly List<Clip> clips = new List<Clip>();
        public readonly List<Layout> layouts = new List<Layout>();
        public int clickables, groups, scrolls;
        public WindowState window;
    }
    internal class Clip { public string kind; public Vector2 offset; public Rect? screen; }
    internal class Layout {
        public string kind;
        public bool vertical;
        public float x, y, cursor, used, cross, flex;
        public float? width, height;
        public int flexCount;
        public (MonoBehaviour, int) key, scroll;
    }
    internal class WindowState { public (MonoBehaviour, int) key; public Rect rect; }

    static GUISkin s_defaultSkin;
    internal static GUISkin DefaultSkin { get { return s_defaultSkin ? s_defaultSkin : s_defaultSkin = new GUISkin { name = "GUISkin (default)" }; } }

    static State s_state = new State();
    static bool s_fresh = true;
    static List<GUIDrawn> s_drawn = new List<GUIDrawn>(), s_last = new List<GUIDrawn>();
    static (MonoBehaviour, int)? s_hot, s_clicked, s_dragScroll, s_dragWindow;
    static Vector2 s_mouse, s_lastMouse;
    // Per layout group (owner, number): the fixed length and flexible spaces it had the frame before.
    static Dictionary<(MonoBehaviour, int), Vector2> s_flex = new Dictionary<(MonoBehaviour, int), Vector2>(), s_flexNext = new Dictionary<(MonoBehaviour, int), Vector2>();
    static Dictionary<(MonoBehaviour, int), Vector2> s_content = new Dictionary<(MonoBehaviour, int), Vector2>(), s_contentNext = new Dictionary<(MonoBehaviour, int), Vector2>();

    internal static IReadOnlyList<GUIDrawn> LastFrame { get { return s_last; } }

    internal static void Reset() {
        s_defaultSkin = null; s_state = new State(); s_fresh = true;
        s_drawn = new List<GUIDrawn>(); s_last = new List<GUIDrawn>();
        s_hot = s_clicked = s_dragScroll = s_dragWindow = null;
        s_mouse = s_lastMouse = Vector2.zero;
        s_flex.Clear(); s_flexNext.Clear(); s_content.Clear(); s_contentNext.Clear();
    }

    static Vector2 MouseGUI() { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }

    /// <summary>Starts a frame's pass: a press picks the topmost control under the pointer in what the
    /// last frame showed; a release over that same control makes it the one clicked in this pass.</summary>
    internal static void Begin() {
        s_fresh = true;
        s_drawn = new List<GUIDrawn>();
        s_lastMouse = s_mouse;
        s_mouse = MouseGUI();
        if (Input.GetMouseButtonDown(0)) { s_hot = TopmostAt(s_mouse); s_dragScroll = s_dragWindow = null; }
        s_clicked = null;
        if (Input.GetMouseButtonUp(0)) {
            var under = TopmostAt(s_mouse);
            if (under != null && under.Equals(s_hot)) s_clicked = under;
            s_hot = null;
        }
    }

    /// <summary>Ends the pass: what was drawn becomes the last frame; a click not answered is dropped.</summary>
    internal static void End() {
        Finish();
        s_fresh = true;
        s_last = s_drawn;
        s_clicked = null;
        if (!Input.GetMouseButton(0)) s_dragScroll = s_dragWindow = null;
        (s_flex, s_flexNext) = (s_flexNext, s_flex); s_flexNext.Clear();
        (s_content, s_contentNext) = (s_contentNext, s_content); s_contentNext.Clear();
    }

    static (MonoBehaviour, int)? TopmostAt(Vector2 p) {
        GUIDrawn best = null;
        foreach (GUIDrawn d in s_last)
            if (d.clickable && d.hit.Contains(p) && (best == null || d.depth <= best.depth)) best = d;
        return best == null ? ((MonoBehaviour, int)?)null : (best.owner, best.index);
    }

    /// <summary>The state of the OnGUI call running now: every behaviour's OnGUI starts afresh, as in Unity.</summary>
    internal static State Sync() {
        if (s_fresh || !ReferenceEquals(s_state.owner, Simulation.GUIOwner)) {
            Finish();
            s_state = new State { owner = Simulation.GUIOwner };
            s_fresh = false;
        }
        return s_state;
    }

    static void Finish() {
        if (s_state.clips.Count > 0 || s_state.layouts.Any(g => g.kind != "root"))
            Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced"
                           + (s_state.owner ? " (" + s_state.owner.GetType().Name + ")" : ""));
        s_state.clips.Clear(); s_state.layouts.Clear();
    }

    // ---- coordinates --------------------------------------------------------------------------

    static Clip Top(State st) { return st.clips.Count > 0 ? st.clips[st.clips.Count - 1] : null; }

    /// <summary>A rect in the current GUI coordinates on the screen: group offsets, then the matrix.</summary>
    static Rect ToScreen(State st, Rect r) {
        Clip top = Top(st);
        if (top != null) { r.x += top.offset.x; r.y += top.offset.y; }
        Vector3 a = st.matrix.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0));
        Vector3 b = st.matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
        return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
    }

    static Rect Intersect(Rect a, Rect? clip) {
        if (!clip.HasValue) return a;
        Rect c = clip.Value;
        float x = Mathf.Max(a.xMin, c.xMin), y = Mathf.Max(a.yMin, c.yMin);
        return new Rect(x, y, Mathf.Max(0, Mathf.Min(a.xMax, c.xMax) - x), Mathf.Max(0, Mathf.Min(a.yMax, c.yMax) - y));
    }

    /// <summary>Records a control; for a button or toggle, tells whether it is the one clicked.</summary>
    internal static bool Control(string kind, Rect position, GUIContent content, bool clickable) {
        State st = Sync();
        int index = clickable ? st.clickables++ : -1;
        Rect screen = ToScreen(st, position);
        Clip top = Top(st);
        Rect hit = Intersect(screen, top?.screen);
        if (top?.screen == null || (hit.width > 0 && hit.height > 0)) {
            bool image = content != null && string.IsNullOrEmpty(content.text) && content.image && kind != "texture";
            s_drawn.Add(new GUIDrawn {
                kind = kind, image = image, text = content == null ? "" : image || kind == "texture" ? content.image.name : content.text ?? "",
                rect = screen, hit = hit, depth = st.depth, color = st.color, owner = st.owner, clickable = clickable, index = index });
        }
        if (!clickable || s_clicked == null || !s_clicked.Value.Equals((st.owner, index)) || !hit.Contains(s_mouse)) return false;
        s_clicked = null;
        return true;
    }

    internal static void PushClip(string kind, Rect position, Vector2 origin) {
        State st = Sync();
        Clip top = Top(st);
        Rect screen = Intersect(ToScreen(st, position), top?.screen);
        Vector2 offset = (top != null ? top.offset : Vector2.zero) + origin;
        st.clips.Add(new Clip { kind = kind, offset = offset, screen = screen });
    }

    internal static void PopClip(string kind) {
        State st = Sync();
        if (st.clips.Count == 0) { Debug.LogError("GUI Error: You are popping more GUIClips than you pushed. Make sure they are balanced"); return; }
        if (Top(st).kind != kind) Debug.LogError("GUI Error: End" + kind + " closes a " + Top(st).kind);
        st.clips.RemoveAt(st.clips.Count - 1);
    }

    internal static Vector2 BeginScroll(Rect position, Vector2 scroll, Vector2 viewOrigin, Vector2 viewSize) {
        State st = Sync();
        var key = (st.owner, st.scrolls++);
        Rect screen = Intersect(ToScreen(st, position), Top(st)?.screen);
        if (s_dragScroll == null && Input.GetMouseButtonDown(0) && screen.Contains(s_mouse)) s_dragScroll = key;
        else if (s_dragScroll.Equals(key) && Input.GetMouseButton(0))
            scroll -= (Vector2)st.matrix.inverse.MultiplyVector(s_mouse - s_lastMouse);
        scroll.x = Mathf.Clamp(scroll.x, 0, Mathf.Max(0, viewSize.x - position.width));
        scroll.y = Mathf.Clamp(scroll.y, 0, Mathf.Max(0, viewSize.y - position.height));
        PushClip("scroll", position, position.position - scroll - viewOrigin);
        return scroll;
    }

    // ---- layout -------------------------------------------------------------------------------

    static float? Option(GUILayoutOption[] options, bool width) {
        if (options != null) foreach (GUILayoutOption o in options) if (o != null && o.width == width) return o.value;
        return null;
    }

    static Layout Current(State st) {
        if (st.layouts.Count == 0) st.layouts.Add(NewLayout(st, "root", true, 0, 0, Screen.width, Screen.height));
        return st.layouts[st.layouts.Count - 1];
    }

    static Layout NewLayout(State st, string kind, bool vertical, float x, float y, float? width, float? height) {
        var g = new Layout { kind = kind, vertical = vertical, x = x, y = y, cursor = vertical ? y : x, width = width, height = height,
                             key = (st.owner, st.groups++) };
        float? length = vertical ? height : width;
        if (length.HasValue && s_flex.TryGetValue(g.key, out Vector2 before) && before.y > 0)
            g.flex = Mathf.Max(0, (length.Value - before.x) / before.y);
        return g;
    }

    static void Advance(Layout g, float w, float h) {
        g.cursor += g.vertical ? h : w;
        g.used += g.vertical ? h : w;
        g.cross = Mathf.Max(g.cross, g.vertical ? w : h);
    }

    /// <summary>The next rect of the current layout group: the options' size, else the given size (in a
    /// vertical group of known width, the full width, as Unity's stretching styles do).</summary>
    internal static Rect LayoutRect(Vector2 size, GUILayoutOption[] options) {
        Layout g = Current(Sync());
        float w = Option(options, true) ?? (g.vertical && g.width.HasValue ? g.width.Value : size.x);
        float h = Option(options, false) ?? size.y;
        var r = g.vertical ? new Rect(g.x, g.cursor, w, h) : new Rect(g.cursor, g.y, w, h);
        Advance(g, w, h);
        return r;
    }

    internal static void Space(float pixels) {
        Layout g = Current(Sync());
        g.cursor += pixels; g.used += pixels;
    }

    internal static void FlexibleSpace() {
        Layout g = Current(Sync());
        g.flexCount++; g.cursor += g.flex;
    }

    internal static void BeginLayout(bool vertical, GUILayoutOption[] options) {
        State st = Sync();
        Layout parent = Current(st);
        float? w = Option(options, true) ?? (parent.vertical ? parent.width : null);
        float? h = Option(options, false) ?? (parent.vertical ? null : parent.height);
        float x = parent.vertical ? parent.x : parent.cursor, y = parent.vertical ? parent.cursor : parent.y;
        st.layouts.Add(NewLayout(st, vertical ? "vertical" : "horizontal", vertical, x, y, w, h));
    }

    internal static void BeginArea(Rect rect) {
        State st = Sync();
        PushClip("area", rect, rect.position);
        st.layouts.Add(NewLayout(st, "area", true, 0, 0, rect.width, rect.height));
    }

    internal static Vector2 BeginLayoutScroll(Vector2 scroll, GUILayoutOption[] options) {
        State st = Sync();
        Layout parent = Current(st);
        float w = Option(options, true) ?? parent.width ?? Screen.width;
        float h = Option(options, false) ?? parent.height ?? Screen.height;
        Rect r = parent.vertical ? new Rect(parent.x, parent.cursor, w, h) : new Rect(parent.cursor, parent.y, w, h);
        Advance(parent, w, h);
        var key = (st.owner, st.scrolls);
        Vector2 content = s_content.TryGetValue(key, out Vector2 c) ? c : new Vector2(w, float.MaxValue);
        scroll = BeginScroll(r, scroll, Vector2.zero, content);
        Layout g = NewLayout(st, "scroll", true, 0, 0, w, null);
        g.scroll = key;
        st.layouts.Add(g);
        return scroll;
    }

    internal static void EndLayout(string kind) {
        State st = Sync();
        if (st.layouts.Count == 0 || Current(st).kind == "root") {
            Debug.LogError("GUI Error: End" + kind + " without a Begin" + kind); return;
        }
        Layout g = st.layouts[st.layouts.Count - 1];
        if (g.kind != kind) Debug.LogError("GUI Error: End" + kind + " closes a " + g.kind);
        st.layouts.RemoveAt(st.layouts.Count - 1);
        s_flexNext[g.key] = new Vector2(g.used, g.flexCount);
        float w = g.width ?? (g.vertical ? g.cross : g.cursor - g.x), h = g.height ?? (g.vertical ? g.cursor - g.y : g.cross);
        if (g.kind == "area" || g.kind == "scroll") {
            if (g.kind == "scroll") s_contentNext[g.scroll] = new Vector2(g.cross, g.cursor);
            PopClip(g.kind);
        } else Advance(Current(st), w, h);
    }

    // ---- windows ------------------------------------------------------------------------------

    internal static Rect Window(int id, Rect rect, GUI.WindowFunction func, string text) {
        State st = Sync();
        Control("window", rect, new GUIContent(text), false);
        RectOffset pad = st.skin.window.padding;
        WindowState outer = st.window;
        st.window = new WindowState { key = (st.owner, id), rect = rect };
        PushClip("window", rect, rect.position);
        st.layouts.Add(NewLayout(st, "window", true, pad.left, pad.top, rect.width - pad.horizontal, rect.height - pad.vertical));
        try { func(id); } catch (Exception e) { Debug.LogException(e); }
        st = Sync();
        while (st.layouts.Count > 0 && Current(st).kind != "window") { Debug.LogError("GUI Error: unclosed layout group in a window"); st.layouts.RemoveAt(st.layouts.Count - 1); }
        if (st.layouts.Count > 0) st.layouts.RemoveAt(st.layouts.Count - 1);
        while (st.clips.Count > 0 && Top(st).kind != "window") { Debug.LogError("GUI Error: unclosed group in a window"); st.clips.RemoveAt(st.clips.Count - 1); }
        if (st.clips.Count > 0) st.clips.RemoveAt(st.clips.Count - 1);
        rect = st.window.rect;
        st.window = outer;
        return rect;
    }

    internal static void DragWindow() {
        State st = Sync();
        WindowState w = st.window;
        if (w == null) { Debug.LogError("GUI Error: DragWindow can only be called within a window function"); return; }
        // The clip of the window itself is the innermost "window" clip on the stack.
        Clip clip = st.clips.LastOrDefault(c => c.kind == "window");
        if (s_dragWindow == null && Input.GetMouseButtonDown(0) && clip?.screen != null && clip.screen.Value.Contains(s_mouse)) s_dragWindow = w.key;
        else if (s_dragWindow.Equals(w.key) && Input.GetMouseButton(0))
            w.rect.position += (Vector2)st.matrix.inverse.MultiplyVector(s_mouse - s_lastMouse);
    }

    internal static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
}

public static partial class Simulation {
    static partial void ResetGUI() { IMGUI.Reset(); }
    static partial void BeginGUI() { IMGUI.Begin(); }
    static partial void EndGUI() { IMGUI.End(); }

    /// <summary>Every control the GUI drew in the last frame, in drawing order.</summary>
    public static IReadOnlyList<GUIDrawn> Drawn { get { return IMGUI.LastFrame; } }

    /// <summary>One line for each control that the GUI drew in the last frame, in drawing order:
    /// <c>KIND ["image"] "TEXT" [gui X,Y,W,H] depth D [alpha A] owner OBJECT:COMPONENT</c>, the rect on the
    /// screen in GUI coordinates (pixels, origin top left, y_gui = Screen.height - mouse y).</summary>
    public static List<string> Describe() { return IMGUI.LastFrame.Select(d => d.ToString()).ToList(); }
}
}
