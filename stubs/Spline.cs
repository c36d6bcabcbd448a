// Stand-in for the asset-store spline package (Spline, SplineNode), written from the project's
// calls (src/PlayerMove.cs, src/Track.cs, src/ObstacleGenerator.cs, src/SplineTester.cs,
// src/TrackPiece.cs), not from the package's own source.
//
// A Spline's nodes are the SplineNode components on its direct children, in child order. The curve
// is a centripetal Catmull-Rom spline through the nodes' world positions (open: the end nodes are
// duplicated as the outer control points). The normalized parameter 0..1 is spread by arc length,
// so equal steps of the parameter are equal distances along the curve.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A control point of a <see cref="Spline"/>: a child object of the spline.</summary>
public class SplineNode : MonoBehaviour
{
    /// <summary>The node's world position.</summary>
    public Vector3 Position
    {
        get { return transform.position; }
    }
}

public class Spline : MonoBehaviour
{
    // Arc-length table resolution: samples per node-to-node segment.
    const int SamplesPerSegment = 20;

    // Caches, rebuilt whenever the children or the node positions change. They are not data of the
    // spline (the nodes are), so they are not meant to be copied with it.
    [NonSerialized] List<SplineNode> nodes = new List<SplineNode>();
    [NonSerialized] List<Transform> nodeChildren = new List<Transform>();
    [NonSerialized] List<SplineNode> childNodes = new List<SplineNode>();
    [NonSerialized] Vector3[] points = new Vector3[0];
    // cumulative[k]: arc length from the start to the curve parameter k / SamplesPerSegment.
    [NonSerialized] float[] cumulative = new float[] { 0f };
    [NonSerialized] float length;
    [NonSerialized] bool built;

    /// <summary>The nodes (SplineNode components of the children, in child order).</summary>
    public List<SplineNode> splineNodesArray
    {
        get
        {
            RefreshNodes();
            return nodes;
        }
    }

    /// <summary>Length of the curve along its arc.</summary>
    public float Length
    {
        get
        {
            Refresh();
            return length;
        }
    }

    /// <summary>Distance along the curve (clamped to 0..Length) to normalized parameter 0..1.</summary>
    public float ConvertDistanceToNormalizedParameter(float param)
    {
        Refresh();
        if (length <= 0f) return 0f;
        return Mathf.Clamp(param, 0f, length) / length;
    }

    /// <summary>Normalized parameter (clamped to 0..1) to distance along the curve.</summary>
    public float ConvertNormalizedParameterToDistance(float param)
    {
        Refresh();
        return Clamp01(param) * length;
    }

    /// <summary>Point of the curve at the normalized parameter (clamped to 0..1).</summary>
    public Vector3 GetPositionOnSpline(float param)
    {
        Refresh();
        return PositionAt(param);
    }

    /// <summary>Unit direction of travel at the normalized parameter (clamped to 0..1).</summary>
    public Vector3 GetTangentToSpline(float param)
    {
        Refresh();
        return TangentAt(param);
    }

    /// <summary>Rotation looking along the tangent, with world up as up.</summary>
    public Quaternion GetOrientationOnSpline(float param)
    {
        Refresh();
        return Quaternion.LookRotation(TangentAt(param), Vector3.up);
    }

