using UnityEngine;

/// <summary>
/// Each frame, places go at perc along the spline and faces it along the tangent. It stays idle
/// until both references are set.
/// </summary>
public class SplineTester : MonoBehaviour {

	public Spline		spline;
	public GameObject	go;
	
	public float		perc;
		
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(go == null)
			return;
		
		if(spline == null)
			return;
		
		go.transform.position = spline.GetPositionOnSpline(perc);
		
		go.transform.rotation = Quaternion.LookRotation(spline.GetTangentToSpline(perc));
		
	}
}
