/*
 * Scrolls the renderer's main texture offset each frame by speed units per second along x (dir 0),
 * y (dir 1) or both (dir 2); any other dir leaves it still.
 */
using UnityEngine;

public class AnimateTexture : MonoBehaviour 
{
    public float speed = 0.5f;
    public int dir = 1;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        Vector2 Off = renderer.material.mainTextureOffset;

        switch (dir)
        {
            case (0):
                Off.x -= Time.deltaTime * speed;
                break;
            case (1):
                Off.y -= Time.deltaTime * speed;
                break;
            case (2):
                Off.x -= Time.deltaTime * speed;
                Off.y -= Time.deltaTime * speed;
                break;
        }

        // Each axis snaps back to 0 on reaching -1, so -1.02 becomes 0 rather than -0.02.
        if (Off.x <= -1)
        {
            Off.x = 0;
        }

        if (Off.y <= -1)
        {
            Off.y = 0;
        }

        renderer.material.mainTextureOffset = Off;
	}
}
