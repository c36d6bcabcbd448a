using UnityEngine;

/// <summary>
/// Moves an obstacle spawned by an ObstacleGenerator, along a spline or in a straight line, and
/// removes it at the end of its run or after a racer crashes into it.
/// </summary>
public class ObstacleAI : MonoBehaviour
{
    public enum ObstacleMovement
    {
        FOLLOW_SPLINE,
        FOLLOW_LINE
    }

    public ObstacleMovement movementMode = ObstacleMovement.FOLLOW_SPLINE;
    public ObstacleGenerator parentGenerator;

    // FOLLOW_LINE: from v1 to v2, in world space
    public Vector3 v1;
    public Vector3 v2;

    // FOLLOW_SPLINE: position and endPosition are distances along spline
    public float position;
    public float endPosition;
    public float objectSpeed = 10.0f;
    public Spline spline;
    public Spline asideSpline;
    public int dir = -1;

    public GUIVariableBool ParticleEffectsOn;

    void Update()
    {
        if (SkateGameManager.Instance && SkateGameManager.Instance.IsPaused())
        {
            return;
        }

        float step = objectSpeed * Time.deltaTime;

        if (movementMode == ObstacleMovement.FOLLOW_SPLINE)
        {
            // Without a spline there is nothing to follow, so the obstacle stays where it is.
            if (spline == null)
                return;

            position = Mathf.MoveTowards(position, endPosition, step);
            Vector3 next = spline.GetPositionOnSpline(spline.ConvertDistanceToNormalizedParameter(position));

            // Keeps facing the way it moves, as the generator's LookAt did at the start.
            Vector3 moved = next - transform.position;
            if (moved.magnitude > 0.0001f)
                transform.rotation = Quaternion.LookRotation(moved);

            transform.position = next;

            if (position == endPosition)
                Finish();
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, v2, step);

            if (transform.position == v2)
                Finish();
        }
    }

    /// <summary>
    /// A racer crashed into it: it stops, can no longer be hit, and blinks before it is destroyed.
    /// The generator is told now, since this script no longer runs.
    /// </summary>
    public void Hit()
    {
        if (collider)
            collider.enabled = false;
        enabled = false;

        GameObject flick = new GameObject("flickerEffect");
        FlickerObject fo = flick.AddComponent<FlickerObject>();
        fo.target = gameObject;
        fo.destroy = true;

        if (parentGenerator != null)
            parentGenerator.NotifyDeletion(gameObject);
    }

    void Finish()
    {
        enabled = false;

        if (parentGenerator != null)
            parentGenerator.NotifyDeletion(gameObject);

        Destroy(gameObject);
    }
}
