/*
 * Balance minigame for a grind. A needle moves along pathForNeedle as tiltFactor drifts, and the
 * player must keep it from tipping too far. EnableGame arms it with a drift speed set by the
 * player's difficulty and a random direction. UpdateGame advances the tilt by the dt it is given
 * and calls GrindFail once the tilt passes failValue. OnGUI draws the pad and, in button mode,
 * reads presses on the on-screen left and right buttons.
 */
using UnityEngine;

public class SkateMinigame : MonoBehaviour {
	# region public
	
	/// <summary>
	/// This hides the inherited Behaviour.enabled, so clearing it doesn't stop Unity calling OnGUI;
	/// OnGUI and UpdateGame check it themselves.
	/// </summary>
	public bool enabled;
	public bool tiltMode;
	public PlayerMove linkToPlayer;

	public Texture pad, padBackground, padButtonLeft, padButtonRight;
	
	public Vector2 virtualPosition, virtualButtonLPosition, virtualButtonRPosition, virtualPadposition;
	
	public float moveSpeed;
	/// <summary>
	/// Signed: the sign gives the drift direction and the magnitude is one of the difficulty
	/// speeds.
	/// </summary>
	private float driftSpeed;
	
	public float tiltFactor;
	
	//state machine
	int moveState;
	/// <summary>
	/// Seconds since the game was armed; drift starts only once this reaches gameDelay.
	/// </summary>
	float grindTime = 0f;
	
	public GUIStyle grindLabelStyle;
	
	private string message = string.Empty;
	private float messageTimer = 0.0f;
	
	public float scale = 1.0f;
	
	public float easyDriftSpeed =   .3f;

	public float mediumDriftSpeed = .5f;
	
	public float hardDriftSpeed =   .7f;

	public float failValue      =  .7f;

	public float gameDelay	    = .3f;
	
	//temp variable
	private Vector2 tsize;
	private Rect rect;
	private Vector2 tsizePadLR;
	private Rect rectL, rectR;
	private Vector2 tsizePad;
	private Rect rectPad;
	public Vector3[] pathForNeedle;
	
	/// <summary>
	/// Cleared on a press and set again on release, so a held button counts as one press.
	/// </summary>
	bool canPress = true; 
	
	#endregion

	# region unity default mehtods
	public float GetTilt(){
		return tiltFactor;
	}
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
	void Init(){
		// The background is centred on virtualPosition and sized the same way as GUIElement_Image.
		tsize = GUIStyleManager.Instance.imageStyle.CalcSize(new GUIContent(padBackground));
		tsize.x = (int)(tsize.x * scale * GlobalInformation.RefDim);
		tsize.y = (int)(tsize.y * scale * GlobalInformation.RefDim);
		rect = new Rect(Screen.width*virtualPosition.x, Screen.height*virtualPosition.y, tsize.x, tsize.y);
		rect.x-=tsize.x*0.5f;
		rect.y-=tsize.y*0.5f;
		
		tsizePadLR = GUIStyleManager.Instance.imageStyle.CalcSize(new GUIContent(padButtonLeft));
		tsizePadLR.x = (int)(tsizePadLR.x * scale * GlobalInformation.RefDim);
		tsizePadLR.y = (int)(tsizePadLR.y * scale * GlobalInformation.RefDim);
		// The side buttons are centred horizontally only; their y is the top edge.
		rectL = new Rect(Screen.width*virtualButtonLPosition.x, Screen.height*virtualButtonLPosition.y, tsizePadLR.x, tsizePadLR.y);
		rectR = new Rect(Screen.width*virtualButtonRPosition.x, Screen.height*virtualButtonRPosition.y, tsizePadLR.x, tsizePadLR.y);
		rectL.x-=tsizePadLR.x*0.5f;
		rectR.x-=tsizePadLR.x*0.5f;
		
		UpdateRectPad();
	}
	
	void UpdateRectPad(){
		// Path points are screen fractions, like the other positions, and the needle's place on
		// the path follows the tilt.
		Vector3 point = iTween.PointOnPath(pathForNeedle, Normalize());
		tsizePad = GUIStyleManager.Instance.imageStyle.CalcSize(new GUIContent(pad));
		tsizePad.x = (int)(tsizePad.x * scale * GlobalInformation.RefDim);
		tsizePad.y = (int)(tsizePad.y * scale * GlobalInformation.RefDim);
		rectPad = new Rect(Screen.width*point.x, Screen.height*point.y, tsizePad.x, tsizePad.y);
		rectPad.x-=tsizePad.x*0.5f;
		rectPad.y-=tsizePad.y*0.5f;
	}
	
