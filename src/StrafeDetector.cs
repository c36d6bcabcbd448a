/*
 * Turns mouse button 0 into gestures in a 480 by 320 reference space and reports them through
 * events and static flags. Each Update compares the button with the previous frame and calls the
 * begin, end or move handler. A press in a side band only sets a static pressed flag. A press in
 * the middle starts a gesture that can end as a strafe, a single click or a drag. The static tilt
 * value is refreshed every frame and read by TouchManager.
 */
using UnityEngine;

/// <summary>
/// Detects mouse-based events on a rectangular area
/// </summary>
public class StrafeDetector : MonoBehaviour {
    
    public delegate void clickEvent();
    public delegate void posEvent(float dx, float dy);
    
    public event clickEvent strafeSx;
    public event clickEvent strafeDx;
    public event clickEvent strafeUp;
    public event clickEvent strafeDown;
    public event clickEvent singleClick;
    public event clickEvent endClick;
    public event posEvent strafeBegin;
    public event posEvent strafeMove;
    public event posEvent strafeEnd;

    /// <summary>
    /// Update rescales mouse positions into this space, so the band limits and the STEADY and
    /// SENSIB thresholds keep the same units on any screen size.
    /// </summary>
    private const int refDimX = 480;
    private const int refDimY = 320;
    private const int STEADY = 8;
    private const int SENSIB = 50; // sensibility for strafe detection
    private bool isActive = true;
    private bool pressed;
    private bool focus;
    private float clickDelay;
    private bool clicked;
    private bool moved;
    private bool released;
    private float startX;
    private float startY;

    [HideInInspector] public bool canProcess = true;
    /// <summary>
    /// Static, so all instances and other classes share these flags. Each is true only while the
    /// button stays held after a press that began inside its band.
    /// </summary>
    public static bool dxPressed;
    private float x1, x2;
    public float strafeAreaWidth = 0.6f;
    public static bool sxPressed = false;
    public bool enableUp;
    public static bool upPressed;
    public static bool downPressed;
    private float y1, y2;

    private Vector3 beginTilt;
    public static Vector3 tilt;

    public void Start() {
        canProcess = true;
        isActive = true;
        pressed = false;
        focus = false;
        clickDelay = 0f;
        clicked = false;
        moved = false;
        released = false;
        sxPressed = false;
        dxPressed = false;
        // With the default width of 0.6, x1 = 0.2 * 480 = 96 and x2 = 0.8 * 480 = 384. y1 and y2
        // come out as 64 and 256.
        x1 = (1 - strafeAreaWidth) / 2;
        x2 = 1 - x1;
        x1 *= refDimX;
        x2 *= refDimX;

        upPressed = false;
        downPressed = false;
        y1 = (1 - strafeAreaWidth) / 2;
        y2 = 1 - y1;
        y1 *= refDimY;
        y2 *= refDimY;

        beginTilt = Input.acceleration;
        tilt = Vector3.zero;
    }
    
    public void reset() {
        focus = false;
        pressed = false;
        clicked = false;
        sxPressed = false;
        dxPressed = false;
        upPressed = false;
        downPressed = false;
    }

    /// <summary>
    /// Horizontal displacement is tested first, so a diagonal drag past 50 units on both axes fires
    /// only the left or right strafe. Clearing focus stops onMouseMove from calling this again, so
    /// each gesture fires at most one strafe.
    /// </summary>
    private void updatePos(float x, float y) {
        if (!moved) {
            if (Mathf.Abs(x - startX) > STEADY || Mathf.Abs(y - startY) > STEADY) {
                moved = true;
                if (strafeBegin != null) strafeBegin(x - startX, y - startY);
            }
        }
        if (x > startX + SENSIB) {
            if (strafeDx != null) strafeDx();
            focus = false;
        } else if (x < startX - SENSIB) {
            if (strafeSx != null) strafeSx();
            focus = false;
        } else if (y > startY + SENSIB) {
            if (strafeUp != null) strafeUp();
            focus = false;
        } else if (y < startY - SENSIB) {
            if (strafeDown != null) strafeDown();
            focus = false;
        }
    }

    private void onMouseBegin(Vector3 pos) {
        if (!isActive) return;
        if (pos.x < x1) {
            sxPressed = true;
            return;
        } else if (pos.x > x2) {
            dxPressed = true;
            return;
        }
        if (enableUp) {
            // Input.mousePosition y grows upward, so y below y1 is the bottom band.
            if (pos.y < y1) {
                downPressed = true;
                return;
            } else if (pos.y > y2) {
                upPressed = true;
                return;
            }
        }
        startX = pos.x;
        startY = pos.y;
        focus = true;
        clicked = true;
        moved = false;
        released = false;
        clickDelay = 0f;
    }

    /// <summary>
    /// Runs every frame the button state is unchanged, even when it is not held. strafeMove depends
    /// on moved rather than focus, so it keeps firing after a strafe.
    /// </summary>
    private void onMouseMove(Vector3 pos) {
        if (!isActive) return;
        if (moved && strafeMove != null) strafeMove(pos.x - startX, pos.y - startY);
        if (focus) updatePos(pos.x, pos.y);
    }

    private void onMouseEnd(Vector3 pos) {
        if (!isActive) return;
        sxPressed = false;
        dxPressed = false;
        upPressed = false;
        downPressed = false;
        // The release point gets one last updatePos, so a swipe finished between two frames still
        // strafes. released is set only if no strafe fired earlier, and it is what later raises
        // endClick.
        if (focus) {
            released = true;
            updatePos(pos.x, pos.y);
            focus = false;
        }
        // A drag is no click: clicked is dropped with moved, before the click timer in Update.
        if (moved) {
            moved = false;
            clicked = false;
            if (strafeEnd != null) strafeEnd(pos.x - startX, pos.y - startY);
        }
    }

    public void Update() {
        tilt = Input.acceleration - beginTilt;
        // While canProcess is false, pressed is not refreshed, so a press or release in that time
        // is seen as an edge once processing resumes.
        if (!canProcess) return;
        Vector3 pos = Vector3.zero;
        // wasPressed holds the state from the previous frame. Comparing it with the current one
        // gives the press and release edges.
        bool wasPressed = pressed;
        pressed = Input.GetMouseButton(0);
        pos.x = Input.mousePosition.x / Screen.width * refDimX;
        pos.y = Input.mousePosition.y / Screen.height * refDimY;

        if (pressed != wasPressed) {
            if (pressed) // begin of event
                onMouseBegin(pos);
            else
                onMouseEnd(pos);
        }
        else
            onMouseMove(pos);

        // Example: a still tap released after 0.1 s fires singleClick in the release frame and
        // endClick the frame after. A press held 0.2 s fires singleClick while still held.
        if (clicked) {
            clickDelay += Time.deltaTime;
            if (clickDelay > 0.15f  || released) {
                clicked = false;
                if (!moved  &&  singleClick != null)
                    singleClick();
            }
        }
        else if (released) {
            released = false;

            if (endClick != null)
                endClick ();
        }
    }
}
