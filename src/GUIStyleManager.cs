/*
 * Lazily found or created singleton for shared GUI styles. Instance first searches the scene and
 * otherwise instantiates the GUIStyleManager prefab from Resources. Start scales every style's
 * font by RefDim and builds the padding-free style used for images.
 */
using UnityEngine;

public class GUIStyleManager : MonoBehaviour {
	public static string path = "GUIStyleManager";
	
	private static GUIStyleManager _instance;	
	public static GUIStyleManager Instance {
		get{
			if(!_instance) {
				_instance = FindObjectOfType(typeof(GUIStyleManager)) as GUIStyleManager;
				if (!_instance)
				{
					GameObject manager = Instantiate(Resources.Load<GameObject>(path)) as GameObject;
					manager.name = "GUIStyleManager";
					_instance = manager.GetComponent<GUIStyleManager>();
				}
			}
			return _instance;
		}
	}
	
	public GUIStyle[] styles;
	public GUIStyle imageStyle;
	
	void Start () {
		for(int i=0;i<styles.Length;i++){
			styles[i].fontSize = (int)(styles[i].fontSize * GlobalInformation.RefDim);
		}
		imageStyle = new GUIStyle();
		imageStyle.padding = new RectOffset(0,0,0,0);
	}
	
	public GUIStyle GetStyle(string name){
		for(int i=0;i<styles.Length;i++){
			if(styles[i].name == name)
				return styles[i];
		}
		// Unknown names fall back to the first style, so styles needs at least one entry.
		return styles[0];
	}
}
