// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin,
// GUIContent). Declared here; the drawing record and clicks are filled in with the menus.
using System;

namespace UnityEngine {

public class GUIContent {
    public string text;
    public Texture image;
    public GUIContent() { }
    public GUIContent(string text) { this.text = text; }
    public GUIContent(Texture image) { this.image = image; }
    public static GUIContent none { get { return new GUIContent(""); } }
}

public class RectOffset {
    public int left, right, top, bottom;
    public RectOffset() { }
    public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
}

public class GUIStyleState {
    public Texture2D background { get; set; }
    public Color textColor { get; set; } = Color.white;
}

[Serializable]
public class GUIStyle {
    public string name { get; set; } = "";
    public int fontSize { get; set; }
    public float fixedHeight { get; set; }
    public float fixedWidth { get; set; }
    public RectOffset padding { get; set; } = new RectOffset();
    public GUIStyleState normal { get; } = new GUIStyleState();
    public GUIStyle() { }
    public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; fixedHeight = other.fixedHeight; fixedWidth = other.fixedWidth; padding = other.padding; normal.background = other.normal.background; }
    public Vector2 CalcSize(GUIContent content) { return Vector2.zero; }
    public static GUIStyle none { get { return new GUIStyle(); } }
}

public class GUISkin : ScriptableObject {
    public GUIStyle button = new GUIStyle { name = "button" };
    public GUIStyle label = new GUIStyle { name = "label" };
    public GUIStyle box = new GUIStyle { name = "box" };
    public GUIStyle toggle = new GUIStyle { name = "toggle" };
    public GUIStyle window = new GUIStyle { name = "window" };
    public GUIStyle[] customStyles = new GUIStyle[0];
    public GUIStyle FindStyle(string styleName) { return null; }
}

public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

public sealed class GUILayoutOption { }

public class GUI {
    public delegate void WindowFunction(int id);
    public static GUISkin skin { get; set; }
    public static Color color { get; set; } = Color.white;
    public static int depth { get; set; }
    public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
    public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
    public static bool Button(Rect position, string text, GUIStyle style) { return false; }
    public static bool Button(Rect position, string text) { return false; }
    public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
    public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }
    public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
    public static void EndScrollView() { }
    public static void BeginGroup(Rect position) { }
    public static void EndGroup() { }
    public static void Box(Rect position, string text) { }
    public static void DragWindow() { }
    public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
    public static void DrawTexture(Rect position, Texture image) { }
    public static void Label(Rect position, GUIContent content, GUIStyle style) { }
    public static void Label(Rect position, string text, GUIStyle style) { }
    public static void Label(Rect position, string text) { }
    public static void Label(Rect position, Texture image, GUIStyle style) { }
}

public class GUILayout {
    public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
    public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
    public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
    public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return screenRect; }
    public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
    public static void EndScrollView() { }
    public static void BeginArea(Rect screenRect) { }
    public static void EndArea() { }
    public static void BeginHorizontal(params GUILayoutOption[] options) { }
    public static void EndHorizontal() { }
    public static void BeginVertical(params GUILayoutOption[] options) { }
    public static void EndVertical() { }
    public static void FlexibleSpace() { }
    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
    public static void Label(string text, params GUILayoutOption[] options) { }
    public static void Space(float pixels) { }
}
}

namespace UnityEngine {
public static partial class Simulation {
    /// <summary>One line for each control that the GUI drew in the last frame.</summary>
    public static System.Collections.Generic.List<string> Describe() { return new System.Collections.Generic.List<string>(); }
}
}