    /// <summary>
    /// Normalized parameter of the point of the curve closest to <paramref name="point"/>: samples the
    /// range start..end every <paramref name="step"/>, then <paramref name="iterations"/> times samples
    /// again around the best parameter with a step ten times smaller.
    /// </summary>
    public float GetClosestPointParam(Vector3 point, int iterations, float start, float end, float step)
    {
        Refresh();
        start = Clamp01(start);
        end = Clamp01(end);
        if (end < start) { float t = start; start = end; end = t; }
        if (!(step > 0f)) step = (end - start) / 100f;
        if (!(step > 0f)) return start;

        float best = start;
        float bestDist = SqrDistance(PositionAt(start), point);
        float lo = start, hi = end;
        for (int pass = 0; pass <= Math.Max(0, iterations); pass++)
        {
            int count = (int)Math.Ceiling((hi - lo) / step - 1e-4);
            for (int i = 0; i <= count; i++)
            {
                float p = Math.Min(lo + i * step, hi);
                float d = SqrDistance(PositionAt(p), point);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = p;
                }
            }
            lo = Math.Max(start, best - step);
            hi = Math.Min(end, best + step);
            step /= 10f;
        }
        return best;
    }

    // ---- caches -------------------------------------------------------------------------------

    // Re-reads the node list when the children changed (count, order, identity or their
    // SplineNode components).
    void RefreshNodes()
    {
        if (nodes == null) nodes = new List<SplineNode>();
        if (nodeChildren == null) nodeChildren = new List<Transform>();
        if (childNodes == null) childNodes = new List<SplineNode>();
        Transform t = transform;
        int count = t.childCount;
        bool same = count == nodeChildren.Count;
        for (int i = 0; same && i < count; i++)
        {
            Transform child = t.GetChild(i);
            same = (object)child == (object)nodeChildren[i]
                && (object)child.GetComponent<SplineNode>() == (object)childNodes[i]
                && (childNodes[i] == null) == ((object)childNodes[i] == null); // not destroyed
        }
        if (same) return;

        nodeChildren.Clear();
        childNodes.Clear();
        nodes.Clear();
        for (int i = 0; i < count; i++)
        {
            Transform child = t.GetChild(i);
            SplineNode node = child.GetComponent<SplineNode>();
            if (node == null) node = null; // a destroyed component counts as none
            nodeChildren.Add(child);
            childNodes.Add(node);
            if ((object)node != null) nodes.Add(node);
        }
        built = false;
    }

    // Rebuilds the arc-length table when the nodes or their positions changed.
    void Refresh()
    {
        RefreshNodes();
        int n = nodes.Count;
        bool same = built && points != null && points.Length == n;
        for (int i = 0; same && i < n; i++)
        {
            Vector3 p = nodes[i].Position;
            same = p.x == points[i].x && p.y == points[i].y && p.z == points[i].z;
        }
        if (same) return;

        points = new Vector3[n];
        for (int i = 0; i < n; i++) points[i] = nodes[i].Position;

        int segments = Math.Max(0, n - 1);
        cumulative = new float[segments * SamplesPerSegment + 1];
        cumulative[0] = 0f;
        if (segments > 0)
        {
            Vector3 prev = Evaluate(0f);
            for (int k = 1; k < cumulative.Length; k++)
            {
                Vector3 p = Evaluate((float)k / SamplesPerSegment);
                cumulative[k] = cumulative[k - 1] + (p - prev).magnitude;
                prev = p;
            }
        }
        length = cumulative[cumulative.Length - 1];
        built = true;
    }

    // ---- curve --------------------------------------------------------------------------------

    // Normalized (arc-length) parameter to curve parameter u in 0..segments.
    float CurveParameter(float param)
    {
        param = Clamp01(param);
        int last = cumulative.Length - 1;
        if (last <= 0) return 0f;
        if (length <= 0f) return last * param / SamplesPerSegment;
        float d = param * length;
        // Last table index whose cumulative length is <= d.
        int lo = 0, hi = last;
        while (hi - lo > 1)
        {
            int mid = (lo + hi) / 2;
            if (cumulative[mid] <= d) lo = mid; else hi = mid;
        }
        float span = cumulative[hi] - cumulative[lo];
        float f = span > 0f ? (d - cumulative[lo]) / span : 0f;
        return (lo + Mathf.Clamp(f, 0f, 1f)) / SamplesPerSegment;
    }

    Vector3 PositionAt(float param)
    {
        if (points.Length == 0) return transform.position;
        if (points.Length == 1) return points[0];
        return Evaluate(CurveParameter(param));
    }

    Vector3 TangentAt(float param)
    {
        if (points.Length < 2) return Vector3.forward;
        float u = CurveParameter(param);
        Vector3 d = Derivative(u);
        if (d.magnitude > 1e-6f) return d.normalized;
        // Degenerate spot (coincident nodes): look at the neighbouring curve.
        float segs = points.Length - 1;
        float h = 1f / SamplesPerSegment;
        Vector3 a = Evaluate(Math.Max(0f, u - h));
        Vector3 b = Evaluate(Math.Min(segs, u + h));
        Vector3 chord = b - a;
        if (chord.magnitude > 1e-6f) return chord.normalized;
        for (int i = 1; i < points.Length; i++)
        {
            chord = points[i] - points[0];
            if (chord.magnitude > 1e-6f) return chord.normalized;
        }
        return Vector3.forward;
    }

    // Segment index and local 0..1 parameter for curve parameter u in 0..segments.
    void Locate(float u, out int seg, out float t)
    {
        int segments = points.Length - 1;
        if (u <= 0f) { seg = 0; t = 0f; return; }
        if (u >= segments) { seg = segments - 1; t = 1f; return; }
        seg = Math.Min((int)Math.Floor(u), segments - 1);
        t = u - seg;
    }

    // Hermite tangents (per unit of local parameter) of segment seg, centripetal knots.
    void SegmentTangents(int seg, out Vector3 p1, out Vector3 p2, out Vector3 m1, out Vector3 m2)
    {
        int last = points.Length - 1;
        Vector3 p0 = points[Math.Max(0, seg - 1)];
        p1 = points[seg];
        p2 = points[seg + 1];
        Vector3 p3 = points[Math.Min(last, seg + 2)];

        float d0 = Mathf.Sqrt((p1 - p0).magnitude);
        float d1 = Mathf.Sqrt((p2 - p1).magnitude);
        float d2 = Mathf.Sqrt((p3 - p2).magnitude);

        if (d1 < 1e-6f)
        {
            // Two nodes at one place: the segment is that point.
            m1 = Vector3.zero;
            m2 = Vector3.zero;
            return;
        }
        Vector3 chord = p2 - p1;
        m1 = d0 < 1e-6f ? chord : chord + d1 * ((p1 - p0) * (1f / d0) - (p2 - p0) * (1f / (d0 + d1)));
        m2 = d2 < 1e-6f ? chord : chord + d1 * ((p3 - p2) * (1f / d2) - (p3 - p1) * (1f / (d1 + d2)));
    }

    Vector3 Evaluate(float u)
    {
        if (points.Length == 0) return transform.position;
        if (points.Length == 1) return points[0];
        int seg; float t;
        Locate(u, out seg, out t);
        Vector3 p1, p2, m1, m2;
        SegmentTangents(seg, out p1, out p2, out m1, out m2);
        float t2 = t * t, t3 = t2 * t;
        float h00 = 2f * t3 - 3f * t2 + 1f;
        float h10 = t3 - 2f * t2 + t;
        float h01 = -2f * t3 + 3f * t2;
        float h11 = t3 - t2;
        return h00 * p1 + h10 * m1 + h01 * p2 + h11 * m2;
    }

    Vector3 Derivative(float u)
    {
        int seg; float t;
        Locate(u, out seg, out t);
        Vector3 p1, p2, m1, m2;
        SegmentTangents(seg, out p1, out p2, out m1, out m2);
        float t2 = t * t;
        float d00 = 6f * t2 - 6f * t;
        float d10 = 3f * t2 - 4f * t + 1f;
        float d01 = -6f * t2 + 6f * t;
        float d11 = 3f * t2 - 2f * t;
        return d00 * p1 + d10 * m1 + d01 * p2 + d11 * m2;
    }

    static float Clamp01(float v)
    {
        if (float.IsNaN(v)) return 0f;
        return v < 0f ? 0f : (v > 1f ? 1f : v);
    }

    static float SqrDistance(Vector3 a, Vector3 b)
    {
        Vector3 d = a - b;
        return Vector3.Dot(d, d);
    }
}