	/// <summary>
	/// Draws the needle at steps of 0.1 along the whole path and overwrites rectPad; it uses
	/// GUI.DrawTexture, so it only works inside OnGUI.
	/// </summary>
	void UpdateDebug(){
		for(float time = 0; time<1; time+=0.1f){
			Vector3 point = iTween.PointOnPath(pathForNeedle, time);
			tsizePad = GUIStyleManager.Instance.imageStyle.CalcSize(new GUIContent(pad));
			tsizePad.x = (int)(tsizePad.x * scale * GlobalInformation.RefDim);
			tsizePad.y = (int)(tsizePad.y * scale * GlobalInformation.RefDim);
			rectPad = new Rect(Screen.width*point.x, Screen.height*point.y, tsizePad.x, tsizePad.y);
			rectPad.x-=tsizePad.x*0.5f;
			rectPad.y-=tsizePad.y*0.5f;
			GUI.DrawTexture(rectPad, pad);	
		}
	}
	
	
	/// <summary>
	/// Only disarms the game; tilt and timers are cleared by the next EnableGame call that changes
	/// the state.
	/// </summary>
	public void Reset()
	{
		enabled = false;
	}
	
	
	public void EnableGame(bool _e)
	{
		//only when its changed
		if(_e != enabled) //different
		{
			// Difficulty picks the drift speed and a random sign picks its direction; any other
			// difficulty value keeps the previous driftSpeed.
			switch(linkToPlayer.difficulty.Value)
			{
				case "easy":
					 driftSpeed = easyDriftSpeed * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
				break;

				case "medium":
					driftSpeed = mediumDriftSpeed * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
				break;

				case "hard":
					driftSpeed = hardDriftSpeed * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
				break;
			}
			
			// This runs on both arming and disarming, so each grind starts centred with its delay
			// timer at zero.
			tiltFactor =0;
			moveState =0;
			grindTime =0;

			enabled = _e;
		}
	}
	
	public void UpdateGame(float dt)
	{
		if(SkateGameManager.Instance.IsPaused())
			return;
		
		// The failure message timer keeps counting down even while the game is disarmed, and stops
		// at zero.
		if(messageTimer != 0f)
		{
			messageTimer -= dt;
			if(messageTimer < 0f)
				messageTimer = 0f;
		}
		
		if(!enabled)
			return;
		
		if(SkateGameManager.Instance.IsPaused())
			return;
		
		grindTime+=dt;
		
		// moveState 0 means drift only, after gameDelay. With easy drift 0.3, the default
		// failValue 0.7 is reached after about 2.3 seconds of drift, or 2.6 seconds after arming.
		// A moveState of ±1 moves at moveSpeed in that direction instead of drifting.
		if(moveState ==0)
		{
			if(grindTime>=gameDelay)
				tiltFactor += driftSpeed*dt;
		}
		else
		{
			//change dir
			tiltFactor += Mathf.Sign(moveState)*moveSpeed*dt;
		}
		
		// This method neither disarms the game nor resets the tilt, so it fires on every call
		// while the tilt stays past failValue and the game stays enabled.
		if(Mathf.Abs(tiltFactor) > failValue)
		{
			
			linkToPlayer.GrindFail();
			
			messageTimer = 3f;
			message = "Grind FAILED";
		}
	}
	
	void OnGUI(){
		if(SkateGameManager.Instance!=null && SkateGameManager.Instance.IsPaused())
			return;
		
		if(!enabled)
			return;
		
		UpdateRectPad();
		GUI.DrawTexture(rect, padBackground);
		
		if(!tiltMode) //button click mode
		{
			// moveState is cleared on every GUI pass, so a press has its lasting effect through
			// the driftSpeed it sets.
			moveState=0;
			GUI.DrawTexture(rectL, padButtonLeft);
			GUI.DrawTexture(rectR, padButtonRight);
			
			if(Input.GetMouseButton(0) && canPress){
				canPress = false;
								
				// Input.mousePosition measures y up from the bottom while GUI rects measure down
				// from the top, so y is flipped.
				Vector3 mPos = new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0);
				if(rectL.Contains(mPos))
				{
					moveState=-1;
					// Points the drift toward the pressed side at its current speed; for example,
					// driftSpeed 0.5 becomes -0.5 for the left button.
					driftSpeed = moveState * Mathf.Abs(driftSpeed);
				}
				if(rectR.Contains(mPos))
				{
					moveState=1;
					driftSpeed = moveState * Mathf.Abs(driftSpeed);
				}
			}else{
				if(Input.GetMouseButtonUp(0)){
					canPress = true;
				}
			}
		}
		
		// The needle is drawn last, over the background and the buttons.
		GUI.DrawTexture(rectPad, pad);
	}
	
	#endregion
	
	/// <summary>
	/// Example: tiltFactor -0.2 gives path parameter 0.3. Held within the path, whose ends a tilt
	/// of ±0.5 reaches before the grind fails at ±failValue.
	/// </summary>
	private float Normalize(){
		return Mathf.Clamp01(tiltFactor + 0.5f);
	}
}
