// Stand-in for the Unity engine (UnityEngine): camera, renderers, materials, textures, meshes, GUIText
// and GUITexture, gizmos, particles and audio. What is drawn is only kept as data.
using System;

namespace UnityEngine {

public class Camera : Behaviour {
    public float fieldOfView { get; set; } = 60f;
    public static Camera main { get { return null; } }
    public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    public Vector3 WorldToViewportPoint(Vector3 position) { return position; }
}

public class Shader : Object {
    public static Shader Find(string name) { return new Shader { name = name }; }
}

public class Texture : Object {
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public enum TextureFormat { ARGB32, RGB24, RGBA32 }

public class Texture2D : Texture {
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
    public void Apply() { }
    public void ReadPixels(Rect source, int destX, int destY) { }
    public void SetPixel(int x, int y, Color color) { }
}

public class Sprite : Object {
    public Rect rect { get; set; }
    public Texture2D texture { get; set; }
}

public class Material : Object {
    public Material(Shader shader) { }
    public Texture mainTexture { get; set; }
    public Vector2 mainTextureOffset { get; set; }
    public void SetColor(string propertyName, Color color) { }
}

public class Renderer : Component {
    public bool enabled { get; set; } = true;
    public Material material { get; set; }
    public Material[] materials { get; set; } = new Material[0];
}

public class MeshRenderer : Renderer { }

public class Mesh : Object {
    public Vector3[] vertices { get; set; }
    public Vector2[] uv { get; set; }
    public int[] triangles { get; set; }
    public void Clear() { }
    public void RecalculateBounds() { }
    public void RecalculateNormals() { }
}

public class MeshFilter : Component {
    public Mesh mesh { get; set; }
}

public class GUIText : Behaviour {
    public string text { get; set; }
    public Color color { get; set; } = Color.white;
    public int fontSize { get; set; }
    public Vector2 pixelOffset { get; set; }
}

public class GUITexture : Behaviour {
    public Texture texture { get; set; }
    public Rect pixelInset { get; set; }
}

public static class Gizmos {
    public static Color color { get; set; }
    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawSphere(Vector3 center, float radius) { }
}

public class ParticleSystem : Component { }

public class AudioClip : Object {
    public float length { get; set; }
}

public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get; private set; }
    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
}
}
