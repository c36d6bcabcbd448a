// Stand-in for the Unity engine (UnityEngine): Transform, the hierarchy with local and world values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component, IEnumerable {
    Vector3 m_localPosition = Vector3.zero;
    Quaternion m_localRotation = Quaternion.identity;
    Vector3 m_localScale = new Vector3(1, 1, 1);
    [System.NonSerialized] Transform m_parent;
    internal readonly List<Transform> m_children = new List<Transform>();

    public Transform parent {
        get { return m_parent; }
        set { SetParent(value, true); }
    }
    public void SetParent(Transform value, bool worldPositionStays = true) {
        Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
        if (m_parent != null) m_parent.m_children.Remove(this);
        m_parent = value;
        if (value != null) value.m_children.Add(this);
        if (worldPositionStays) {
            position = pos; rotation = rot;
            Vector3 ps = value != null ? value.lossyScale : new Vector3(1, 1, 1);
            m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
    }
    static float Div(float a, float b) { return b == 0 ? a : a / b; }

    public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
    public int childCount { get { return m_children.Count; } }
    public Transform GetChild(int index) { return m_children[index]; }
    public Transform Find(string name) {
        Transform t = this;
        foreach (string part in name.Split('/')) {
            t = t.m_children.Find(c => c.name == part);
            if (t == null) return null;
        }
        return t;
    }
    public Transform FindChild(string name) { return Find(name); }
    public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

    /// <summary>This transform and all below it, depth first.</summary>
    internal IEnumerable<Transform> Hierarchy() {
        yield return this;
        foreach (Transform c in new List<Transform>(m_children))
            foreach (Transform t in c.Hierarchy()) yield return t;
    }

    public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
    public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
    public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

    public Matrix4x4 localToWorldMatrix {
        get {
            Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
            return m_parent == null ? m : m_parent.localToWorldMatrix * m;
        }
    }
    public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

    public Vector3 position {
        get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
        set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
    }
    public Quaternion rotation {
        get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
        set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    }
    /// <summary>
    /// Read-only here; Unity's Transform.eulerAngles can also be set.
    /// </summary>
    public Vector3 eulerAngles {
        get { return rotation.eulerAngles; }
    }
    /// <summary>
    /// Multiplies scales axis by axis and ignores rotation, so under a rotated parent with uneven
    /// scale it differs from Unity's lossyScale, which accounts for the parent's rotation.
    /// </summary>
    public Vector3 lossyScale {
        get {
            if (m_parent == null) return m_localScale;
            Vector3 p = m_parent.lossyScale;
            return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
        }
    }

    public Vector3 forward {
        get { return rotation * Vector3.forward; }
        set { rotation = Quaternion.LookRotation(value); }
    }
    public Vector3 right { get { return rotation * Vector3.right; } }

    public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
    public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
    public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

    public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
    public void Translate(Vector3 translation, Space relativeTo) {
        position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
    }
    public void Rotate(float xAngle, float yAngle, float zAngle) {
        localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }
    public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
    public void Rotate(Vector3 axis, float angle, Space relativeTo) {
        if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
    }
    public void RotateAround(Vector3 axis, float angle) { Rotate(axis, angle, Space.World); }
    public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
        Vector3 d = worldPosition - position;
        if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
    }
}

public enum Space { World, Self }
}
