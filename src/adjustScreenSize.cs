/*
 * Scales legacy GUIText and GUITexture elements once, at start, from design sizes to the actual
 * screen. After that it switches between portrait and landscape views to match device orientation
 * every frame. Portrait elements scale from pOrigW×pOrigH and landscape elements from
 * lOrigW×lOrigH. If either view is unassigned, every GUI element in the scene uses the portrait
 * factors.
 */
using UnityEngine;

public class adjustScreenSize : MonoBehaviour {
	public GameObject PortraitView;
	public GameObject LandscapeView;
	public float pOrigW = 353f;
	public float pOrigH = 530f;
	public float lOrigW = 795f; 
	public float lOrigH = 530f;
	public bool amPortrait=true;
	
  	private void ScaleToResolution()
    {
        Debug.Log("Screen size "  + Screen.width + " " + Screen.height);
		// Portrait factors divide the shorter screen side by pOrigW and the longer side by pOrigH,
		// whatever the current orientation. For example, a 706×1060 screen gives 706/353 = 2 and
		// 1060/530 = 2.
		float scaleH = (Screen.width<Screen.height)? Screen.width/pOrigW: Screen.height/pOrigW;
		float scaleV = (Screen.width<Screen.height)? Screen.height/pOrigH: Screen.width/pOrigH;
		Debug.Log("PScale "  + scaleH + " " + scaleV);

		if (PortraitView == null || LandscapeView == null) {
			// FindObjectsOfType returns only active objects. Elements that are inactive at start
			// are not scaled.
			foreach ( GUIText gt in FindObjectsOfType<GUIText>())
			{
				Vector2 offset = gt.pixelOffset;
				int fontSize = gt.fontSize;
				gt.pixelOffset = new Vector2(offset.x  * scaleH, offset.y * scaleV);
				// Font size follows only the horizontal factor and is truncated, so 15 × 1.5 =
				// 22.5 becomes 22.
				gt.fontSize = (int)(fontSize * scaleH);
			}
	
			foreach ( GUITexture gt in FindObjectsOfType<GUITexture>())
			{
				Rect inset = gt.pixelInset;
				inset.x = inset.x * scaleH;
				inset.y = inset.y * scaleV;
				inset.width = inset.width * scaleH;
				inset.height = inset.height * scaleV;
				gt.pixelInset = inset;
			}
		} else {
			// GetComponentsInChildren without includeInactive skips inactive children. Scaling
			// runs before Start toggles the views, so each view's elements are scaled only if they
			// are active at that moment.
			foreach ( GUIText gt in PortraitView.GetComponentsInChildren<GUIText>())
			{
				Vector2 offset = gt.pixelOffset;
				int fontSize = gt.fontSize;
				gt.pixelOffset = new Vector2(offset.x  * scaleH, offset.y * scaleV);
				gt.fontSize = (int)(fontSize * scaleH);
			}
	
			foreach ( GUITexture gt in PortraitView.GetComponentsInChildren<GUITexture>())
			{
				Rect inset = gt.pixelInset;
				inset.x = inset.x * scaleH;
				inset.y = inset.y * scaleV;
				inset.width = inset.width * scaleH;
				inset.height = inset.height * scaleV;
				gt.pixelInset = inset;
			}		
			// Landscape factors divide the longer side by lOrigW and the shorter side by lOrigH.
			// For example, 1590×1060 gives 1590/795 = 2 and 1060/530 = 2.
			scaleH = (Screen.width>Screen.height)? Screen.width/lOrigW: Screen.height/lOrigW;
			scaleV = (Screen.width>Screen.height)? Screen.height/lOrigH:Screen.width/lOrigH;
			Debug.Log("LScale "  + scaleH + " " + scaleV);
			foreach ( GUIText gt in LandscapeView.GetComponentsInChildren<GUIText>())
			{
				Vector2 offset = gt.pixelOffset;
				int fontSize = gt.fontSize;
				gt.pixelOffset = new Vector2(offset.x  * scaleH, offset.y * scaleV);
				gt.fontSize = (int)(fontSize * scaleH);
			}
	
			foreach ( GUITexture gt in LandscapeView.GetComponentsInChildren<GUITexture>())
			{
				Rect inset = gt.pixelInset;
				inset.x = inset.x * scaleH;
				inset.y = inset.y * scaleV;
				inset.width = inset.width * scaleH;
				inset.height = inset.height * scaleV;
				gt.pixelInset = inset;
			}
	
		}
    }
	void Start() {
        ScaleToResolution();
		// An Unknown orientation at start picks landscape. Any other reading, including face up or
		// down, keeps the portrait default. Both views must be assigned here, even though scaling
		// can run without them.
		if(Input.deviceOrientation == DeviceOrientation.Unknown) {
			LandscapeView.SetActive(true);
			PortraitView.SetActive(false);
			amPortrait=false;
		} else {
			LandscapeView.SetActive(false);
			PortraitView.SetActive(true);		
		}
	}
	void Update() {
		// Only landscape and portrait readings change the view. Unknown, face up and face down
		// keep the current one. The amPortrait check limits SetActive calls to actual changes.
		switch(Input.deviceOrientation) {
			case DeviceOrientation.Unknown: 
				break;
			case DeviceOrientation.LandscapeLeft	:
			case DeviceOrientation.LandscapeRight	:
				if(amPortrait) {
					LandscapeView.SetActive(true);
					PortraitView.SetActive(false);
					amPortrait=false;
				}
				break;
			case DeviceOrientation.Portrait	:
			case DeviceOrientation.PortraitUpsideDown	:
				if(!amPortrait) {
					LandscapeView.SetActive(false);
					PortraitView.SetActive(true);
					amPortrait=true;
				}
				break;
			default:
				break;
		} 		
		
	}
}
