/*
 * Moves an obstacle from v1 toward v2, either straight or, when fakeGravity is non-zero, across x
 * and z while bouncing on a simulated vertical speed, with an optional shadow at v2 that shrinks
 * as it nears. At the end it either loops to v1 or waits timeToReset seconds and hides itself
 * through Reset. Hit switches it off and starts flicker effects, and touching an Obstacle-tagged
 * collider makes it stuck, after which Update only counts toward Reset. Nothing moves while the
 * game is paused.
 */
using UnityEngine;

public class SimpleObstacleAI : MonoBehaviour
{
    /********************************
    // SimpleObstacleAI Script						//
    // This script is simple moves an obstacle  //
    // to destination v2							//
    /********************************/

    public Vector3 v1;
    public Vector3 v2;
    public float bounceFloor;
    public float bounceForce;
    public bool loop = true;
    public float objectSpeed = 10.0f;
    public float fakeGravity = 10.0f;
    public GameObject Shadow = null;

    /// <summary>
    /// Set by Hit and cleared by Reset.
    /// </summary>
    protected bool hit = false;
    /// <summary>
    /// Path length used to detect arrival: x and z distance when bouncing, full 3D distance
    /// otherwise.
    /// </summary>
    protected float movDistance = 0.0f;
    protected float counterToReset = 0.0f;
    protected bool stuck = false;

    protected float speed = 5.0f;

    /// <summary>
    /// Vertical speed factor, multiplied by objectSpeed when applied; set to bounceForce at each
    /// launch.
    /// </summary>
    protected float bounceSpeed = -1f;

    protected float timeToReset = 3f;
    // Use this for initialization
    void Start()
    {
        if (fakeGravity != 0f)
        {
            // Bouncing measures only x and z, since height changes on its own; v1 (0,5,0) and v2
            // (3,0,4) give 5.
            movDistance = Vector2.Distance(new Vector2(v1.x, v1.z), new Vector2(v2.x, v2.z));
            bounceSpeed = bounceForce;
        }
        else
            movDistance = Vector3.Distance(v1, v2);
        if (Shadow != null)
        {
            Shadow.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (SkateGameManager.Instance.IsPaused())
        {
            return;
        }

        float step = Time.deltaTime;

        if (stuck)
        {
            // While stuck it does not move; it only counts up until Reset.
            counterToReset += step;
            if (counterToReset > timeToReset)
            {
                Reset();
            }
            return;
        }

        Vector3 pos = this.transform.position;

        Vector3 nextPos;

        float Height = 0.0f;
        if (fakeGravity != 0f)
        {
            // Moving at v2's height keeps MoveTowards to x and z; pos then gets v1's height so the
            // distance below is also horizontal.
            pos.y = v2.y;
            nextPos = Vector3.MoveTowards(pos, v2, objectSpeed * step);
            pos.y = v1.y;

            // e.g. y 2, bounceSpeed 1, objectSpeed 10 and step 0.1 give Height 3, and fakeGravity
            // 10 then drops bounceSpeed to 0.
            Height = this.transform.position.y + bounceSpeed * objectSpeed * step;
            bounceSpeed -= fakeGravity * Time.deltaTime;

            // Update the new position based on the Height.
            nextPos.y = Height;
            // Falling 0.1 below bounceFloor relaunches with bounceForce and skips this frame's
            // move, so the object keeps its last position for that frame.
            if (Height <= bounceFloor - 0.1)
            {
                bounceSpeed = bounceForce;
                return;
            }
        }
        else
        {
            nextPos = Vector3.MoveTowards(pos, v2, objectSpeed * step);
        }

        float distance = Vector3.Distance(pos, v1);

        // Moves only while it is closer to v1 than movDistance.
        if (distance < movDistance)
        {
            this.transform.position = nextPos;

            if (Shadow != null)
            {
                Shadow.SetActive(true);
                Shadow.transform.position = v2;
                // k goes from 0 at v1 to 1 at the end, so the shadow shrinks from scale 2 to 1;
                // halfway it is 1.5.
                float k = 1f - distance / movDistance;

                Shadow.transform.localScale = new Vector3(2.0f - k, 2.0f - k, 2.0f - k);
            }
        }
        else
        {
            if (loop)
            {
                // Reset
                this.transform.position = v1;
                // The bounce starts again from bounceForce at v1.
                bounceSpeed = bounceForce;
            }
            else
            {
                // With loop off it rests at the end until the timer passes timeToReset.
                counterToReset += step;
                if (counterToReset > timeToReset)
                {
                    Reset();
                }
            }
        }
    }

    /// <summary>
    /// Restores the start state and turns the collider and script back on, then deactivates the
    /// GameObject, so the obstacle stays hidden until something activates it again.
    /// </summary>
    public void Reset()
    {
        counterToReset = 0.0f;
        hit = false;
        this.transform.position = v1;
        collider.enabled = true;
        enabled = true;

        gameObject.SetActive(false);

        stuck = false;

        if (Shadow != null)
        {
            Shadow.gameObject.SetActive(false);
        }
    }

    public void FinishHit()
    {
        Reset();
    }

    /// <summary>
    /// Turns off the collider and Update, hides the shadow if there is one, and starts one flicker
    /// effect on it and one on this object; it does not call Reset.
    /// </summary>
    public void Hit()
    {
        hit = true;
        this.collider.enabled = false;
        this.enabled = false;

        GameObject flick;
        FlickerObject fo;

        if (Shadow != null)
        {
            Shadow.gameObject.SetActive(false);
            flick = new GameObject("flickerEffect");
            fo = flick.AddComponent<FlickerObject>();
            fo.target = Shadow;
        }

        flick = new GameObject("flickerEffect");
        fo = flick.AddComponent<FlickerObject>();
        fo.target = gameObject;
    }

    public void HitObstacle()
    {
        // The expression is always -3, so a stuck obstacle waits 3 s plus timeToReset before
        // Reset; with timeToReset 3 that is 6 s.
        counterToReset = (timeToReset + (3f - timeToReset)) * -1f;
        stuck = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // Each contact with an Obstacle-tagged collider starts the stuck wait again, even when the
        // obstacle is already stuck.
        if (other.collider.CompareTag("Obstacle"))
        {
            HitObstacle();
        }
    }
}
