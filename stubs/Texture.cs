// Stand-in for the Unity engine (UnityEngine): textures and sprites, holding their size and pixels;
// materials and renderers, holding what they would draw with.
using System;
using System.Linq;

namespace UnityEngine {

public class Texture : Object {
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public enum TextureFormat { ARGB32, RGB24, RGBA32 }

public class Texture2D : Texture {
    Color[] m_pixels;
    public Texture2D(int width, int height) {
        this.width = width; this.height = height;
        m_pixels = new Color[width * height];
    }
    /// <summary>
    /// Format and mipmap flag are ignored here; Unity's Texture2D keeps both.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
    public void SetPixel(int x, int y, Color color) {
        if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color;
    }
    /// <summary>Reads the screen into the texture; the stand-in's screen is black.</summary>
    public void ReadPixels(Rect source, int destX, int destY) {
        for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
    }
    public void Apply() { }
}

public class Sprite : Object {
    public Rect rect { get; set; }
    public Texture2D texture { get; set; }
}

public class Shader : Object {
    /// <summary>
    /// Any name gives a new Shader here; Unity's Shader.Find returns null for a shader it cannot
    /// find.
    /// </summary>
    public static Shader Find(string name) { return new Shader { name = name }; }
}

public class Material : Object {
    public Shader shader { get; set; }
    public Texture mainTexture { get; set; }
    public Vector2 mainTextureOffset { get; set; }
    public Color color { get; set; } = Color.white;
    public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
    public Material(Material source) {
        shader = source.shader; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
        color = source.color; name = source.name;
    }
    /// <summary>
    /// Only "_Color" takes effect here; Unity's SetColor sets any named colour property.
    /// </summary>
    public void SetColor(string propertyName, Color color) { if (propertyName == "_Color") this.color = color; }
}

public class Renderer : Component {
    public bool enabled { get; set; } = true;
    Material[] m_shared = new Material[0];
    [NonSerialized] bool m_instanced;

    public Material sharedMaterial {
        get { return m_shared.Length > 0 ? m_shared[0] : null; }
        set { m_shared = new[] { value }; m_instanced = false; }
    }
    public Material[] sharedMaterials { get { return m_shared; } set { m_shared = value; m_instanced = false; } }
    /// <summary>The renderer's own copies of its materials, made on first use, as Unity does.</summary>
    public Material material {
        get { return materials.FirstOrDefault(); }
        set { m_shared = new[] { value }; m_instanced = true; }
    }
    public Material[] materials {
        get {
            if (!m_instanced) {
                m_shared = m_shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                m_instanced = true;
            }
            return m_shared;
        }
        set { m_shared = value; m_instanced = true; }
    }
}

public class MeshRenderer : Renderer { }
}
