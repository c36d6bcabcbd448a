// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour
// and the script attributes, doing their work in a plain way inside one process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Object {
    static int s_nextId;
    internal int m_id = ++s_nextId;
    internal bool m_destroyed;
    [NonSerialized] string m_name;

    // A component's name is its game object's, as in Unity.
    public string name {
        get { return this is Component c && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
        set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value; }
    }
    internal Object ShallowCopy() {
        var copy = (Object)MemberwiseClone();
        copy.m_id = ++s_nextId;
        return copy;
    }

    static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
    public static implicit operator bool(Object exists) { return !IsNull(exists); }
    public static bool operator ==(Object x, Object y) {
        bool xn = IsNull(x), yn = IsNull(y);
        return xn || yn ? xn && yn : ReferenceEquals(x, y);
    }
    public static bool operator !=(Object x, Object y) { return !(x == y); }
    public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
    public override int GetHashCode() { return m_id; }
    public override string ToString() { return name + " (" + GetType().Name + ")"; }

    public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        return Cloner.Clone(original, position, rotation);
    }
    public static void Destroy(Object obj) { Simulation.DestroyLater(obj); }
    public static void DestroyImmediate(Object obj) { Simulation.DestroyNow(obj); }
    public static void DontDestroyOnLoad(Object target) {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go) go.transform.root.gameObject.m_keepOnLoad = true;
    }

    public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    public static Object[] FindObjectsOfType(Type type) {
        var found = new List<Object>();
        foreach (GameObject go in Simulation.SceneObjects())
            if (go.activeInHierarchy) {
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
        // As in Unity, the array is of the type asked for, so `(Track[])FindObjectsOfType(typeof(Track))` works.
        Array typed = Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
        return (Object[])typed;
    }
    public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
}

public sealed class GameObject : Object {
    internal readonly List<Component> m_components = new List<Component>();
    internal bool m_activeSelf = true;
    internal bool m_keepOnLoad;
    internal bool m_prefab;
    string m_tag = "Untagged";

    public GameObject(string name) : this(name, true) { }
    internal GameObject(string name, bool withTransform) {
        this.name = name;
        Simulation.Register(this);
        if (withTransform) AddComponentInternal(typeof(Transform), false);
    }
    public GameObject(string name, params Type[] components) : this(name) {
        foreach (Type t in components) AddComponent(t);
    }

    public GameObject gameObject { get { return this; } }
    public Transform transform { get { return (Transform)m_components[0]; } }
    /// <summary>
    /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is not
    /// defined in the tag manager.
    /// </summary>
    public string tag { get { return m_tag; } set { m_tag = value; } }
    public int layer { get; set; }
    public bool CompareTag(string tag) { return m_tag == tag; }

    public bool activeSelf { get { return m_activeSelf; } }
    public bool activeInHierarchy {
        get {
            for (Transform t = transform; t != null; t = t.parent)
                if (!t.gameObject.m_activeSelf) return false;
            return true;
        }
    }
    public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
    internal bool IsLive { get { return !m_destroyed && !transform.root.gameObject.m_prefab && activeInHierarchy; } }

    public void SetActive(bool value) {
        if (m_activeSelf == value) return;
        List<GameObject> changing = transform.Hierarchy().Select(t => t.gameObject).ToList();
        var before = changing.ToDictionary(g => g, g => g.IsLive);
        m_activeSelf = value;
        foreach (GameObject g in changing)
            if (before[g] != g.IsLive) Simulation.ActiveChanged(g, g.IsLive);
    }
    public void SetActiveRecursively(bool state) {
        foreach (Transform t in transform.Hierarchy().ToList()) t.gameObject.SetActive(state);
    }

    public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    internal Component AddComponentInternal(Type type, bool awake) {
        var c = (Component)Activator.CreateInstance(type);
        c.m_gameObject = this;
        m_components.Add(c);
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
        if (awake && IsLive) Simulation.Awaken(c);
        return c;
    }

    public Component GetComponent(Type type) { return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c)); }
    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
    public Component[] GetComponents(Type type) { return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); }
    public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
    public Component GetComponentInChildren(Type type) {
        foreach (Transform t in transform.Hierarchy())
            if (t.gameObject.activeInHierarchy || t == transform) {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
        return null;
    }
    public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
        return transform.Hierarchy().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                        .SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
    }
    public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

    public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) {
        bool received = false;
        foreach (Component c in m_components.ToList())
            if (c is MonoBehaviour && !c.m_destroyed)
                received |= Messages.Send(c, methodName, value, true);
        if (!received && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public Animation animation { get { return GetComponent<Animation>(); } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

    public static GameObject Find(string name) {
        if (name.Contains('/')) {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in Simulation.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0])) {
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        return Simulation.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }
    public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
    public static GameObject[] FindGameObjectsWithTag(string tag) {
        return Simulation.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }
}

public class Component : Object {
    internal GameObject m_gameObject;

    public GameObject gameObject { get { return m_gameObject; } }
    public Transform transform { get { return m_gameObject.transform; } }
    /// <summary>
    /// Component.tag has only a getter in this stub, while Unity's can also be set, which changes
    /// the tag of the game object.
    /// </summary>
    public string tag { get { return m_gameObject.tag; } }
    public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

    public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
    public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
    public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
    public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

    public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }

    public Renderer renderer { get { return m_gameObject.renderer; } }
    public Collider collider { get { return m_gameObject.collider; } }
    public Animation animation { get { return m_gameObject.animation; } }
    public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
    public NetworkView networkView { get { return m_gameObject.networkView; } }

    /// <summary>Engine components advance their own state here once a frame (animation time, ...).</summary>
    internal virtual void EngineUpdate() { }
}

public class Behaviour : Component {
    bool m_enabled = true;
    public bool enabled {
        get { return m_enabled; }
        set {
            if (m_enabled == value) return;
            m_enabled = value;
            if (this is MonoBehaviour && gameObject.IsLive && Simulation.IsAwake(this))
                Messages.Send(this, value ? "OnEnable" : "OnDisable", null, false);
        }
    }
    internal bool EnabledRaw { get { return m_enabled; } set { m_enabled = value; } }
}

public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) { return Simulation.StartCoroutine(this, routine); }
    public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
    public Coroutine StartCoroutine(string methodName, object value) {
        object r = Messages.Invoke(this, methodName, value);
        return r is IEnumerator e ? StartCoroutine(e) : null;
    }
    public void Invoke(string methodName, float time) { Simulation.AddTimer(this, methodName, time); }
}

public class ScriptableObject : Object {
    /// <summary>
    /// Only the constructor runs in this stub, so Awake and OnEnable are not called, unlike Unity's
    /// CreateInstance, which calls them on the new instance.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T)); }
}

public sealed class Coroutine {
    internal IEnumerator m_routine;
    internal MonoBehaviour m_owner;
    internal object m_waitFor;
    internal bool m_done;
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Method)]
public sealed class RPC : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}
}
