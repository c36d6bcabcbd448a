/*
 * Draws editor gizmos for a track piece's named child splines. Each spline's nodes are joined by
 * lines, and the last node gets a two-line arrowhead showing direction. The left, center and right
 * splines use red, green and blue.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackPiece : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void DrawArrow(List<SplineNode> nodes)
	{
		
		
		// The list needs at least two nodes, because the last node reads the one before it to find
		// its direction.
		for(int i = 0; i < nodes.Count; ++i)
		{
			if(i != nodes.Count - 1)
			{
				Gizmos.DrawLine(nodes[i].Position, nodes[i+1].Position);
			}
			else
			{
				//last node does the cool thing
				Vector3 dir = nodes[i].Position - nodes[i-1].Position;
				dir.Normalize();
				
				
				// Rotating the final unit direction by ±160° about world up gives two barbs of
				// length 1 pointing back from the end node.
				Quaternion quater = Quaternion.AngleAxis(160, Vector3.up);
				Quaternion quater2 = Quaternion.AngleAxis(-160, Vector3.up);
				
				
				Vector3 dirLeft = quater * dir;
				Vector3 dirRight = quater2 * dir;
				Gizmos.DrawLine(nodes[i].Position, nodes[i].Position + dirLeft);
				Gizmos.DrawLine(nodes[i].Position, nodes[i].Position + dirRight);
			}
		}
	}
	
	void DrawSpline(string name, Color col)
	{
		Transform spline = this.transform.FindChild(name);
		
		// A missing child is skipped, so a piece that has only some of these names still draws
		// without error.
		if(spline == null) return;
		
		Spline theSpline = spline.gameObject.GetComponent<Spline>();
		
		Gizmos.color = col;
		DrawArrow(theSpline.splineNodesArray);
		// The color is reset to white so later gizmo draws don't inherit this spline's color.
		Gizmos.color = Color.white;
	}
	
	void OnDrawGizmos()
	{
		DrawSpline("Spline", Color.white);
		DrawSpline("SplineL", Color.red);
		DrawSpline("SplineC", Color.green);
		DrawSpline("SplineR", Color.blue);
		
		DrawSpline("Spline2L", Color.white);
		DrawSpline("Spline2C", Color.white);
		DrawSpline("Spline2R", Color.white);
	}
}
