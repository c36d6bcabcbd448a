/*
 * Holds three parallel lane splines for a track. Awake derives missing left and right splines from
 * the center spline's name and warns about any still missing. GetClosestSplineToPos picks the lane
 * nearest a point.
 */
using UnityEngine;

public class Track : MonoBehaviour {

	//the spline that carries this track
	public Spline mainTrackLeft = null;
	public Spline mainTrackCenter = null;
	public Spline mainTrackRight = null;
	
	public bool inverted = false;
	void Awake() 
	{
		// Runs only when just the center is set. Its name minus the last character, plus L or R,
		// names the siblings; for example, SplineC gives SplineL and SplineR.
		if(mainTrackCenter != null && mainTrackLeft == null && mainTrackRight == null)
		{
			string nameBase = mainTrackCenter.name;
			
			nameBase = nameBase.Substring(0, nameBase.Length - 1);
			
			string leftName = nameBase  + "L"; 
			string rightName = nameBase + "R"; 
			
			// Both sibling names must exist in the scene, since GetComponent is called directly on
			// the result of GameObject.Find. When inverted, the left and right lanes are swapped.
			if(!inverted)
			{
				mainTrackLeft = GameObject.Find(leftName).GetComponent<Spline>();
				mainTrackRight = GameObject.Find(rightName).GetComponent<Spline>();
			}
			else
			{
				mainTrackLeft = GameObject.Find(rightName).GetComponent<Spline>();
				mainTrackRight = GameObject.Find(leftName).GetComponent<Spline>();
			}
		}
		
		if(mainTrackLeft == null)
		{
			Debug.LogWarning(gameObject.name + " missing curve LEFT");	
		}
		
		if(mainTrackCenter == null)
		{
			Debug.LogWarning(gameObject.name + " missing curve CENTER");	
		}
		
		if(mainTrackRight == null)
		{
			Debug.LogWarning(gameObject.name + " missing curve RIGHT");	
		}
		
	}
	
	/// <summary>
	/// Compares by reference against all three slots. A null argument returns true whenever any
	/// slot is unset.
	/// </summary>
	public bool DoesTrackContainSpline(Spline toCheck)
	{
		if(mainTrackLeft != toCheck && mainTrackRight != toCheck && mainTrackCenter != toCheck)
			return false;
		
		return true;
	}
	
	public Spline GetClosestSplineToPos(Vector3 pos)
	{
		
		// Each distance is measured from pos to the point that GetClosestPointParam returns on
		// that spline. All three splines must be assigned.
		float distLeft   = Vector3.Distance(mainTrackLeft.GetPositionOnSpline( mainTrackLeft.GetClosestPointParam(pos, 5, 0, 1, 0.01f) ), pos);
		float distRight  = Vector3.Distance(mainTrackRight.GetPositionOnSpline( mainTrackRight.GetClosestPointParam(pos, 5, 0, 1, 0.01f) ), pos);
		float distCenter = Vector3.Distance(mainTrackCenter.GetPositionOnSpline( mainTrackCenter.GetClosestPointParam(pos, 5, 0, 1, 0.01f) ), pos);
		
		// Ties go to left first, then right, then center. For example, left 2, right 2, center 3
		// returns left.
		if( distLeft <= distRight) 
		{ 
			if(distLeft <= distCenter)
				return mainTrackLeft;
			else
				return mainTrackCenter;
		}
		else
		{
			if(distRight <= distCenter)
				return mainTrackRight;
			else
				return mainTrackCenter;
		}	
	}
}
