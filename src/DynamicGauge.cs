/*
 * Draws a red circular-sector mesh whose sweep follows a 0–1 value. SetValue passes the value to
 * Generate, which rounds it to one of 32 steps and rebuilds the mesh only when that step count
 * changes.
 */
using UnityEngine;

public class DynamicGauge : MonoBehaviour {

	protected Vector3[]		newVertices;
	protected Vector2[]		newUV;
	protected int[]			newTriangles;
	protected Mesh			mesh;
	protected int			oldSteps = -1;
	private float			percValue;
	
	void Generate(float percentage)
	{
		// The value is truncated to 32 steps, so 0.5 gives 16 triangles (a half circle) and any
		// value of 1 or more gives a full circle.
		int steps = (int)(percentage * 32);
		
		if(steps < 0) return;
		if(steps > 32) steps = 32;
		
		// oldSteps starts at -1, so the first call always builds the mesh. Later calls with the
		// same step count leave the mesh as it is.
		if(oldSteps == steps)
			return;
		
		oldSteps = steps;
		
		mesh.Clear();
		newVertices = new Vector3[steps+2];
		newUV = new Vector2[steps+2];
		newTriangles = new int[steps * 3];
		
		newVertices[0] = new Vector3(0,0,0);
		newUV[0] = new Vector2(0,0);
		
		for(int i=1; i<steps+2; ++i)
		{
			// Vertex i sits on the unit circle at (i-1)/32 of a full turn. The sine goes to x and
			// the cosine to y, so the sweep starts at (0,1) and turns toward +x.
			newVertices[i] = new Vector3(Mathf.Sin(((i-1) / 32.0f) * (Mathf.PI*2)), Mathf.Cos(((i-1) / 32.0f) * (Mathf.PI*2)), 0);
			newUV[i] = new Vector2(0,0.0f);
		}
		
		for(int i=0; i<steps; ++i)
		{
			newTriangles[(i * 3) + 0] = 0;
			newTriangles[(i * 3) + 1] = i+1;
			newTriangles[(i * 3) + 2] = i+2;
		}
		
		mesh.vertices = newVertices;
		mesh.uv = newUV;
		mesh.triangles = newTriangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
	}
	// Use this for initialization
	void Start () {
	
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
		
		Generate(0);
		
		renderer.material = new Material(Shader.Find("Diffuse"));
		GetComponent<MeshFilter>().renderer.material.mainTexture = null;
		renderer.material.SetColor("_Color",Color.red);
		
	}
	
	
	public void SetValue(float perc)
	{
		percValue = perc;
		Generate(perc);
	}
	
	
}
