/*
 * At start, replaces every instanced copy of fromMat on each target's renderer with toMat,
 * matching by the " (Instance)" name Unity gives material instances.
 */
using UnityEngine;

public class MaterialSelector : MonoBehaviour {

	public GameObject[] targets;
	public Material		fromMat;
	public Material		toMat;
	// Use this for initialization
	void Start () {
		foreach(GameObject go in targets)
		{
			Material[] mat = go.renderer.materials;
			for(int i=0; i<mat.Length; ++i)
			{
				if(mat[i].name == fromMat.name + " (Instance)")
					mat[i] = toMat;
			}
			
			go.renderer.materials = mat;
		}
	}
	
}
