/*
 * Steps the child mesh's texture through the lap textures: Awake shows the initial texture, and
 * each ChangeTextures call moves lap 1 to 2, 2 to 3 and 3 to 4.
 */
using UnityEngine;

public class HalfPipe : MonoBehaviour
{
	
	public Texture lap1Tex;
	public Texture lap2Tex;
	public Texture lap3Tex;
	public Texture lap4Tex;
	public Texture initText;

	private short currentLap;
	
    private void Awake()
    {
		GetComponentInChildren<MeshRenderer>().material.mainTexture = initText;
    }
	
	public void ChangeTextures()
	{
		MeshRenderer mesh = GetComponentInChildren<MeshRenderer>();
		// Any other texture, such as the initial one or lap 4, is left as it is.
		if(mesh.material.mainTexture == lap1Tex)
			mesh.material.mainTexture = lap2Tex;
		else if(mesh.material.mainTexture == lap2Tex)
			mesh.material.mainTexture = lap3Tex;
		else if(mesh.material.mainTexture == lap3Tex)
			mesh.material.mainTexture = lap4Tex;
    }
}
