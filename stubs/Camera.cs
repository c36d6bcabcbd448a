// Stand-in for the Unity engine (UnityEngine): Camera with a perspective projection. The camera looks
// along its transform's forward; the aspect is the screen's.
using System.Linq;

namespace UnityEngine {

public class Camera : Behaviour {
    public float fieldOfView { get; set; } = 60f;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000f;
    public float aspect { get { return (float)Screen.width / Screen.height; } }
    /// <summary>An orthographic camera sees orthographicSize world units from the centre to the top.</summary>
    public bool orthographic { get; set; }
    public float orthographicSize { get; set; } = 5f;

    /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
    public static Camera main {
        get {
            return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>())
                             .FirstOrDefault(c => c != null && c.enabled);
        }
    }

    public Matrix4x4 projectionMatrix { get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); } }
    /// <summary>World to camera space, which looks down -z as in OpenGL (scale left out).</summary>
    public Matrix4x4 worldToCameraMatrix {
        get {
            Matrix4x4 flip = Matrix4x4.identity; flip.m22 = -1f;
            return flip * Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, 1)).inverse;
        }
    }

    /// <summary>Viewport x, y from 0 to 1 across the view; z is the distance in front of the camera.</summary>
    public Vector3 WorldToViewportPoint(Vector3 position) {
        Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
        Vector3 ndc = orthographic ? new Vector3(view.x / (orthographicSize * aspect), view.y / orthographicSize, 0)
                                   : projectionMatrix.MultiplyPoint(view);
        return new Vector3((ndc.x + 1f) / 2f, (ndc.y + 1f) / 2f, -view.z);
    }

    /// <summary>The world point at screen pixel x, y and z in front of the camera.</summary>
    public Vector3 ScreenToWorldPoint(Vector3 position) {
        Matrix4x4 p = projectionMatrix;
        float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f, z = position.z;
        Vector3 view = orthographic ? new Vector3(x * orthographicSize * aspect, y * orthographicSize, -z) : new Vector3(x * z / p.m00, y * z / p.m11, -z);
        return worldToCameraMatrix.inverse.MultiplyPoint3x4(view);
    }
}
}
