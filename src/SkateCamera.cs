/*
 * Keeps the camera behind a target racer each LateUpdate, with its distance, roll and field of
 * view following the racer's speed and state. Each frame it reads the camera's current yaw and
 * height, smooths the yaw toward the target's heading, and places the camera usedDistance units
 * behind the target along that yaw. While the racer is moving to the lap start, it instead glides
 * toward the end of the centre spline. After the match ends it slowly orbits the racer. Awake
 * captures the starting pose, and ResetGame, which Start also calls, restores it and clears the
 * smoothing state.
 */
using UnityEngine;

public class SkateCamera : MonoBehaviour {

public Transform 	target;
	public float 	distance = 20.0f;
	/// <summary>
	/// Extra distance added at full speed: at half of the maximum possible speed, half of this (2
	/// units by default) is added to distance.
	/// </summary>
	public float 	maxDist = 4.0f;
	public float 	FOV = 50.0f;
	public float 	maxFOV = 80.0f;

	public float 	height = 5.0f;
	public float	lookAtHeight = 0.0f;
	public float 	heightDamping = 2.0f;
	public float 	rotationSnapTime = 0.3f;

	public PlayerMove targetPlayer = null;

	public float distanceSnapTime = 0.3f;
	public float distanceMultiplier = 1f;

	
	public float grindTiltFactor = 3f;
	public float grindTiltSpeed = 4f;
	
	/// <summary>
	/// Current smoothed follow distance, which changes frame to frame toward distance plus the
	/// speed bonus and jumps to 2 after the match ends.
	/// </summary>
	private float usedDistance = 0.0f;
	private float wantedRotationAngle;
	private float wantedHeight;
	
	private float currentRotationAngle;
	private float currentHeight;
	
	private Quaternion currentRotation;
	private Vector3 wantedPosition;
	
	/// <summary>
	/// Velocity state owned by the SmoothDamp calls for yaw and distance; it must persist between
	/// frames and is zeroed on reset.
	/// </summary>
	private float yVelocity = 0.0f;
	private float zVelocity = 0.0f;

	private Rect windowRect = new Rect(20, 20, 100, 100);
	
	protected Vector3 startPos = new Vector3();
	protected Quaternion startRot = new Quaternion();

	/// <summary>
	/// trickModeAmpl ramps between 0 and 1 at one unit per second as trick mode starts or stops,
	/// scaling the roll; trickModeTime drives the roll's sine phase.
	/// </summary>
	private float trickModeTime = 0f;
	private float trickModeAmpl = 0f;
	
	
	/// <summary>
	/// Runs before Start, so the pose ResetGame restores is the one placed in the scene.
	/// </summary>
	void Awake() {
		startPos = transform.position;
		startRot = transform.rotation;
	}
	
	void Start() {
		ResetGame();
	}

	public void ResetGame() {
		transform.position = startPos;
		transform.rotation = startRot;
		
		wantedRotationAngle = 0;
		wantedHeight = 0;
		
		currentRotationAngle = 0f;
		currentHeight = 0;
		
		currentRotation = Quaternion.identity;
		wantedPosition = Vector3.zero;
		
		yVelocity = 0.0f;
		zVelocity = 0.0f;
	}


