// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies, collisions and raycasts.
// Declared here; the box physics is filled in with the race.
using System;

namespace UnityEngine {

public class Collider : Component {
    bool m_enabled = true;
    public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
    public bool isTrigger { get; set; }
    public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
}

public class BoxCollider : Collider {
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = new Vector3(1, 1, 1);
}

public class Rigidbody : Component {
    public bool isKinematic { get; set; }
    public bool useGravity { get; set; } = true;
}

public class Collision {
    public Collider collider { get; internal set; }
    public GameObject gameObject { get { return collider.gameObject; } }
    public Transform transform { get { return collider.transform; } }
}

public struct RaycastHit {
    public Collider collider { get; internal set; }
    public float distance { get; internal set; }
    public Vector3 point { get; internal set; }
    public Transform transform { get { return collider != null ? collider.transform : null; } }
}

public struct LayerMask {
    public int value;
    public static implicit operator int(LayerMask mask) { return mask.value; }
    public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
}

public static class Physics {
    public const int DefaultRaycastLayers = ~(1 << 2);
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
    public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
}
}
