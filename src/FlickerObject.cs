using UnityEngine;

/// <summary>
/// Lives on its own empty object. Blinks the target's renderers every maxTime seconds for duration
/// seconds. Then it destroys the target (destroy) or leaves it shown and sends it "FinishHit", and
/// removes itself.
/// </summary>
public class FlickerObject : MonoBehaviour
{
    public GameObject target;
    /// <summary>
    /// Total blinking time in seconds.
    /// </summary>
    public float duration = 1.0f;
    /// <summary>
    /// Seconds between two switches of the renderers.
    /// </summary>
    public float maxTime = 0.1f;
    public bool destroy = false;

    private float time = 0.0f;
    private float blinkTime = 0.0f;
    private bool shown = true;

    void Update()
    {
        // The target may go before the flicker ends, e.g. an obstacle that reached its end.
        if (!target)
        {
            Destroy(gameObject);
            return;
        }

        // Time.deltaTime is 0 while the game is paused, so the blinking holds too.
        time += Time.deltaTime;
        blinkTime += Time.deltaTime;

        if (time >= duration)
        {
            if (destroy)
            {
                Destroy(target);
            }
            else
            {
                SetShown(true);
                // Lets the target end its hit state, e.g. SimpleObstacleAI.FinishHit resets it.
                target.SendMessage("FinishHit", SendMessageOptions.DontRequireReceiver);
            }
            Destroy(gameObject);
            return;
        }

        if (blinkTime >= maxTime)
        {
            blinkTime = 0.0f;
            SetShown(!shown);
        }
    }

    void SetShown(bool show)
    {
        shown = show;
        foreach (Renderer r in target.GetComponentsInChildren<Renderer>())
            r.enabled = show;
    }
}
