// Stand-in for the Unity engine (UnityEngine): Camera. Declared here; the projection is filled in
// with the race.
namespace UnityEngine {

public class Camera : Behaviour {
    public float fieldOfView { get; set; } = 60f;
    public static Camera main { get { return null; } }
    public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    public Vector3 WorldToViewportPoint(Vector3 position) { return position; }
}
}
