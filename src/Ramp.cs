/*
 * Only holds editor references to three spline objects; Start and Update are empty.
 */
using UnityEngine;

public class Ramp : MonoBehaviour {

    public GameObject splineRight;
    public GameObject spineMiddle;
    public GameObject splineLeft;

	void Start () {	
	}
		
	void Update () {
	}
}
