/*
 * Spawns and activates the skate manager prefab on Awake, but only in single-player mode.
 */
using UnityEngine;

public class SinglePlayerManager : MonoBehaviour {

    public GameObject skateManagerPrefab;

    private void Awake()
    {
        if (GlobalInformation.SinglePlayer)
        {
            GameObject manager = Instantiate(skateManagerPrefab) as GameObject;
            manager.SetActive(true);
        }
    }

    void Update ()
    {
	}
}
