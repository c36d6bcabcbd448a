/*
 * Moves the object once at start to a screen point given as fractions of screen width and height,
 * keeping its own depth, then multiplies its scale by scale.
 */
using UnityEngine;

public class Aligner : MonoBehaviour {

	public Vector2			position;
	public float			scale;
	public Camera			cam;
	// Use this for initialization
	void Start () {
		
		Vector3 worlPos = new Vector3(cam.ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, 0)).x,
										cam.ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, 0)).y,
										transform.position.z);
		
		transform.position = worlPos;

		transform.localScale = (transform.localScale * scale);
	}
}
