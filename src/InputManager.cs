/*
 * Turns the state of mouse button 0 into gestures on each unpaused frame. GetInput finds press and
 * release edges, marks a drag once the pointer moves more than 20 pixels from its start, samples
 * drag points for circle analysis, and records a press, release or swipe in gestureLast. Callers
 * poll GetGesture, which returns and clears that value, so each gesture is read only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{
	public int mouseX, mouseY;
	protected bool mouseLast, mouseCurrent, mouseDrag, mouseDragSmooth;
	protected int mouseBeginDragX, mouseBeginDragY;
	protected float mouseDownTime;
	public bool swipeGestureDetector;
	/// <summary>
	/// Swipe thresholds are the screen size divided by these: on a 1024x768 screen a horizontal
	/// swipe needs more than 25.6 pixels and a vertical one more than 7.68.
	/// </summary>
	protected float sensitivityX = 40f;
	protected float sensitivityY = 100f;
	List<Vector2> touchList = new List<Vector2>();
	protected float gestureSampler = 0;
	protected Vector2 touchCenter = new Vector2();
	protected Vector2 touchFar = new Vector2();
	public bool crouchMode = false;
	public bool debugTouches = false;
	public Texture debugTouchTexture;
	protected bool matchCircle, matchHalfCircle,matchHalfCircleFrontBack;
	protected int cw=0,ccw=0,swaps=0;
	protected float dragDistance = 0;
	protected float gestureTime = 0;
	public enum InputGesture {
		GESTURE_NONE,
		GESTURE_SWIPE_LEFT,
		GESTURE_SWIPE_RIGHT,
		GESTURE_SWIPE_UP,
		GESTURE_SWIPE_DOWN,
		GESTURE_TOUCH_PRESS,
		GESTURE_TOUCH_RELEASE,
		GESTURE_TOUCH_TAP_TRIPLE,
	};
	public InputGesture gestureLast;
	
	private void Awake () {
        instance = this;
		swipeGestureDetector = true;
	}

	private void Update () {
        // While paused, no input is read, so mouseLast keeps its value from before the pause and
        // the first frame after it compares against that.
        if (SkateGameManager.Instance.IsPaused())
            return;
        GetInput(Time.deltaTime);
	}

    public void ResetGame()
    {
        mouseLast = false;
        mouseCurrent = false;
        mouseDrag = false;
        mouseDragSmooth = false;
        mouseBeginDragX = 0;
        mouseBeginDragY = 0;
        mouseDownTime = 0f;
        crouchMode = false;
        gestureSampler = 0;
        touchCenter = Vector2.zero;
        touchFar = Vector2.zero;
        matchCircle = false;
        matchHalfCircle = false;
        matchHalfCircleFrontBack = false;
        cw = 0;
        ccw = 0;
        swaps = 0;
        dragDistance = 0;
        gestureTime = 0;
        touchList.Clear();
    }

	public InputGesture GetGesture() {
		InputGesture r = gestureLast;
		// If the button is still held when a swipe is read, the drag origin moves to the pointer,
		// so the same drag must cover the threshold again to swipe again.
		if (mouseCurrent && gestureLast.ToString().Contains("SWIPE") )
			ResetMouseBeginDrag();
		
		gestureLast = InputGesture.GESTURE_NONE;
		return r;
	}
	
	/// <summary>
	/// touchCenter is the mean of the sampled points, touchFar is the point farthest from the first
	/// one among all but the last, and dragDistance sums the squared step lengths. Each step is
	/// compared with the perpendicular of its radius from the centre; the sign of that comparison
	/// counts cw against ccw steps and direction swaps, and matchCircle stays true only if every
	/// nonzero sign matches the first one.
	/// </summary>
	public void EvaluateTouchList() {
		int idx = 0;
		foreach (Vector2 t in touchList) {
			if (idx == 0) {
				touchCenter = t;
			} else {
				touchCenter += t;
			}
			idx++;
		}
		touchCenter /= idx;
		matchCircle = true;
		matchHalfCircle = false;
		cw = 0;
		ccw = 0;
		swaps = 0;
		Vector2 swapPos = Vector2.zero;
		float direction = 0;
		float lastDirection = 0;
		float maxDistance = 0;
		dragDistance = 0;
		for (int i = 0 ; i < touchList.Count-1 ; i++) {
			// Get farthest point of the gesture (should exist a center and 2 points)
			float distance = Vector2.Distance(touchList[0],touchList[i]);
			if (distance > maxDistance) {
				touchFar = touchList[i];
				maxDistance = distance;
			}
			// Get normal vector between touch and center
			Vector2 vector1 = touchList[i]-touchCenter;
			vector1.Normalize();
			Vector2 normal1 = new Vector2(vector1.y,-vector1.x);
			// Get drag vector
			Vector2 vector2 = touchList[i+1]-touchList[i];
			dragDistance += vector2.SqrMagnitude();
			vector2.Normalize();
			// Calculate dot product
			float matching = normal1.x*vector2.x +normal1.y*vector2.y;
			float sign = Mathf.Sign(matching);
			// Check if direction keeps across the gesture
			if (i == 0) {
				direction = sign;
				lastDirection = sign;
			} else if (matching != 0 && sign != direction) {
				matchCircle = false;
			}
			// Check swap count
			if (sign != lastDirection){
				swapPos = touchList[i+1];
				swaps++;
			}
			// Check number of circles
			if (sign < 0)
				cw++;
			else
				ccw++;
			lastDirection = sign;
		}
	}
	
	
	public void ResetMouseBeginDrag() {
        mouseBeginDragX = (int)Input.mousePosition.x;
		mouseBeginDragY = (int)Input.mousePosition.y;
    }

	public void GetInput( float dt )
	{
		// Edges come from comparing this frame's button with the previous one, so GetInput must
		// run once per frame for isMouseDown and isMouseUp to fire.
		mouseLast = mouseCurrent;
		mouseCurrent = Input.GetMouseButton(0);
		if ( isMouseDown() )
		{
			mouseDownTime = Time.realtimeSinceStartup;
			gestureTime = 0;
			mouseBeginDragX = (int)Input.mousePosition.x;
			mouseBeginDragY = (int)Input.mousePosition.y;
			mouseDrag = false;
			touchList.Clear();
		}
		if ( mouseCurrent ) {
			gestureTime += dt;
			if (!mouseDrag)
				gestureLast = InputGesture.GESTURE_TOUCH_PRESS;
			else {
				gestureSampler += dt;
				// Points are taken 15 times per second of held time, and one is kept only if it is
				// more than 25 pixels from the last kept point; y is flipped to count from the
				// top.
				while (gestureSampler > 1f/15f) {
					Vector2 tmp = new Vector2(Input.mousePosition.x,Screen.height-Input.mousePosition.y);
					if (touchList.Count == 0) 
						touchList.Add(tmp);
					else if (Vector3.Distance (tmp,touchList[touchList.Count-1]) > 25)
						touchList.Add(tmp);
					gestureSampler -= 1f/15f;
				}
				if (swipeGestureDetector)
				{
					int dx;
					int dy;
					mouseX = (int)Input.mousePosition.x;
					mouseY = (int)Input.mousePosition.y;
					dx = mouseX - mouseBeginDragX;
					dy = mouseY - mouseBeginDragY;
					bool dragH = false;
					bool dragV = false;
					// Horizontal is tested after vertical, so a drag past both thresholds reports
					// left or right.
					if ( Mathf.Abs(dy) > Screen.height/sensitivityY )
					{
						dragV = true;

						if ( dy < 0 )
							gestureLast = InputGesture.GESTURE_SWIPE_DOWN;
						else 
							gestureLast = InputGesture.GESTURE_SWIPE_UP;
					}
					
					if ( Mathf.Abs(dx) > Screen.width/sensitivityX )
					{
						dragH = true;

						if ( dx < 0 )
							gestureLast = InputGesture.GESTURE_SWIPE_LEFT;
						else 
							gestureLast = InputGesture.GESTURE_SWIPE_RIGHT;
					}
				}
			}

			
		}
		// A press that never became a drag reports release, unless it ends past a swipe threshold:
		// the vertical one (1% of the screen height) is below the drag's 20 pixels, so a short
		// flick up or down is still a swipe. A drag can still report a swipe too.
		if ( isMouseUp() )
		{
			if ( !mouseDrag )
				gestureLast = InputGesture.GESTURE_TOUCH_RELEASE;
			mouseDrag = false;
			mouseDragSmooth = false;
			if (swipeGestureDetector)
			{
				int dx;
				int dy;
				mouseX = (int)Input.mousePosition.x;
				mouseY = (int)Input.mousePosition.y;
				dx = mouseX - mouseBeginDragX;
				dy = mouseY - mouseBeginDragY;
				bool dragH = false;
				bool dragV = false;
				if ( Mathf.Abs(dy) > Screen.height/sensitivityY )
				{
					dragV = true;
					
					if ( dy < 0 )
						gestureLast = InputGesture.GESTURE_SWIPE_DOWN;
					else 
						gestureLast = InputGesture.GESTURE_SWIPE_UP;
				}
				
				if ( Mathf.Abs(dx) > Screen.width/sensitivityX )
				{
					dragH = true;
					
					if ( dx < 0 )
						gestureLast = InputGesture.GESTURE_SWIPE_LEFT;
					else 
						gestureLast = InputGesture.GESTURE_SWIPE_RIGHT;
				}
			}

			
		}


		mouseX = (int)Input.mousePosition.x;
		mouseY = (int)Input.mousePosition.y;
		// A held press checks its distance from the start point: a move of (12,16) is exactly 20
		// and stays a press, while (15,16) becomes a drag. This runs after the swipe checks, so
		// sampling and swipes begin on the following frame.
		if (mouseCurrent && !mouseDrag)
		{
			int dx;
			int dy;
			float tmp;
			mouseDragSmooth = true;
			dx = mouseX - mouseBeginDragX;
			dy = mouseY - mouseBeginDragY;
			tmp = dx*dx+dy*dy;
			if ( Mathf.Sqrt(tmp) > 20 )
				mouseDrag = true;
		}
	}

	public bool isMouseUp(){
		return ( ( mouseLast==true ) && ( mouseCurrent == false ) );
	}

	public bool isMouseDown(){
		return ( ( mouseLast==false ) && ( mouseCurrent == true ) );
	}

	public bool isMouseDragged()
	{
		return mouseDrag;
	}

	public bool isMouseDraggedSmooth()
	{
		return mouseDragSmooth;
	}
	
	public static InputManager instance;
}
