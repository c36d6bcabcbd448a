// Stand-in for the Unity engine (UnityEngine): box colliders, rigidbodies, trigger and collision
// messages and raycasts, without a physics engine. Every collider is the world box around its
// BoxCollider (center and size through the transform); each frame the overlapping pairs get their
// messages and Physics.Raycast tests the boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Collider : Component {
    bool m_enabled = true;
    public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
    public bool isTrigger { get; set; }
    public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    /// <summary>The Rigidbody on this object or the nearest one above it.</summary>
    public Rigidbody attachedRigidbody {
        get {
            for (Transform t = transform; t != null; t = t.parent) {
                Rigidbody r = t.gameObject.rigidbody;
                if (r != null) return r;
            }
            return null;
        }
    }
    internal bool Live { get { return !m_destroyed && m_enabled && gameObject.IsLive; } }
}

public class BoxCollider : Collider {
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    /// <summary>The world box around the collider's eight corners.</summary>
    public override Bounds bounds {
        get {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 h = size * 0.5f;
            var b = new Bounds(m.MultiplyPoint3x4(center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) != 0 ? -h.x : h.x, (i & 2) != 0 ? -h.y : h.y, (i & 4) != 0 ? -h.z : h.z)));
            return b;
        }
    }
}

public class Rigidbody : Component {
    public bool isKinematic { get; set; }
}

public class Collision {
    public Collider collider { get; internal set; }
}

public struct RaycastHit {
    public Collider collider { get; internal set; }
    public float distance { get; internal set; }
    public Vector3 point { get; internal set; }
}

public struct LayerMask {
    public int value;
    public static implicit operator int(LayerMask mask) { return mask.value; }
    public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
}

public static class Physics {
    public const int DefaultRaycastLayers = ~(1 << 2);

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
        hitInfo = new RaycastHit();
        bool found = false;
        foreach (Collider c in Simulation.LiveColliders()) {
            if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.bounds.IntersectRay(ray, out float d) || d > distance) continue;
            if (found && d >= hitInfo.distance) continue;
            hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            found = true;
        }
        return found;
    }
    public static bool Raycast(Vector3 origin, Vector3 direction, float distance) {
        return Raycast(new Ray(origin, direction), out RaycastHit hit, distance, DefaultRaycastLayers);
    }
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
        return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
    }
}

public static partial class Simulation {
    // Pairs that overlapped in the last frame, each with the lower instance id first.
    static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

    internal static List<Collider> LiveColliders() {
        return SceneObjects().SelectMany(g => g.m_components.OfType<Collider>()).Where(c => c.Live).ToList();
    }

    static partial void ResetPhysics() { s_touching.Clear(); }

    // As in Unity, a pair takes part only if one of the two has a Rigidbody, and colliders of one
    // Rigidbody do not meet each other. Triggers get OnTriggerEnter/Stay/Exit, solid pairs
    // OnCollisionEnter/Stay; the messages go to the scripts on both colliders' objects (disabled
    // scripts too, as in Unity).
    static partial void StepPhysics() {
        List<Collider> live = LiveColliders();
        Bounds[] box = live.Select(c => c.bounds).ToArray();
        Rigidbody[] body = live.Select(c => c.attachedRigidbody).ToArray();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < live.Count; i++)
            for (int j = i + 1; j < live.Count; j++) {
                Collider a = live[i], b = live[j];
                if ((body[i] == null && body[j] == null) || body[i] == body[j] || !box[i].Intersects(box[j])) continue;
                now.Add(a.m_id < b.m_id ? (a, b) : (b, a));
            }
        foreach (var p in now) {
            bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
            bool enter = !s_touching.Contains(p);
            PairMessage(p, trigger ? (enter ? "OnTriggerEnter" : "OnTriggerStay") : (enter ? "OnCollisionEnter" : "OnCollisionStay"), trigger);
        }
        foreach (var p in s_touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList())
            if (p.Item1.isTrigger || p.Item2.isTrigger) PairMessage(p, "OnTriggerExit", true);
        s_touching.Clear();
        s_touching.UnionWith(now);
    }

    static void PairMessage((Collider, Collider) p, string message, bool trigger) {
        Send(p.Item1, p.Item2, message, trigger);
        if (p.Item1.Live && p.Item2.Live) Send(p.Item2, p.Item1, message, trigger);
    }

    static void Send(Collider to, Collider other, string message, bool trigger) {
        object arg = trigger ? (object)other : new Collision { collider = other };
        foreach (Component c in to.gameObject.m_components.ToList())
            if (c is MonoBehaviour b && !b.m_destroyed && IsAwake(b)) Messages.Send(b, message, arg, true);
    }
}
}
