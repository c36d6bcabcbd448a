// Stand-in for the asset-store plug-in iTween, written from the project's calls
// (src/GUICallbackToggleObject.cs: Hash, ValueTo, EaseType; src/SkateMinigame.cs: PointOnPath),
// not from the plug-in's own source.
//
// ValueTo adds an iTween component to the target. Each frame (Update, Time.deltaTime) it eases a
// value from "from" to "to" over "time" seconds and sends it as the "onupdate" message; at the end
// it sends the final value, then the "oncomplete" message, and removes itself.
// Keys read by ValueTo: from, to, time, delay, easetype, onupdate, onupdatetarget, oncomplete,
// oncompletetarget, oncompleteparams. Values: float (any number), Vector2, Vector3, Color.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
    }

    /// <summary>Builds the argument table from key, value, key, value, ...</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        if (args == null) return table;
        if (args.Length % 2 != 0)
            Debug.LogError("iTween.Hash: an odd number of arguments; they must be key, value pairs.");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == null) continue;
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Tweens a value from "from" to "to" over "time" seconds on <paramref name="target"/>, sending
    /// it every frame as the "onupdate" message. A new tween replaces a running one that sends the
    /// same "onupdate" message to the same object.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            Debug.LogError("iTween.ValueTo: no target.");
            return;
        }
        Dictionary<string, object> a = Normalize(args);
        object from, to;
        if (!a.TryGetValue("from", out from) || !a.TryGetValue("to", out to) || from == null || to == null)
        {
            Debug.LogError("iTween.ValueTo: \"from\" and \"to\" are required.");
            return;
        }

        Kind kind;
        Value4 vFrom, vTo;
        if (!ToVector(from, to, out kind, out vFrom, out vTo))
        {
            Debug.LogError("iTween.ValueTo: unsupported value types " + from.GetType().Name + " / " + to.GetType().Name + ".");
            return;
        }

        string onUpdate = a.ContainsKey("onupdate") && a["onupdate"] != null ? a["onupdate"].ToString() : null;
        GameObject onUpdateTarget = ToGameObject(Get(a, "onupdatetarget")) ?? target;
        string onComplete = a.ContainsKey("oncomplete") && a["oncomplete"] != null ? a["oncomplete"].ToString() : null;
        GameObject onCompleteTarget = ToGameObject(Get(a, "oncompletetarget")) ?? target;

        // A running tween driving the same message on the same object would fight this one.
        running.RemoveAll(t => t == null || t.stopped);
        if (onUpdate != null)
        {
            foreach (iTween other in running.ToArray())
            {
                if (other == null || other.stopped) continue;
                if (other.onUpdate == onUpdate && (object)other.onUpdateTarget == (object)onUpdateTarget)
                    other.Stop();
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.from = vFrom;
        tween.to = vTo;
        tween.duration = Math.Max(0f, ToFloat(Get(a, "time"), 1f));
        tween.delay = Math.Max(0f, ToFloat(Get(a, "delay"), 0f));
        tween.ease = ToEase(Get(a, "easetype"));
        tween.onUpdate = onUpdate;
        tween.onUpdateTarget = onUpdateTarget;
        tween.onComplete = onComplete;
        tween.onCompleteTarget = onCompleteTarget;
        tween.onCompleteParams = Get(a, "oncompleteparams");
        tween.configured = true;
        running.Add(tween);
    }

    /// <summary>
    /// Point at <paramref name="percent"/> (clamped to 0..1) of a smooth path through the points: a
    /// Catmull-Rom curve with the end points doubled as the outer control points, each
    /// point-to-point segment taking an equal share of the percent.
    /// </summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path == null || path.Length == 0) return Vector3.zero;
        if (path.Length == 1) return path[0];
        if (float.IsNaN(percent)) percent = 0f;
        percent = percent < 0f ? 0f : (percent > 1f ? 1f : percent);

        int segments = path.Length - 1;
        float u = percent * segments;
        int seg = Math.Min((int)Math.Floor(u), segments - 1);
        float t = u - seg;

        Vector3 p0 = path[Math.Max(0, seg - 1)];
        Vector3 p1 = path[seg];
        Vector3 p2 = path[seg + 1];
        Vector3 p3 = path[Math.Min(segments, seg + 2)];
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * ((2f * p1)
                       + (p2 - p0) * t
                       + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
                       + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    // ---- the running tween --------------------------------------------------------------------

    enum Kind { Float, Vector2, Vector3, Color }

    // Tweens not yet finished, to find the ones a new tween replaces.
    static readonly List<iTween> running = new List<iTween>();

    Kind kind;
    Value4 from, to;
    float duration, delay, elapsed;
    EaseType ease = EaseType.linear;
    string onUpdate, onComplete;
    GameObject onUpdateTarget, onCompleteTarget;
    object onCompleteParams;
    bool configured, stopped;

    void Update()
    {
        if (!configured || stopped) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;

        // Frame times summed in floats fall a hair short of the duration; that counts as the end.
        float run = elapsed - delay;
        bool done = run >= duration - 1e-4f;
        float t = done ? 1f : run / duration;

        float k = Ease(ease, t);
        Send(onUpdateTarget, onUpdate, Box(done ? to : from + (to - from) * k));
        if (!done) return;

        // Done: the last value has been sent; now the completion message, then the tween goes.
        Stop();
        Send(onCompleteTarget, onComplete, onCompleteParams);
    }

    void OnDestroy()
    {
        stopped = true;
        running.Remove(this);
    }

    void Stop()
    {
        stopped = true;
        running.Remove(this);
        Destroy(this);
    }

    static void Send(GameObject target, string method, object value)
    {
        if (string.IsNullOrEmpty(method) || target == null) return;
        if (value == null)
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        else
            target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    object Box(Value4 v)
    {
        switch (kind)
        {
            case Kind.Float: return v.x;
            case Kind.Vector2: return new Vector2(v.x, v.y);
            case Kind.Vector3: return new Vector3(v.x, v.y, v.z);
            default: return new Color(v.x, v.y, v.z, v.w);
        }
    }

    // t in 0..1 to eased progress (0 at the start, 1 at the end).
    static float Ease(EaseType type, float t)
    {
        const float halfPi = (float)(Math.PI / 2);
        switch (type)
        {
            case EaseType.easeInSine: return -(float)Math.Cos(t * halfPi) + 1f;
            case EaseType.easeOutSine: return (float)Math.Sin(t * halfPi);
            case EaseType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default: return t;
        }
    }

    // ---- argument reading ---------------------------------------------------------------------

    static Dictionary<string, object> Normalize(Hashtable args)
    {
        Dictionary<string, object> d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (args == null) return d;
        foreach (DictionaryEntry e in args)
            if (e.Key != null) d[e.Key.ToString()] = e.Value;
        return d;
    }

    static object Get(Dictionary<string, object> a, string key)
    {
        object v;
        return a.TryGetValue(key, out v) ? v : null;
    }

    static bool IsNumber(object o)
    {
        return o is float || o is double || o is int || o is long || o is short || o is byte
            || o is uint || o is ulong || o is ushort || o is sbyte || o is decimal;
    }

    static float ToFloat(object o, float fallback)
    {
        if (o == null) return fallback;
        if (IsNumber(o)) return Convert.ToSingle(o);
        float f;
        if (o is string && float.TryParse((string)o, System.Globalization.NumberStyles.Float,
                                          System.Globalization.CultureInfo.InvariantCulture, out f))
            return f;
        return fallback;
    }

    static EaseType ToEase(object o)
    {
        if (o is EaseType) return (EaseType)o;
        EaseType e;
        if (o is string && Enum.TryParse((string)o, true, out e)) return e;
        return EaseType.linear;
    }

    static GameObject ToGameObject(object o)
    {
        GameObject go = o as GameObject;
        if (go != null) return go;
        Component c = o as Component;
        if (c != null) return c.gameObject;
        if (o is string) return GameObject.Find((string)o);
        return null;
    }

    // Both ends as one kind of value, packed in a Value4.
    static bool ToVector(object from, object to, out Kind kind, out Value4 a, out Value4 b)
    {
        a = b = default(Value4);
        kind = Kind.Float;
        if (IsNumber(from) && IsNumber(to))
        {
            kind = Kind.Float;
            a = new Value4(Convert.ToSingle(from), 0f, 0f, 0f);
            b = new Value4(Convert.ToSingle(to), 0f, 0f, 0f);
            return true;
        }
        if (from is Color && to is Color)
        {
            Color c1 = (Color)from, c2 = (Color)to;
            kind = Kind.Color;
            a = new Value4(c1.r, c1.g, c1.b, c1.a);
            b = new Value4(c2.r, c2.g, c2.b, c2.a);
            return true;
        }
        if ((from is Vector3 || from is Vector2) && (to is Vector3 || to is Vector2))
        {
            kind = from is Vector3 || to is Vector3 ? Kind.Vector3 : Kind.Vector2;
            a = Pack(from);
            b = Pack(to);
            return true;
        }
        return false;
    }

    static Value4 Pack(object v)
    {
        if (v is Vector3) { Vector3 p = (Vector3)v; return new Value4(p.x, p.y, p.z, 0f); }
        Vector2 q = (Vector2)v;
        return new Value4(q.x, q.y, 0f, 0f);
    }

    // Up to four floats (a float, Vector2, Vector3 or Color) with the few operations the tween needs.
    struct Value4
    {
        public float x, y, z, w;
        public Value4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Value4 operator +(Value4 a, Value4 b) { return new Value4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
        public static Value4 operator -(Value4 a, Value4 b) { return new Value4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
        public static Value4 operator *(Value4 a, float k) { return new Value4(a.x * k, a.y * k, a.z * k, a.w * k); }
    }
}
