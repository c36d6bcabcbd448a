// Stand-in for the Unity engine (UnityEngine): meshes, GUIText and GUITexture, gizmos and particles.
// Nothing is rendered: meshes and screen elements keep their data, and what the gizmos draw is
// recorded (Simulation.DrawnGizmos), as the GUI records its controls.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine {

public class Mesh : Object {
    Vector3[] m_vertices = new Vector3[0];
    int[] m_triangles = new int[0];
    public Vector3[] vertices { get { return m_vertices; } set { m_vertices = value ?? new Vector3[0]; } }
    public Vector2[] uv { get; set; } = new Vector2[0];
    /// <summary>Indices into vertices, three a triangle; out-of-range indices are refused, as in Unity.</summary>
    public int[] triangles {
        get { return m_triangles; }
        set {
            if (value != null && value.Any(i => i < 0 || i >= m_vertices.Length)) {
                Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                return;
            }
            m_triangles = value ?? new int[0];
        }
    }
    public Vector3[] normals { get; private set; } = new Vector3[0];
    public Bounds bounds { get; private set; }

    public void Clear() { m_vertices = new Vector3[0]; m_triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; }

    public void RecalculateBounds() {
        if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
        Vector3 min = m_vertices[0], max = m_vertices[0];
        foreach (Vector3 v in m_vertices) {
            min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
            max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
        }
        bounds = new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Each vertex's normal is the normalized sum of the normals of the triangles using it.</summary>
    public void RecalculateNormals() {
        var n = new Vector3[m_vertices.Length];
        for (int i = 0; i + 2 < m_triangles.Length; i += 3) {
            int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
            Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
            n[a] += face; n[b] += face; n[c] += face;
        }
        normals = n.Select(v => v.normalized).ToArray();
    }
}

public class MeshFilter : Component {
    public Mesh mesh { get; set; }
}

/// <summary>A screen element placed by its transform: x and y are fractions of the screen.</summary>
public class GUIElement : Behaviour {
    public Color color { get; set; } = Color.white;
    /// <summary>Its rect in screen pixels, origin bottom left.</summary>
    public virtual Rect GetScreenRect() { return new Rect(); }
    protected Vector2 Anchor { get { return new Vector2(transform.position.x * Screen.width, transform.position.y * Screen.height); } }
}

/// <summary>A text at its transform's screen fraction plus pixelOffset, anchored at its upper left.</summary>
public class GUIText : GUIElement {
    /// <summary>The font's own size, used when fontSize is 0.</summary>
    const int DefaultFontSize = 16;
    public string text { get; set; } = "";
    public int fontSize { get; set; }
    public Vector2 pixelOffset { get; set; }

    /// <summary>Every character is half the font size wide and every line the font size high (as GUIStyle.CalcSize).</summary>
    public override Rect GetScreenRect() {
        int size = fontSize > 0 ? fontSize : DefaultFontSize;
        string[] lines = (text ?? "").Split('\n');
        float w = lines.Max(l => l.Length) * size * 0.5f, h = lines.Length * size;
        Vector2 p = Anchor + pixelOffset;
        return new Rect(p.x, p.y - h, w, h);
    }
}

/// <summary>A texture whose rect is its transform's scale (a fraction of the screen, centred on its
/// position) grown by pixelInset.</summary>
public class GUITexture : GUIElement {
    public Texture texture { get; set; }
    public Rect pixelInset { get; set; }

    public override Rect GetScreenRect() {
        Vector3 s = transform.lossyScale;
        float w = s.x * Screen.width, h = s.y * Screen.height;
        Vector2 p = Anchor;
        return new Rect(p.x - w / 2 + pixelInset.x, p.y - h / 2 + pixelInset.y, w + pixelInset.width, h + pixelInset.height);
    }
}

public static class Gizmos {
    public static Color color { get; set; } = Color.white;
    public static void DrawLine(Vector3 from, Vector3 to) {
        Simulation.DrawnGizmos.Add(new GizmoDrawn { kind = "line", from = from, to = to, color = color });
    }
    public static void DrawSphere(Vector3 center, float radius) {
        Simulation.DrawnGizmos.Add(new GizmoDrawn { kind = "sphere", from = center, radius = radius, color = color });
    }
}

/// <summary>A line or sphere that the gizmos drew.</summary>
public sealed class GizmoDrawn {
    public string kind;
    public Vector3 from, to;
    public float radius;
    public Color color;
    public override string ToString() {
        return kind == "line" ? "gizmo line " + from + " -> " + to + " " + color : "gizmo sphere " + from + " r " + radius + " " + color;
    }
}

public class ParticleSystem : Component { }

public static partial class Simulation {
    /// <summary>What the last gizmo pass (DrawGizmos) drew, in order.</summary>
    public static readonly List<GizmoDrawn> DrawnGizmos = new List<GizmoDrawn>();

    static partial void ResetRendering() { DrawnGizmos.Clear(); DebugLines.Clear(); Gizmos.color = Color.white; }

    /// <summary>The editor's gizmo pass over the scene: OnDrawGizmos for every enabled script on an
    /// active object, OnDrawGizmosSelected for those on a selected object or under one. The gizmo
    /// colour is white at the start of each call.</summary>
    public static List<GizmoDrawn> DrawGizmos(params GameObject[] selected) {
        DrawnGizmos.Clear();
        foreach (MonoBehaviour b in LiveBehaviours().Where(b => b.enabled)) {
            Gizmos.color = Color.white;
            Messages.Send(b, "OnDrawGizmos", null, false);
            if (selected.Any(s => s != null && IsUnder(b.transform, s.transform))) {
                Gizmos.color = Color.white;
                Messages.Send(b, "OnDrawGizmosSelected", null, false);
            }
        }
        Gizmos.color = Color.white;
        return DrawnGizmos;
    }

    static bool IsUnder(Transform t, Transform root) {
        for (; t != null; t = t.parent) if (t == root) return true;
        return false;
    }

    /// <summary>For show: every enabled GUITexture's screen rect, every mesh with its size, and the
    /// materials of every textured renderer, with their texture offset.</summary>
    public static List<string> DescribeRendering() {
        var lines = new List<string>();
        foreach (GUITexture t in Object.FindObjectsOfType<GUITexture>().Where(t => t.enabled))
            lines.Add("guitexture " + t.name + " at " + Px(t.GetScreenRect()));
        foreach (MeshFilter f in Object.FindObjectsOfType<MeshFilter>().Where(f => f.mesh != null))
            lines.Add("mesh " + f.name + ": " + f.mesh.vertices.Length + " vertices, " + f.mesh.triangles.Length / 3 + " triangles, size "
                      + Num(f.mesh.bounds.size.x) + " x " + Num(f.mesh.bounds.size.y));
        foreach (Renderer r in Object.FindObjectsOfType<Renderer>().Where(r => r.sharedMaterials.Any(m => m != null && m.mainTexture != null)))
            lines.Add("renderer " + r.name + ": " + string.Join(", ", r.sharedMaterials.Select(m => m == null ? "none" :
                      m.name + (m.mainTextureOffset != Vector2.zero ? " offset " + Num(m.mainTextureOffset.x) + "," + Num(m.mainTextureOffset.y) : ""))));
        return lines;
    }

    /// <summary>A screen rect as [x,y,width,height], for show.</summary>
    public static string Px(Rect r) { return "[" + Num(r.x) + "," + Num(r.y) + "," + Num(r.width) + "," + Num(r.height) + "]"; }
    static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
}
}