	/// <summary>
	/// Only acts while the racer is moving to the lap start: it snaps to the spline's start, lifts
	/// 2 units along the camera's own up axis, then turns 180 degrees to face back against the
	/// tangent.
	/// </summary>
	public void transitionStep() {
		if ( targetPlayer.TransitioningToLapStart() == false )
			return;

		float identHeight = height;
		
		transform.position = targetPlayer.currentTrack.mainTrackCenter.GetPositionOnSpline(0.0f);
		identHeight = 2f;
		transform.rotation = Quaternion.LookRotation( targetPlayer.currentTrack.mainTrackCenter.GetTangentToSpline( 0.0f ).normalized );

		transform.Translate(Vector3.up * identHeight);
		transform.Rotate(Vector3.up, 180);

	}
		
	
	void LateUpdate () {
		// targetPlayer is dereferenced here, so target and targetPlayer must both be assigned
		// before the camera runs unpaused.
		if ( SkateGameManager.Instance.IsPaused() || target == null || !targetPlayer.enabled )
			return;

	
		if ( targetPlayer.TransitioningToLapStart() ) {
			// Only phase 0 is animated here; in other phases the camera keeps its last pose.
			// Movement in units per second and turning in degrees per second both equal the
			// racer's speed, and the field of view widens toward 99 at four times that speed.
			if ( targetPlayer.PhaseOfTransition() == 0 ) {
				Vector3 startPosition = targetPlayer.currentTrack.mainTrackCenter.GetPositionOnSpline(1.0f);
				startPosition.y += 2;
	
				transform.position = Vector3.MoveTowards(transform.position, startPosition, targetPlayer.speed * Time.deltaTime);
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation( targetPlayer.currentTrack.mainTrackCenter.GetTangentToSpline( 1.0f ).normalized ), targetPlayer.speed * Time.deltaTime); 
	
				Camera.main.fieldOfView = Mathf.MoveTowards(Camera.main.fieldOfView, 99f, (targetPlayer.speed * 4) * Time.deltaTime);
			}
		} else {
			// Reading the live transform makes the smoothing start from wherever the camera
			// actually is, including after transitionStep moved it.
			currentHeight = transform.position.y;
			currentRotationAngle = transform.eulerAngles.y;
	
			Vector3 lookAtVector;
			if ( targetPlayer.MatchHasEnded() ) {
				transform.RotateAround(Vector3.up, 4 * Time.deltaTime);
				wantedRotationAngle = transform.rotation.eulerAngles.y;
				wantedHeight = target.position.y + ( height / 4);
				lookAtVector = new Vector3(0, 1f, 0);
				usedDistance = 2f;
			
			} else {
				wantedRotationAngle = target.eulerAngles.y;
				wantedHeight = target.position.y + height;
				lookAtVector = new Vector3(0, lookAtHeight, 0);
				// Example: distance 20, maxDist 4, speed at half the maximum gives a target of 20
				// + 2 = 22, which usedDistance eases toward over about distanceSnapTime seconds.
				usedDistance = Mathf.SmoothDampAngle(usedDistance, distance + Mathf.Clamp(maxDist * ( targetPlayer.speed / targetPlayer.getMaximumSpeedPossible() ), 0f, maxDist), ref zVelocity, distanceSnapTime );
			}
			
			currentRotationAngle = Mathf.SmoothDampAngle(currentRotationAngle, wantedRotationAngle, ref yVelocity, rotationSnapTime);

			// Once the yaw exactly reaches its target, the snap time drops to 0.1 and stays there,
			// since ResetGame does not restore it.
			if ( currentRotationAngle == wantedRotationAngle )
				rotationSnapTime = 0.1f;
			
			currentHeight = wantedHeight;
				
			wantedPosition = target.position;
			wantedPosition.y = currentHeight;
			
			// Rotating (0, 0, -d) by the yaw puts the camera d units behind the heading; a yaw of
			// 90 degrees gives an offset of (-d, 0, 0).
			wantedPosition += Quaternion.Euler( 0, currentRotationAngle, 0) * new Vector3(0, 0, -usedDistance);
			
			transform.position = wantedPosition;
			
			transform.LookAt(target.position+ lookAtVector);
			
			if ( targetPlayer != null ) {
				
				if ( targetPlayer.IsInTrickMode() ) {
					trickModeAmpl += Time.deltaTime;
					if ( trickModeAmpl	> 1f )
						trickModeAmpl = 1f;
					
				} else {
					trickModeAmpl -= Time.deltaTime;
					if ( trickModeAmpl < 0f )
						trickModeAmpl = 0f;
				}
				
				
				trickModeTime += Time.deltaTime;
			
			
				if ( targetPlayer.MatchHasEnded() ) {
					Camera.main.fieldOfView = Mathf.MoveTowards(Camera.main.fieldOfView, 50f, (14) * Time.deltaTime);
				} else {
					// Roll in degrees is grindTiltFactor × amplitude × sin(time × speed); with
					// defaults at full amplitude it swings ±3 degrees with a period of about 1.57
					// seconds.
					transform.rotation = transform.rotation * Quaternion.Euler( 0, 0, grindTiltFactor * trickModeAmpl * Mathf.Sin( trickModeTime * grindTiltSpeed ) );  
		
					// Above the racer's stats max speed the view widens toward maxFOV; otherwise
					// it returns to FOV at three times the speed rate.
					if ( targetPlayer.speed > targetPlayer.stats.maxSpeed )
						Camera.main.fieldOfView = Mathf.MoveTowards(Camera.main.fieldOfView, maxFOV, (targetPlayer.speed) * Time.deltaTime);
					else
						Camera.main.fieldOfView = Mathf.MoveTowards(Camera.main.fieldOfView, FOV, (targetPlayer.speed * 3) * Time.deltaTime);
				}
			} 
			
		}
		

	}
	
	/// <summary>
	/// GUILayout window callback whose sliders limit height to 0–10, distance to 0.1–20 and
	/// lookAtHeight to 0–10; the window can be dragged by any area.
	/// </summary>
	void DoMyWindow(int windowID) {
	    GUILayout.BeginVertical();
	
	
		height = GUILayout.HorizontalSlider(height, 0, 10);
		GUILayout.Space(20);
		distance = GUILayout.HorizontalSlider(distance, 0.1f, 20);
		GUILayout.Space(20);
		lookAtHeight = GUILayout.HorizontalSlider(lookAtHeight, 0, 10);
	
	
	    GUILayout.EndVertical();
	    GUI.DragWindow();
	}
}
