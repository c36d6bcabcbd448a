/*
 * Drives a player-controlled snowboard. Update reads keyboard or touch input into the shared
 * BoardStatus component (brake, crouch through isUp, tricks, smoothed steering) and runs the
 * intro, ending, pause and fade state. FixedUpdate then moves the board in one of two ways: along
 * a grind spline, or over the ground found by two downward raycasts. Those raycasts set slope
 * acceleration, board orientation, steering and fall checks. Collision and trigger callbacks only
 * set flags (fall, noOvertake, canGrind, grindEndArea) that the next FixedUpdate reads. A fall or
 * a long stop ends in fallEnded, which resets the board, and OnGUI draws the debug panel, the logo
 * and a black fade overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Guarantees a BoardStatus on the same object, so the GetComponent call in Start never returns
/// null.
/// </summary>
[RequireComponent(typeof(BoardStatus))]
public class BoardSimulator : MonoBehaviour
{
	public bool enableOpenNI = true;
	/// <summary>
	/// When true, OnGUI draws the debug panel.
	/// </summary>
	public static bool DebugInfoSceen = true;
	
	/// <summary>
	/// Multiplies the slope term when the rider is upright. crouchAccelFactor replaces it while
	/// crouched (isUp false).
	/// </summary>
	public float accelFactor = 0.2f;
	public float crouchAccelFactor = 0.3f;
	/// <summary>
	/// Subtracted once per fixed step while braking. It is also subtracted when the rider is
	/// upright and above maxSpeed.
	/// </summary>
	public float brakeFactor = 0.5f;
	/// <summary>
	/// Below this speed the board counts as stopped for the respawn timer. Steering is also scaled
	/// down while braking below it.
	/// </summary>
	public float zeroSpeed = 2.5f;
	/// <summary>
	/// Floor for speed while grinding. It is also the speed needed to keep the stored flight
	/// heading while airborne.
	/// </summary>
	public float minSpeed = 5f;
	public float maxSpeed = 15f;
	public float crouchMaxSpeed = 20f;
	/// <summary>
	/// Degrees of yaw per fixed step for each unit of steer left after steerTolerance is removed.
	/// Example: inputHoriz 0.7 gives (0.7 - 0.2) * 1.5 = 0.75 degrees.
	/// </summary>
	public float rotateSpeed = 1.5f;
	public float steerTolerance = 0.2f;
	public float jumpStrenght = 0.5f;
	
	public float playerOffsetY = 0.1f;
	
	public float brakeRotSpeed = 5f;
	public float trickRotSpeed = 6f;
	
	/// <summary>
	/// A trick2 started below this ground distance gets no rotation direction.
	/// </summary>
	public float TrickRotateMinHeight = 1f;
	/// <summary>
	/// A grounded board falls when trickAngle lies strictly between 60 and 120, or between -120 and
	/// -60.
	/// </summary>
	public float TrickFallAngle = 60f;
	
	/// <summary>
	/// A trick3 started below this ground distance is cancelled at once.
	/// </summary>
	public float LoopRotateMinHeight = 1f;
	/// <summary>
	/// A grounded board falls when loopAngle goes beyond plus or minus this value.
	/// </summary>
	public float LoopFallAngle = 45f;

	/// <summary>
	/// Speed lost per fixed step while grinding, down to minSpeed.
	/// </summary>
	public float GrindBrakeFactor = 0.3f;
	/// <summary>
	/// Scales grindOfsX into a sideways offset along transform.right on the spline.
	/// </summary>
	public float GrindMaxDrift = 0.5f;
	/// <summary>
	/// Rate at which grindOfsX drifts away from zero when no grind button is held.
	/// </summary>
	public float GrindDriftSpeed = 0.5f;
	public float GrindAdjustSpeed = 1f;

	/// <summary>
	/// Speed multiplier applied on touching down after more than 0.1 s in the air.
	/// </summary>
	public float afterLandingSpeedFactor = 0.8f;
	/// <summary>
	/// Wall contact below this speed only sets noOvertake. At or above it, contact makes the rider
	/// fall unless grinding.
	/// </summary>
	public float wallFallSpeed = 15f;

	/// <summary>
	/// Seconds spent nearly stopped before ManageRespawn resets the board.
	/// </summary>
	public float stoppedRespawnTime = 4f;
	
	/// <summary>
	/// On the first unpaused fixed step, this makes FixedUpdate set status.posChanged.
	/// </summary>
	bool justStarted = true;
	
	/// <summary>
	/// The two ground rays start this far ahead of and behind the board position.
	/// </summary>
	const float BoardHalfLen = 0.5f; // board from user pos + BoardHalfLen
	
	/// <summary>
	/// Ground raycasts ignore layers 8, 9 and 10.
	/// </summary>
	const int layerMask = ~((1<<8) | (1<<9) | (1<<10)); // ignore layers 8 to 10
	
	/// <summary>
	/// Length of each fade in seconds. fadeDelay counts down from this value.
	/// </summary>
	float FADE_TIME = 1.0f;
	
	/// <summary>
	/// Static, so every instance uses the same choice. When set, the touch pad value comes from
	/// StrafeDetector.tilt instead of the pad button.
	/// </summary>
	public static bool tiltMode = false;
	/// <summary>
	/// Input sources are checked in order: enableXtr first, then enableTouch, otherwise the
	/// keyboard.
	/// </summary>
	public bool enableXtr = false;
	public bool enableTouch = false;
	
	public bool debugStop = false;

	public Texture2D Logo;
	
	private float torsoY = 0f;
	
	bool brakeL = false; // input
	bool brakeR = false;
	
	bool specialL = false;
	bool specialR = false;

	MonoBehaviour radarView;
	MonoBehaviour calibrationMsg;
	/// <summary>
	/// While positive, Update enables radarView and returns before any other input or pause
	/// handling.
	/// </summary>
	float radarWait = 0f;
	bool pauseRec = false;
	
	/// <summary>
	/// Reference resolution used to scale the logo to the current screen size.
	/// </summary>
	const float RefDimX = 1280;
	const float RefDimY = 960;

	float respawnTimer = 0f;
	/// <summary>
	/// When Update sees this set, it starts a fade-out, sets fallEnded and schedules a fade-in.
	/// </summary>
	bool wantRespawn = false;
	
	TouchManager touchMan = null;
	TouchManager.MenuManagerItem pauseButt = null;
	TouchManager.MenuManagerItem padButt = null;
	
	TouchManager.MenuManagerItem grindSxButt = null;
	TouchManager.MenuManagerItem grindDxButt = null;
	TouchManager.MenuManagerItem grindBg = null;
	TouchManager.MenuManagerItem grindCursor = null;
	List<TouchManager.MenuManagerItem> grindArrows = null;

	TouchManager.MenuManagerItem boostButt = null;

	/// <summary>
	/// Steering input smoothed by averaging with the previous value on each Update. Example: from 0
	/// with a steady 1, the value goes 0.5, 0.75, 0.875.
	/// </summary>
	float inputHoriz = 0f;
	
	/// <summary>
	/// Set while inside a Grind trigger. FixedUpdate turns it into status.grind.
	/// </summary>
	bool canGrind = false;
	/// <summary>
	/// Distance travelled along grindSpline. FixedUpdate converts it to a normalized parameter.
	/// </summary>
	float grindPos = 0f;
	/// <summary>
	/// Time since the current grind began. It drives the 0.3 s blend onto the spline.
	/// </summary>
	float grindTime = 0f;
	Spline grindSpline=null;
	/// <summary>
	/// Sideways grind balance. It drifts away from zero unless corrected, and a magnitude above 1
	/// means a fall.
	/// </summary>
	float grindOfsX = 0f;
	/// <summary>
	/// True while inside an EndGrind trigger. There the grind buttons take swipes instead of
	/// steering the balance.
	/// </summary>
	bool grindEndArea = false;
	
	/// <summary>
	/// When swipes up on both buttons are recorded in the end area, the grind can finish without a
	/// fall.
	/// </summary>
	bool swipedSx = false;
	bool swipedDx = false;
	
	/// <summary>
	/// Seconds spent airborne. It is reset on landing and whenever grinding.
	/// </summary>
	float jumpTime = 0;

	/// <summary>
	/// Set by slow wall contact. The next unpaused FixedUpdate skips all motion and clears it, and
	/// Update ignores input while it is set.
	/// </summary>
	bool noOvertake = false;
	
	Vector3 prevPosition;
	Vector3 prevPrevPosition;

	/// <summary>
	/// Heading stored while grounded. The airborne board keeps its horizontal direction from it.
	/// </summary>
	Vector3 flyDirection;

	BoardStatus status;

	GameObject ReplayCamera = null;

	ParticleSystem fallingSnow = null;

	GameObject hud = null;
	
	int timeScore;
	int totalScore;

	GameObject VisibleObj;
	GameObject MainCam;
	
	GameObject IntroObj;
	bool introStarted = false;
	/// <summary>
	/// Intro countdown. It runs only after waitIntro is cleared by player input.
	/// </summary>
	float introDelay = 0f;
	bool waitIntro = false;

	GameObject EndingObj;
	float startEnding = 0f;
	bool endingStarted = false;
	bool waitEnding = false;
	
	/// <summary>
	/// Pause requested by the player. paused is rebuilt from it and other states on each Update.
	/// </summary>
	bool pauseGame = false;
	public static bool paused = false;
	public static bool pauseCam = true;
	
	float brakeWait = 0f;
	float fallDelay = 0f;
	
	float curAlphaFade = 0f;
	float fadeDelay = 0f;
	bool fadein = false;
	bool fadeout = false;
	Texture2D blackTex = null;
	GUIStyle style = null;
	GUIStyle blackStyle = null;

	/// <summary>
	/// Number of Updates, counted only while no fade-out runs, before a fade-in starts. Example: 2
	/// starts the fade-in on the second such Update.
	/// </summary>
	int wantFadein = 0;

	/// <summary>
	/// Frame-rate statistics gathered during the intro. The first three frames are skipped.
	/// </summary>
	float fpsAccum = 0f;
	float fpsMin = 10000f;
	float fpsMax = 0f;
	int fpsFrames = 0;
	
	/// <summary>
	/// Resets all per-run state, so a restart begins on a black screen that fades in over
	/// FADE_TIME. It also finds the TouchManager and its items and subscribes to its missed-touch
	/// events.
	/// </summary>
	void Start () 
	{
		fpsAccum = 0f;
		fpsMin = 10000f;
		fpsMax = 0f;
		fpsFrames = 0;
		
		status = (BoardStatus)GetComponent(typeof(BoardStatus));

		touchMan = FindObjectOfType(typeof(TouchManager)) as TouchManager;
		
		if (touchMan != null) {
			pauseButt = touchMan.GetItemById(TouchManager.ItemId.BUTTON_PAUSE);
			padButt = touchMan.GetItemById(TouchManager.ItemId.BUTTON_PAD);
		
			grindSxButt = touchMan.GetItemById(TouchManager.ItemId.BUTTON_GRIND_SX);
			grindDxButt = touchMan.GetItemById(TouchManager.ItemId.BUTTON_GRIND_DX);
			grindBg = touchMan.GetItemById(TouchManager.ItemId.GRIND_QUADRANT);
			grindCursor = touchMan.GetItemById(TouchManager.ItemId.GRIND_CURSOR);
			grindArrows = touchMan.GetAllItemsById(TouchManager.ItemId.GRIND_ARROWS);

			boostButt = touchMan.GetItemById(TouchManager.ItemId.BUTTON_BOOST);
			
			touchMan.missedClick += MissedClick;
			touchMan.missedRelease += MissedRelease;
		
		}
		
		// Restart a game : always activate again the radar
		radarWait = 0f;
		pauseRec = false;
		
		respawnTimer = 0f;
		wantRespawn = false;
		
		// A 1x1 black texture that OnGUI stretches over the screen for fades.
		blackTex = new Texture2D(1, 1);
		blackTex.SetPixel(0, 0, Color.black);
		blackTex.Apply();
		style = new GUIStyle();		
		blackStyle = new GUIStyle();
		blackStyle.normal.background = blackTex;
		// Starts fully black with a fade-in already running.
		curAlphaFade = 1f;
		fadein = true;
		fadeout = false;
		fadeDelay = FADE_TIME;
		wantFadein = 0;
		canGrind = false;
		grindSpline = null;
		grindPos = 0f;
		grindOfsX = 0f;
		grindTime = 0f;
		
		noOvertake = false;
		
		prevPosition = transform.position;
		prevPrevPosition = transform.position;
		
		flyDirection = transform.forward;

		status.isPlayer = true;
		status.steer = 0f;
		status.speedPlayer = 0f;
		status.isGrounded = true;
		jumpTime = 0f;
		status.brake = false;
		status.prevUp = true;
		status.isUp = true;
	
		justStarted = true;


		if (ReplayCamera)
		{
		}
		
		GameObject goPauseObj = GameObject.Find("GUI_Pause");
		if (goPauseObj == null)
		{
			goPauseObj = GameObject.Find("GUI_Pause_Key");
			if (goPauseObj == null) 
				goPauseObj = GameObject.Find("GUI_Pause_Touch");
		}
		if (goPauseObj != null)
		{
		}
		
		
		hud = GameObject.Find("HUD");

		IntroObj = GameObject.Find("Snowboarder_INTRO");
		introStarted = false;

		EndingObj = GameObject.Find("Snowboarder_ENDING");
		startEnding = 0f;
		endingStarted = false;
		waitEnding = false;
		
		timeScore = 0;
		totalScore = 0;
		
		pauseGame = false;
		paused = false;
		pauseCam = true;
		brakeWait = 0f;
		fallDelay = 0f;
		
		// With an intro object present, the game starts paused and waits for input. The countdown
		// is 1 s, or 4 s with enableXtr.
		if (IntroObj != null) {
			// start paused
			paused = true;
			introDelay = 1f;
			if (enableXtr)
				introDelay = 4f;
			waitIntro = true;
		} else {
			introDelay = 0f;
			waitIntro = false;
		}
	}

	void OnGUI()
	{
		if (DebugInfoSceen)
		{
			GUI.Box(new Rect(0,70,200,220), "Debug Info");
			
			// Debug rows start at y 105 and are spaced 20 pixels apart.
			int y = 105;
			
			if (tiltMode)
				GUI.Label(new Rect(5,y,200,50), "tilt : " + StrafeDetector.tilt);
			else
				GUI.Label(new Rect(5,y,200,50), "tilt disabled");
			y += 20;
			
			GUI.Label(new Rect(5,y,200,50), "swipe on buttons : " + swipedSx + ", " + swipedDx);
			y += 20;

			GUI.Label(new Rect(5,y,200,50), "grounded : " + status.isGrounded);
			y += 20;
		
			GUI.Label(new Rect(5,y,200,50), "grounded dist : " + status.groundDistance);
			y += 20;

			GUI.Label(new Rect(5,y,200,50), "steer : " + status.steer);
			y += 20;

			GUI.Label(new Rect(5,y,200,50), "inputHoriz : " + inputHoriz);
			y += 20;
		
			GUI.Label(new Rect(5,y,200,50), "in ramp : " + status.inRamp);
			y += 20;
			
			GUI.Label(new Rect(5,y,200,50), "Fall : " + status.fall);
			y += 20;
			
			GUI.Label(new Rect(5,y,200,50), "trick angle : " + status.trickAngle);
			y += 20;

			GUI.Label(new Rect(5,y,200,50), "loop angle : " + status.loopAngle);
			y += 20;			
		}

		// Scales the logo by screen size over reference size. Example: 1920x1080 gives zoomX 1.5
		// and zoomY 1.125.
		if (waitEnding || waitIntro || introDelay > 0f) {
			if (Logo != null) {
				float zoomX = Screen.width/RefDimX;
				float zoomY = Screen.height/RefDimY;
				GUI.Label(new Rect(0,0, Logo.width*zoomX,Logo.height*zoomY), Logo, style);
			}
		}
		
		// During a fade-in, alpha falls from 1 to 0 as fadeDelay runs down; during a fade-out it
		// rises from 0 to 1. Example: fadeDelay 0.25 gives 0.25 in a fade-in and 0.75 in a
		// fade-out.
		if (fadein || fadeout) {
			if (fadein)
				curAlphaFade = fadeDelay / FADE_TIME;
			else
				curAlphaFade = 1f - (fadeDelay / FADE_TIME);
		}
		
		// After a fade-out, Update leaves curAlphaFade at 1, so the screen stays black until the
		// next fade-in.
		if (curAlphaFade > 0f)
		{
			Color col = Color.black;
			col.a = curAlphaFade;
			GUI.color = col;
			
			// Negative depth draws the overlay above other GUI. The extra pixel covers rounding at
			// the edges.
			GUI.depth = -100;
			GUI.Label(new Rect(0,0,Screen.width+1,Screen.height+1), blackTex, blackStyle);	
		}
	}
	
	/// <summary>
	/// A touch that hits no item moves the pad there in normalized screen coordinates. Example: x
	/// 640 on a 1280-wide screen gives 0.5.
	/// </summary>
	void MissedClick(Vector2 pos)
	{
		if (!paused) {
			if (padButt != null && padButt.isActive) {
				padButt.virtualPosition.x = pos.x / Screen.width;
				padButt.virtualPosition.y = pos.y / Screen.height;
			}
		}
	}

	void MissedRelease()
	{
	}

	/// <summary>
	/// Runs in this order: intro and ending activation, fade timing, early return for the radar,
	/// intro countdown and ending exit, grind and fall short-circuits, input reading, trick start,
	/// pause, respawn and fade-in scheduling.
	/// </summary>
	void Update() 
	{	
		// enable end of intro
		if (IntroObj != null && !introStarted) {
			introStarted = true;
			if (MainCam != null)
				MainCam.active = false;
			if (VisibleObj != null) 
				VisibleObj.SetActiveRecursively(false);
			if (hud)
				hud.SetActiveRecursively(false);
			
		}
		
		// enable ending prize
		if (EndingObj != null && startEnding > 0f) {
			startEnding -= Time.deltaTime;
			if (startEnding <= 0f) {
				startEnding = 0f;
				endingStarted = true;
				waitEnding = true;
				EndingObj.SetActiveRecursively(true);
				if (MainCam != null)
					MainCam.active = false;
				if (VisibleObj != null) 
					VisibleObj.SetActiveRecursively(false);
				if (hud)
					hud.SetActiveRecursively(false);
			}
		}
		
		// When a fade ends, the outcome depends on its kind. A fade-out during the ending
		// schedules a fade-in two Updates later. A fade-out after a fall ends the fall and sets
		// fallEnded so FixedUpdate resets the board, with the fade-in three Updates later.
		if (fadein || fadeout) {
			fadeDelay -= Time.deltaTime;
			if (fadeDelay <= 0f) {
				if (fadeout && endingStarted) {
					wantFadein = 2;
				} else if (fadeout && status.fall) {
					status.fall = false;
					status.fallEnded = true;
					wantFadein = 3;
				}
				if (fadein) 
					curAlphaFade = 0f;
				else 
					curAlphaFade = 1f;
				fadeDelay = 0f;
				fadeout = false;
				fadein = false;
			}
		}
			
		if (enableXtr) {
			// via XTRCamera
		}
		
		if (radarWait > 0f)
		{
			radarWait -= Time.deltaTime;
			if (radarView != null)
			{
				radarView.enabled = true;
			}
			return;
		}
		
				
		// paused defaults to false on each frame. The intro, the ending, fades and pauseGame set
		// it back below.
		paused = false;
		if (IntroObj != null && introDelay > 0f) {
			
			if (++fpsFrames > 3) {
				// Effective frames per second, timeScale / deltaTime, summed into a running
				// average from the fourth frame on.
				fpsAccum += Time.timeScale / Time.deltaTime;
				float fps = fpsAccum / (fpsFrames-3);
				if (fps < fpsMin) fpsMin = fps;
				if (fps > fpsMax) fpsMax = fps;
			}
			
			if (!waitIntro) {
				introDelay -= Time.deltaTime;
			}
			// When the countdown passes zero, the intro is destroyed, the scene is restored and a
			// fade-in is scheduled.
			if (introDelay < 0f) {
				introDelay = 0f;
				Destroy(IntroObj);
				IntroObj = null;
				if (MainCam != null)
					MainCam.active = true;
				if (VisibleObj != null) 
					VisibleObj.SetActiveRecursively(true);
				if (hud)
					hud.SetActiveRecursively(true);
					
				pauseRec = false;
				
				wantFadein = 2;
			} else {
				paused = true;
			}
				
		}
		
		if (EndingObj != null && endingStarted) {
			// The ending ends only after input has cleared waitEnding and the fade-out has
			// finished.
			if (!waitEnding && !fadeout) {
				endingStarted = false;
				Destroy(EndingObj);
				EndingObj = null;
				if (MainCam != null)
					MainCam.active = true;
				if (VisibleObj != null) 
					VisibleObj.SetActiveRecursively(true);
				
				StartCoroutine(startReplay());
			} else {
				paused = true;
			}
				
		}

		// Saved so the trick checks below can react only when a trick starts.
		bool savedTrick1 = status.trick1;
		bool savedTrick2 = status.trick2;
		bool savedTrick3 = status.trick3;
		
		status.prevUp = status.isUp;
			
		status.trick1 = false;
		status.trick2 = false;
		status.trick3 = false;
		
		// In the end area, swipes up are latched per button. Elsewhere, a held button shifts
		// grindOfsX at GrindAdjustSpeed; otherwise it drifts at GrindDriftSpeed away from zero in
		// the direction of its sign. Example: 0.4 unheld passes 1 after 1.2 s.
		if(status.grind) {
			if(grindEndArea) {
				if(touchMan != null && grindSxButt.swipeDirection == TouchManager.Tilt.UP) {
					swipedSx = true;
				} 
				if(touchMan != null && grindDxButt.swipeDirection == TouchManager.Tilt.UP) {
					swipedDx = true;
				}
			} else {
				if (touchMan != null && grindSxButt.isPressed) {
					grindOfsX -= Time.deltaTime * GrindAdjustSpeed;
				} else if (touchMan != null && grindDxButt.isPressed) {
					grindOfsX += Time.deltaTime * GrindAdjustSpeed;
				} else if (grindOfsX >= 0f) {
					grindOfsX += Time.deltaTime * GrindDriftSpeed;
				} else if (grindOfsX < 0f) {
					grindOfsX -= Time.deltaTime * GrindDriftSpeed;
				}
				if (touchMan != null)
					grindCursor.virtualPosition.x = 0.5f + grindOfsX * 0.1f;
			}
		}
		
		// While grinding, input is neutralized and the method returns before any input is read. In
		// tiltMode the grind buttons appear only in the end area.
		if(status.grind) {
			status.brake = false;
			status.isUp = true;
			inputHoriz = 0f;
			
			// Without a touch manager there are no buttons to show.
			if (touchMan == null)
				return;
			if (tiltMode) {
				padButt.isActive = false;
				grindSxButt.isActive = grindEndArea;
				grindDxButt.isActive = grindEndArea;
			} else {
				padButt.isActive = false;
				grindSxButt.isActive = true;
				grindDxButt.isActive = true;
			}
			grindBg.isActive = !grindEndArea;
			for (int i = 0; i < grindArrows.Count; ++i)
				grindArrows[i].isActive = grindEndArea;
			grindCursor.isActive = !grindEndArea;
			
			return;
		}
		
		// While falling or blocked by a wall, input is neutralized and all touch controls are
		// hidden.
		if (status.fall || noOvertake) {
			status.brake = false;
			status.isUp = true;
			inputHoriz = 0f;
			
			// disable touch buttons
			if (touchMan == null)
				return;
			padButt.isActive = false;
			grindSxButt.isActive = false;
			grindDxButt.isActive = false;
			grindBg.isActive = false;
			for (int i = 0; i < grindArrows.Count; ++i)
				grindArrows[i].isActive = false;
			grindCursor.isActive = false;

			return;
		}
		
		bool isUtilityPressed = false;
	
		if (enableXtr) {
			// via XTRCamera
		} else if (enableTouch) {
			
			// via Touch
			if (waitIntro || waitEnding) {
				// Any touch during the intro or ending wait starts a fade-out. introDelay is reset
				// to FADE_TIME so the intro countdown runs alongside the fade.
				if (touchMan.AnyClicked()) {
					waitIntro = false;
					waitEnding = false;
					fadein = false;
					fadeout = true;
					fadeDelay = FADE_TIME;
					introDelay = FADE_TIME;
				}
			}
			// Pause is allowed only after the intro countdown has fully finished (introDelay
			// exactly 0). The pause button is a toggle: released, the board resumes.
			if (pauseButt.isPressed && introDelay == 0f) {
				pauseGame = true;
				isUtilityPressed = true;
			} else if (!pauseButt.isPressed) {
				pauseGame = false;
			}

			// trick buttons
			touchMan.GetItemById(TouchManager.ItemId.BUTTON_TRICK_1).isActive = !status.isGrounded;
			touchMan.GetItemById(TouchManager.ItemId.BUTTON_TRICK_2).isActive = !status.isGrounded;
			touchMan.GetItemById(TouchManager.ItemId.BUTTON_TRICK_3).isActive = !status.isGrounded;

			// pad button
			padButt.isActive = !status.grind && !tiltMode;
			
			// grind
			grindSxButt.isActive = status.grind;
			grindDxButt.isActive = status.grind;
			grindBg.isActive = status.grind;
			for (int i = 0; i < grindArrows.Count; ++i)
				grindArrows[i].isActive = false;
			grindCursor.isActive = status.grind;
 			
 			// compute user pos
 			Vector2 pad;
 			
 			if (tiltMode) {
 				// Tilt is doubled to act as the pad position.
 				pad = 2 * StrafeDetector.tilt;
				
			} else {
 				pad = touchMan.GetPadPos();
			}
				
			inputHoriz = (inputHoriz + pad.x) * 0.5f;
			
			// Holding boost crouches the rider.
			status.isUp = !boostButt.isPressed;
			
			if (status.isUp) 
				torsoY = 0f;
			else
				torsoY = -3f;
			
			// trick on jump
			if (!status.isGrounded) {
				// In the air, pad left past -0.25 gives trick1, right past 0.25 gives trick2, and
				// vertical past 0.25 either way gives trick3. More than one can be true.
				status.trick1 = pad.x < -0.25f;
				status.trick2 = pad.x > 0.25f;
				status.trick3 = Mathf.Abs(pad.y) > 0.25f;
			} else {
				status.trick1 = status.trick2 = status.trick3 = false;
			}
		} else {

			// via Keyboard: after the intro, each press of Escape pauses or resumes.
			if (Input.GetKeyDown(KeyCode.Escape)){
				
				// Escape during the intro or ending wait skips it in the same way as a touch.
				if (waitIntro || waitEnding) {
					waitIntro = false;
					waitEnding = false;
					fadein = false;
					fadeout = true;
					fadeDelay = FADE_TIME;
					introDelay = FADE_TIME;
				} else if (introDelay == 0f) {
					pauseGame = !pauseGame;
					isUtilityPressed = true;
				}
			}
			
			// Brake while the vertical axis is at or below -0.5.
			status.brake = Input.GetAxis("Vertical") <= -0.5;

			// The axis is doubled before averaging, so holding full right moves inputHoriz toward
			// 2 through 1, 1.5, 1.75.
			inputHoriz = (inputHoriz + Input.GetAxis("Horizontal")*2)*0.5f;
			 
			// Jump crouches and also skips the intro or ending wait.
			if (Input.GetButton("Jump")) {
				
				if (waitIntro || waitEnding) {
					waitIntro = false;
					waitEnding = false;
					fadein = false;
					fadeout = true;
					fadeDelay = FADE_TIME;
					introDelay = FADE_TIME;
				}
				
				torsoY = -3f;
				status.isUp = false;
			} else {
				torsoY = 0f;
				status.isUp = true;
			}
		}
		
		// On a trick's first frame it is given its rotation. trick1 gets none; trick2 gets a
		// random direction of 1 or -1 only above TrickRotateMinHeight; trick3 is cancelled below
		// LoopRotateMinHeight and never rotates.
		if (status.trick1 && !savedTrick1) {
			status.trickRotationDir = 0f; 
		}
		if (status.trick2 && !savedTrick2) {
			if (status.groundDistance < TrickRotateMinHeight)
			{
				status.trickRotationDir = 0f; 
			}
			else if (UnityEngine.Random.value > 0.5f)
				status.trickRotationDir = 1f; 
			else
				status.trickRotationDir = -1f; 
		}
		if (status.trick3 && !savedTrick3) {
			if (status.groundDistance < LoopRotateMinHeight) {
				status.trick3 = false;
			}
			status.trickRotationDir = 0f; 
		}

		// Braking forces an upright stance.
		if (status.brake)
			status.isUp = true;
		
		pauseCam = true;
		// Pauses the game during the dark half of a fade: the first half of a fade-in or the
		// second half of a fade-out. The camera stays unpaused for the whole fade.
		if (fadein || fadeout) {
			if (fadein && fadeDelay > FADE_TIME*0.5f) {
				paused = true;
			} else if (fadeout && fadeDelay < FADE_TIME*0.5f) {
				paused = true;
			}
			pauseCam = false;
		}
		
		if (pauseGame)
			paused = true;
			
		// check respawn
		if (wantRespawn) {
			wantRespawn = false;
			fadeout = true;
			fadeDelay = FADE_TIME;
			wantFadein = 2;
			status.fallEnded = true;
		}
		
		// While brakeWait is positive, braking is suppressed.
		if (brakeWait > 0f) {
			brakeWait -= Time.deltaTime;
			status.brake = false;
		}
		
		// Counts down only while no fade-out runs, so a fade-in never overlaps one.
		if (!fadeout && wantFadein > 0) {
			if (--wantFadein == 0) {
				fadein = true;
				fadeDelay = FADE_TIME;
			}
		}
	}
	
	IEnumerator startReplay()
	{
 		yield return new WaitForSeconds(0.1f);
	}
	

	/// <summary>
	/// Runs the fall fade timer, then skips everything while paused. After that it resets the board
	/// after a fall, handles wall blocking, moves the board along a grind spline or over the
	/// ground, and checks for a stopped-board respawn.
	/// </summary>
	void FixedUpdate () 
	{
		prevPrevPosition = prevPosition;
		prevPosition = transform.position;

		// manage if in "fall" check 2 seconds before fadeout
		if (status.fall && fallDelay == 0f && !fadeout) {
			// The fade-out starts 2 s after the fall; the fall ends when it has faded out.
			fallDelay = 2f;
		}
		// Counts in fixed steps. When it ends, the fade-out starts and Update finishes the fall
		// once the screen is black.
		if (fallDelay > 0f) {
			fallDelay -= Time.deltaTime;
			if (fallDelay <= 0f) {
				fallDelay = 0f;
				fadeout = true;
				fadeDelay = FADE_TIME;
			}
		}

		if (paused) {
			noOvertake = false;
			if (paused) {
			}
			return;
		}
		
		// Consumes fallEnded: clears grind, ramp, speed, steering and jump state, so the board
		// starts from rest.
		if (status.fallEnded) {
			status.fallEnded = false;
			status.fall = false;
			
			canGrind = false;
			grindSpline = null;
			grindPos = 0f;
			grindOfsX = 0f;
			grindTime = 0f;
			
			noOvertake = false;
			status.inRamp = false;
			
			status.steer = 0f;
			status.speedPlayer = 0f;
			status.isGrounded = true;
			status.grind = false;
			jumpTime = 0f;
			status.brake = false;
			status.prevUp = true;
			status.isUp = true;
		}
		
		// posChanged makes the ground branch snap the board to the ground height.
		if (justStarted) {
			justStarted = false;
			status.posChanged = true;
		}
		
		// While a slow wall contact holds, no motion is applied this step.
		if (noOvertake) {
			
			noOvertake = false;
			
			ManageRespawn();
			
			
			return;
		}
			
		if (canGrind && !status.fall) {
			status.grind = true;
		}

		// The grind runs under kinematic movement. Speed drops by GrindBrakeFactor each step but
		// not below minSpeed, for example 12, 11.7, 11.4, and grindPos advances by speed times the
		// step time.
		if (status.grind) {
			rigidbody.isKinematic = true;
			
			jumpTime = 0f; // don't jump
			float speed = status.speedPlayer;
			speed -= GrindBrakeFactor; // brake
			if (speed < minSpeed)
				speed = minSpeed;
			status.speedPlayer = speed;
			
			grindPos += speed*Time.deltaTime;
			grindTime += Time.deltaTime;
			float param = grindSpline.ConvertDistanceToNormalizedParameter(grindPos);
			// Reaching the spline end leaves the board airborne and falling. The fall is cancelled
			// if both grind buttons are held, or if both were swiped up in the end area.
			if (param >= 1f) {
				// end of grind
				canGrind = false;
				status.grind = false;
				status.isGrounded = false;
				status.fall = true;
				
				if (touchMan != null && grindSxButt.isPressed && grindDxButt.isPressed)
					status.fall = false; // agility
				else if (swipedSx && swipedDx)
					status.fall = false; // agility
				
			} else {
				Vector3 splinePos = grindSpline.GetPositionOnSpline(param);

				Quaternion rot = grindSpline.GetOrientationOnSpline(param);
				
				// For the first 0.3 s the board eases onto the spline; after that it is locked to
				// it plus the balance offset.
				if (grindTime < 0.3f) {
					transform.position = Vector3.Lerp(transform.position, splinePos, grindTime/0.3f);
					transform.rotation = Quaternion.Slerp(transform.rotation, rot, grindTime/0.3f);
				} else {
					Vector3 ofs = grindOfsX*transform.right*GrindMaxDrift;
					transform.position = splinePos + ofs;
					transform.rotation = rot;
				}
				
				status.grind = true;
				status.isGrounded = false; // no ramps

				// A balance offset beyond 1 either way throws the rider off the rail.
				if(Mathf.Abs(grindOfsX) > 1f) {
					status.fall = true;
					canGrind = false;
					status.grind = false;
					status.isGrounded = false;
				}
				return;
			}
		}
		
		float addSpeed = 0f;
		RaycastHit hitL, hitR;
		Vector3 pos = transform.position;
		// Both rays start 3 units above the board's front and back ends and are cast straight down
		// for up to 6000 units.
		bool hitLbool = Physics.Raycast(pos + BoardHalfLen*transform.forward +3*Vector3.up, -Vector3.up, out hitL, 6000, layerMask);
		bool hitRbool = Physics.Raycast(pos - BoardHalfLen*transform.forward +3*Vector3.up, -Vector3.up, out hitR, 6000, layerMask);
		if (hitLbool && hitRbool){
			// Higher the ramp greater the speed gain 
			addSpeed = Vector3.Dot(-Vector3.up, (hitL.point-hitR.point).normalized);
			if (status.isUp) 
				addSpeed *= accelFactor;
			else
				addSpeed *= crouchAccelFactor;
			// The rays start 3 units up, so subtracting 3 from the mean hit distance gives the
			// height above ground. The absolute value is taken next.
			status.groundDistance = (hitL.distance+hitR.distance)/2 - 3; 
			if (status.posChanged) {
				Vector3 tmp = transform.position;
				// Places the board 0.1 units above the mean of the two hit points.
				tmp.y = (hitL.point.y+hitR.point.y)/2 + 0.1f;
				transform.position = tmp;
			}
			
			status.groundDistance = Mathf.Abs(status.groundDistance);
			if (status.groundDistance > 0.2f) {
				status.isGrounded = false;
				jumpTime += Time.deltaTime;
			} else {
				// Only a landing after more than 0.1 s in the air costs speed.
				if (jumpTime > 0.1f) {
					status.speedPlayer *= afterLandingSpeedFactor;
				}
				jumpTime = 0f;
				status.isGrounded = true;
			}
			
			// On the ground the board aligns with the slope between the two hits. In the air, at
			// minSpeed or more, it keeps its current pitch but uses the stored horizontal heading.
			if (status.isGrounded) {
				transform.forward = (hitL.point-hitR.point).normalized;
				flyDirection = transform.forward;
			} else if(status.speedPlayer >= minSpeed) {
				// fee fly straight
				float y = transform.forward.y;
				Vector3 ff = flyDirection;
				ff.y = y;
				transform.forward = ff.normalized;
			}
		} else {
			// zero gravity
			status.isGrounded = false;
			jumpTime += Time.deltaTime;
		}
		// Crouching cancels the brake. When upright above maxSpeed, speed is cut by brakeFactor
		// but not below maxSpeed; when crouched it is capped at crouchMaxSpeed.
		if (status.isGrounded) {
			if (!status.isUp) status.brake = false;
			
			float addY = 0f;
			float speed = status.speedPlayer;
			speed += addSpeed;
			if (status.brake) 
			{
				speed -= brakeFactor;
			}
			if (speed > maxSpeed) {
				if (status.isUp) {
					speed -= brakeFactor;
					if (speed < maxSpeed)
						speed = maxSpeed;
				} else {
					if (speed > crouchMaxSpeed)
						speed = crouchMaxSpeed;
				}
			}
			
			Vector3 newVel = (speed)*transform.forward;
			newVel.y = addY;
			if (debugStop) {
				
			}
			
			status.steer = inputHoriz;
			
			// Steer below the tolerance is ignored. When braking below zeroSpeed, steer is scaled
			// by speed / zeroSpeed and no yaw is applied; otherwise the tolerance is removed and
			// the board yaws.
			if (Mathf.Abs(status.steer) < steerTolerance) {
				status.steer = 0f;
			} else if (status.brake && status.speedPlayer < zeroSpeed) {
				status.steer *= status.speedPlayer/zeroSpeed;
			} else {
				if (status.steer > 0f)
					status.steer -= steerTolerance;
				else
					status.steer += steerTolerance;
				transform.Rotate(0f, status.steer*rotateSpeed, 0f);
			}
			// FALL?
			if (status.loopAngle > LoopFallAngle) {
				status.fall = true;
			} else if (status.loopAngle < -LoopFallAngle) {
				status.fall = true;
			}
			
			if (status.trickAngle > TrickFallAngle && status.trickAngle < 180-TrickFallAngle) {
				status.fall = true;
			} else if (status.trickAngle < -TrickFallAngle && status.trickAngle > TrickFallAngle-180) {
				status.fall = true;
			}
		} else {
			status.brake = false;
		}
		
		ManageRespawn();
	}
	
	/// <summary>
	/// Counts time while the board is nearly stopped, not falling and not braking. After
	/// stoppedRespawnTime it sets fallEnded, so the next FixedUpdate resets the board with no fade.
	/// Any fade, or any movement, restarts the count.
	/// </summary>
	void ManageRespawn()
	{
		if (fadein || fadeout)
		{
			respawnTimer = 0f;
			return;
		}
		if(!wantRespawn && status.speedPlayer < zeroSpeed && !status.fall && !status.brake) {
			respawnTimer += Time.deltaTime;
			if (respawnTimer > stoppedRespawnTime)
			{
				status.fallEnded = true;
				respawnTimer = 0f;
			}
		} else {
			respawnTimer = 0f;
		}
	}

	/// <summary>
	/// A Rock collision makes the rider fall unless grinding. A Wall collision only blocks below
	/// wallFallSpeed, and at or above it makes the rider fall unless grinding.
	/// </summary>
	void OnCollisionEnter(Collision info) {
		Collider other = info.collider;
    		if(other.CompareTag("Rock") && !status.grind) 
		{
			status.fall = true;
			return;
		}
		
		if(other.CompareTag("Wall") ) 
		{
			if (status.speedPlayer < wallFallSpeed)
				noOvertake = true;
			else if (!status.grind)
				status.fall = true;
				
			return;
		}
	}

	/// <summary>
	/// Keeps applying the wall rule while contact lasts. Ramp contact sets inRamp, which the fall
	/// reset clears.
	/// </summary>
	void OnCollisionStay(Collision info) {

		Collider other = info.collider;
    		if(other.CompareTag("Wall") ) 
		{
			if (status.speedPlayer < wallFallSpeed)
				noOvertake = true;
			else if (!status.grind)
				status.fall = true;
			return;
		}

		if(other.CompareTag("Ramp")) 
		{
			status.inRamp = true;
		}
	}
	
	/// <summary>
	/// Wall triggers make the rider fall unless grinding, and Burrone triggers always do. A Grind
	/// trigger picks the closest spline point and a small random balance offset, so the drift has a
	/// direction. An EndGrind trigger clears earlier swipes.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Wall") && !status.grind) {
			status.fall = true;
		}
		if(other.CompareTag("Burrone")) {
			status.fall = true;
		}
		if(other.CompareTag("Grind")) {
			canGrind = true;
			grindSpline = (Spline)other.GetComponentInChildren(typeof(Spline));
			float param = grindSpline.GetClosestPointParam(transform.position, 5, 0f, 1f, 0.01f);
			grindPos = grindSpline.ConvertNormalizedParameterToDistance(param);
			grindTime = 0f;
			grindOfsX = UnityEngine.Random.Range(-0.1f,0.1f);
		}
		if(other.CompareTag("EndGrind")) {
			grindEndArea = true;
			swipedSx = false;
			swipedDx = false;
		}
	}
	
	/// <summary>
	/// Leaving a Grind trigger only clears canGrind. A grind already started keeps running until
	/// the spline ends or the balance fails.
	/// </summary>
	void OnTriggerExit(Collider other) {
		if(other.CompareTag("Grind")) {
			canGrind = false;
		}
		if(other.CompareTag("EndGrind")) {
			grindEndArea = false;
		}
	}
}
