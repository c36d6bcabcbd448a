using UnityEngine;

/// <summary>
/// Sits on the racer's character object, next to its Animation. The animation events of the
/// clips call its methods, which pass them on to the PlayerMove that set the delegates.
/// </summary>
public class TriggerGetHitEvent : MonoBehaviour
{
    public PlayerMove.GetHitAnimEvent TriggerEvent;
    public PlayerMove.GetLandAnimEvent LandEvent;

    /// <summary>
    /// Event on the hit frame of the Fight clips: the punch lands.
    /// </summary>
    public void TriggerGetHit()
    {
        if (TriggerEvent != null)
            TriggerEvent();
    }

    /// <summary>
    /// Event of the landing clip: the board touches the ground.
    /// </summary>
    public void TriggerGetLand()
    {
        if (LandEvent != null)
            LandEvent();
    }
}
