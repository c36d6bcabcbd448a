/*
 * When a collider carrying a PlayerMove enters this trigger, activates objectToActivate: at once
 * when ManualActivation is off, otherwise only while the player's dropObstacles flag is set.
 */
using UnityEngine;

public class ActivateObjectOnTime : MonoBehaviour
{
    public GameObject objectToActivate;
    public bool ManualActivation = true;

    void OnTriggerEnter(Collider other)
    {
        if (objectToActivate == null)
        {
            return;
        }

        PlayerMove player = other.GetComponent<PlayerMove>();

        if (player != null)
        {
            if (!ManualActivation)
            {
                objectToActivate.SetActive(true);
            }
            else
            {
                if (player.dropObstacles == true)
                {
                    objectToActivate.SetActive(true);
                    // Clearing the flag means each time it is set it arms one activation, however
                    // many such triggers the player crosses.
                    player.dropObstacles = false;
                }
            }
        }
    }
}
