// Stand-in for the Unity engine (UnityEngine): meshes, GUIText and GUITexture, gizmos and particles.
// What is drawn is only kept as data.
namespace UnityEngine {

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
}
