/*
 * Moves its object between local points v1 and v2 from rest, speeding up as it goes. At the end
 * loopOneWay puts it back at v1, loopTwoWay swaps the two ends, and with neither it stays at the
 * end. It freezes while the game manager reports a pause.
 */
using UnityEngine;

public class SimpleMovingAI : MonoBehaviour
{

    /********************************
	// SimpleMovingAI Script						//
	// This script is simple moves an obstacle  //
	// to destination v2							//
	/********************************/

    public Vector3 v1;
    public Vector3 v2;
    public bool loopOneWay = false;
    public bool loopTwoWay = true;
    public float Speed = 10.0f;

    protected Vector3 targetPos;
    protected Vector3 sourcePos;
    protected float fakeAccel = 0.0f;
    protected float distance = 0.0f;

    // Use this for initialization
    void Start()
    {
        this.transform.localPosition = v1;
        sourcePos = v1;
        targetPos = v2;
        // Starting at -Speed makes Speed + fakeAccel begin at 0 and rise by 1 unit per second, so
        // after 2 s it moves at 2 units/s whatever Speed is.
        fakeAccel = -Speed;
        distance = Vector3.Distance(v1, v2);
    }

    // Update is called once per frame
    void Update()
    {
        if (SkateGameManager.Instance != null && SkateGameManager.Instance.IsPaused())
        {
            return;
        }

        float step = Time.deltaTime;
        Vector3 pos = this.transform.localPosition;

        fakeAccel += step;

        Vector3 nextPos = Vector3.MoveTowards(pos, targetPos, (Speed + fakeAccel) * step);

        // Uses the position before this frame's step, so the frame after it arrives takes the
        // end-of-path branch.
        if (Vector3.Distance(sourcePos, pos) < distance)
        {
            // Move our position a step closer to the target.
            this.transform.localPosition = nextPos;
        }
        else
        {
            // Only the position goes back to v1; the ends and fakeAccel are kept, so later passes
            // start at the speed already reached.
            if (loopOneWay)
            {
                // Reset
                this.transform.localPosition = v1;
            }
            else
            {
                if (loopTwoWay)
                {
                    if (targetPos == v2)
                    {
                        targetPos = v1;
                        sourcePos = v2;
                        // Jumps to the new source, which is where it already stands, then the ramp
                        // below starts again from 0.
                        this.transform.localPosition = sourcePos;
                    }
                    else
                    {
                        targetPos = v2;
                        sourcePos = v1;
                        this.transform.localPosition = sourcePos;
                    }

                    //Reset counter
                    fakeAccel = -Speed;
                }
            }
        }
    }
}
