// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does. A game object is cloned
// with its whole hierarchy; serialized fields are copied, references into the cloned hierarchy point
// at the clones, and [Serializable] classes, lists and arrays are copied deep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

internal static class Cloner {
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly Engine = typeof(Object).Assembly;

    internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if (source == null) {
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<KeyValuePair<Component, Component>>();
        foreach (Transform t in source.transform.Hierarchy()) {
            GameObject from = t.gameObject;
            var to = new GameObject(from.name, false) { tag = from.tag, layer = from.layer };
            to.m_activeSelf = from.m_activeSelf;
            map[from] = to;
            foreach (Component c in from.m_components.Where(c => !c.m_destroyed)) {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = to;
                to.m_components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
        }
        foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
        foreach (Transform t in source.transform.Hierarchy().Skip(1)) {
            var child = (Transform)map[t];
            var parent = (Transform)map[t.parent];
            child.SetParent(parent, false);
        }
        // SetParent appends; put the children back in their source order.
        foreach (Transform t in source.transform.Hierarchy()) {
            var n = (Transform)map[t];
            n.m_children.Clear();
            n.m_children.AddRange(t.m_children.Select(c => (Transform)map[c]));
        }
        var root = (GameObject)map[source];
        root.name = source.name + "(Clone)";
        if (position.HasValue) root.transform.localPosition = position.Value;
        if (rotation.HasValue) root.transform.localRotation = rotation.Value;
        Simulation.AwakenHierarchy(root);
        return original is GameObject ? root : (Object)map[original];
    }

    static void CopyComponent(Component from, Component to, Dictionary<object, object> map) {
        for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
            bool engine = t.Assembly == Engine;
            foreach (FieldInfo f in t.GetFields(Fields)) {
                if (!Serialized(f, engine)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map, engine));
            }
        }
        if (from is Behaviour b) ((Behaviour)to).EnabledRaw = b.EnabledRaw;
    }

    static bool Serialized(FieldInfo f, bool engine) {
        if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
        if (engine) return !typeof(Delegate).IsAssignableFrom(f.FieldType);
        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
        return SerializableType(f.FieldType);
    }

    static bool SerializableType(Type t) {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
        if (typeof(Object).IsAssignableFrom(t)) return true;
        // Nested containers such as arrays of arrays, lists of lists or arrays of lists pass here
        // and are copied, while Unity does not serialize nested containers.
        if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
        if (t.IsValueType && t.Assembly == Engine) return true;
        return !t.IsGenericType && !t.IsAbstract && t.GetCustomAttribute<SerializableAttribute>() != null
               && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
    }

    static object CopyValue(object value, Dictionary<object, object> map, bool engine) {
        // A null field of a [Serializable] class stays null here, while Unity fills it with a new
        // instance.
        if (value == null) return null;
        if (value is Object o) return map.TryGetValue(o, out object n) ? n : o;
        Type t = value.GetType();
        if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
        // Shared references are kept here: a [Serializable] object reached twice is copied once,
        // both fields point at that copy, and it keeps its runtime type. Unity instead copies such
        // objects by value for each field, as the field's declared type.
        if (map.TryGetValue(value, out object done)) return done;
        if (value is Array a) {
            Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
            map[value] = copy;
            for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine), i);
            return copy;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
            var list = (IList)Activator.CreateInstance(t);
            map[value] = list;
            foreach (object e in (IList)value) list.Add(CopyValue(e, map, engine));
            return list;
        }
        if (t.GetCustomAttribute<SerializableAttribute>() != null && t.Assembly != typeof(object).Assembly) {
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            map[value] = copy;
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields))
                    if (Serialized(f, engine || b.Assembly == Engine)) f.SetValue(copy, CopyValue(f.GetValue(value), map, engine));
                    else if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(copy, f.GetValue(value));
            return copy;
        }
        return value;
    }
}
}
