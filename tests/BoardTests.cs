// Board mode (scene Level_test): BoardSimulator, TouchManager, StrafeDetector.
// Screen 1024 x 768, mouse coordinates from the bottom left. On the touch page's 1920-wide reference
// the pad's centre is at (154, 230), 68 px to its edge; boost at (870, 43), pause at (998, 742),
// reset at (512, 742), the grind buttons at (51, 51) and (973, 51).
using System.Linq;
using UnityEngine;
using Xunit;
using Item = TouchManager.MenuManagerItem;
using Id = TouchManager.ItemId;

public class BoardTests {
    /// <summary>
    /// Looked up anew on every use, so after the reset reload these helpers reach the new Rider and
    /// TouchManager rather than the destroyed ones.
    /// </summary>
    static BoardStatus Status { get { return GameObject.Find("Rider").GetComponent<BoardStatus>(); } }
    static TouchManager Touch { get { return Object.FindObjectOfType<TouchManager>(); } }
    static Item Button(Id id) { return Touch.GetItemById(id); }
    /// <summary>
    /// True when any entry drawn in the last simulated frame has this texture name as its text.
    /// </summary>
    static bool Drawn(string texture) { return Simulation.Drawn.Any(d => d.text == texture); }

    /// <summary>Level_test with the intro tapped away and the fades over.</summary>
    static void Ride() {
        // tiltMode is set on the class, not on a scene object, so each test sets it before
        // Game.Start and the tilt test switches it back at its end.
        BoardSimulator.tiltMode = false;
        Game.Start("Level_test");
        // The tap ends the intro; 2.5 s covers the 1 s fade-out and the whole 1 s fade-in, so play
        // has resumed when Ride returns.
        Game.Play("click 512 400", "wait 2.5");
    }

    [Fact]
    public void BoardStartsInTheIntroThenSteersWithThePadCrouchesAndPicksTricksInTheAir() {
        BoardSimulator.tiltMode = false;
        Game.Start("Level_test");
        // Before the first tap the game is paused, with no pad drawn and no HUD object.
        Assert.True(BoardSimulator.paused);
        Assert.False(Drawn("BUTTON_PAD"));
        Assert.Null(GameObject.Find("HUD"));
        Game.Play("click 512 400", "wait 2.5");
        Assert.Null(GameObject.Find("Snowboarder_INTRO"));
        Assert.NotNull(GameObject.Find("HUD"));
        Assert.False(BoardSimulator.paused);

        // The pointer sits 36 px right of the pad's centre; 36 / 68 gives the 0.53 of pad.
        Game.Play("mouse 154 230", "press", "mouse 190 230", "wait 0.3");
        Assert.InRange(Status.steer, 0.3f, 0.35f);     // pad 0.53 less the 0.2 dead zone
        // Steering right turns the rider's yaw above zero.
        Assert.True(GameObject.Find("Rider").transform.eulerAngles.y > 1f);
        // Holding boost lowers the rider (isUp false); releasing it stands the rider up again.
        Game.Play("release", "mouse 870 43", "press", "wait 0.1");
        Assert.False(Status.isUp);
        Game.Play("release", "wait 0.1");
        Assert.True(Status.isUp);
        // No trick button is drawn while the rider is on the ground.
        Assert.False(Drawn("BUTTON_TRICK_1"));

        // Hard right turns the board's front over the ledge's edge: the rider is in the air.
        Game.Play("mouse 220 230", "press", "wait 1.5", "mouse 110 230", "wait 0.1");
        Assert.False(Status.isGrounded);
        Assert.True(Status.trick1);
        Assert.True(Drawn("BUTTON_TRICK_1"));
        // 40 px below the centre, about 0.59 of pad downward.
        Game.Play("mouse 154 190", "wait 0.1");     // a loop is cancelled this close to the ground
        Assert.False(Status.trick1 || Status.trick3);
    }

    [Fact]
    public void KeyboardModeSteersWithTheArrowKeysCrouchesWithSpaceBrakesAndEscapePausesAndResumes() {
        BoardSimulator.tiltMode = false;
        Game.Start("Level_test");
        // With touch off, BoardSimulator reads only the keyboard; Space ends the intro as a tap
        // does.
        Object.FindObjectOfType<BoardSimulator>().enableTouch = false;
        Game.Play("key Space down", "key Space up", "wait 2.5", "key RightArrow down", "wait 0.3");
        Assert.True(Status.steer > 1.5f);
        Game.Play("key RightArrow up", "key Space down");
        Assert.False(Status.isUp);
        Game.Play("key Space up", "key DownArrow down");
        // The down arrow brakes.
        Assert.True(Status.brake);
        // A first Escape pauses and a second resumes.
        Game.Play("key DownArrow up", "key Escape down", "key Escape up", "wait 0.3");
        Assert.True(BoardSimulator.paused);
        Game.Play("key Escape down", "key Escape up", "wait 0.1");
        Assert.False(BoardSimulator.paused);
    }

    [Fact]
    public void WithNoTouchManagerTheKeyboardRiderGrindsDriftsOffAndFallsWithoutErrors() {
        BoardSimulator.tiltMode = false;
        Game.Start("Level_test");
        GameObject rider = GameObject.Find("Rider");
        // Removing TouchManager and adding a fresh BoardSimulator makes the rider start with no
        // touch buttons at all.
        Object.DestroyImmediate(Touch.gameObject);
        Object.DestroyImmediate(rider.GetComponent<BoardSimulator>());
        rider.AddComponent<BoardSimulator>();          // keyboard mode, finding no touch buttons
        Game.Play("key Space down", "key Space up", "wait 2.5");
        // This spot starts a grind within 0.1 s; the grind test puts the rider at the same place.
        rider.transform.position = new Vector3(-5, 0.1f, -9);
        Game.Play("wait 0.1");
        Assert.True(Status.grind);
        Game.Play("wait 2.5");
        Assert.True(Status.fall);
        Assert.True(rider.transform.position.z < 8f);   // off by the drift, before the rail's end
        // The run must log no exception although every touch button is gone.
        Assert.DoesNotContain(Simulation.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void GrindButtonsPushTheCursorAndTheDriftThrowsTheRiderOff() {
        Ride();
        GameObject.Find("Rider").transform.position = new Vector3(-5, 0.1f, -9);
        Game.Play("wait 0.1");
        Assert.True(Status.grind);
        // While grinding, the pad is hidden and the grind buttons and cursor are shown.
        Assert.False(Button(Id.BUTTON_PAD).isActive);
        Assert.True(Button(Id.BUTTON_GRIND_SX).isActive && Button(Id.GRIND_CURSOR).isActive);
        // Holding the left grind button for 0.3 s pushes the cursor left of the middle.
        Game.Play("mouse 51 51", "press", "wait 0.3");
        float pushed = Button(Id.GRIND_CURSOR).virtualPosition.x;
        Assert.True(pushed < 0.5f);
        Game.Play("release", "wait 0.5");
        Assert.True(Button(Id.GRIND_CURSOR).virtualPosition.x < pushed);     // drifting on outward
        Game.Play("wait 1.5");
        Assert.True(Status.fall);
        Assert.False(Status.grind);
        Assert.True(Button(Id.GRIND_CURSOR).virtualPosition.x < 0.4f);     // off by the drift, before the rail's end
    }

    [Fact]
    public void PauseFadesTheControlsOutASecondTapResumesAndResetReloadsLevelTest() {
        Ride();
        Assert.True(Drawn("BUTTON_PAUSE"));
        GameObject rider = GameObject.Find("Rider");
        Game.Play("click 998 742");
        Assert.True(BoardSimulator.paused);
        // Just after the tap PauseOn is drawn partly transparent, part way through its fade; half
        // a second later neither it nor the reset button is drawn.
        Assert.InRange(Simulation.Drawn.First(d => d.text == "PauseOn").color.a, 0.1f, 0.99f);
        Game.Play("wait 0.5");
        Assert.False(Drawn("PauseOn") || Drawn("BUTTON_RESET"));
        // A second tap on the pause button resumes play and brings the pad back.
        Game.Play("click 998 742", "wait 0.5");
        Assert.False(BoardSimulator.paused);
        Assert.True(Drawn("BUTTON_PAD"));
        // Reset reloads Level_test: a new Rider object is made and the intro shows again.
        Game.Play("click 512 742");
        Assert.Equal("Level_test", Application.loadedLevelName);
        Assert.NotSame(rider, GameObject.Find("Rider"));
        Assert.NotNull(GameObject.Find("Snowboarder_INTRO"));
    }

    [Fact]
    public void AFallFadesOutTwoSecondsLaterAndTheRiderComesBackWithThePad() {
        Ride();
        // 86 is 68 px left of centre, a full left turn.
        Game.Play("mouse 86 230", "press", "wait 1.5", "release");     // a hard left turn into the rock
        Assert.True(Status.fall);
        Assert.False(Button(Id.BUTTON_PAD).isActive);
        // 1.5 s after the fall the rider is still down.
        Game.Play("wait 1.5");
        Assert.True(Status.fall);
        Game.Play("wait 2.5");                     // 2 s, the 1 s fade-out, then the fade-in
        Assert.False(Status.fall);
        Assert.False(BoardSimulator.paused);
        Assert.True(Drawn("BUTTON_PAD"));
    }

    [Fact]
    public void PadPositionAndASwipeUpComeFromThePointerAndAMissedPressMovesThePad() {
        Ride();
        // 67 px right and 34 px down from the centre: 67 / 68 is about 0.99 and 34 / 68 is 0.5.
        Game.Play("mouse 154 230", "press", "mouse 221 196");
        Assert.InRange(Touch.GetPadPos().x, 0.98f, 1.02f);
        Assert.InRange(Touch.GetPadPos().y, 0.48f, 0.52f);   // GUI y grows downward
        Game.Play("release");
        // Once released, the pad reports no position.
        Assert.Equal(Vector2.zero, Touch.GetPadPos());
        // A press on no button moves the pad to it: 512 / 1024 and 384 / 768 give (0.5, 0.5).
        Game.Play("click 512 384");
        Assert.Equal(new Vector2(0.5f, 0.5f), Button(Id.BUTTON_PAD).virtualPosition.position);
        // A 75 px drag upward from a press on the boost button reads as a swipe up; release clears
        // it.
        Game.Play("mouse 870 5", "press", "mouse 870 80");
        Assert.Equal(TouchManager.Tilt.UP, Button(Id.BUTTON_BOOST).swipeDirection);
        Game.Play("release");
        Assert.Equal(TouchManager.Tilt.NONE, Button(Id.BUTTON_BOOST).swipeDirection);
    }

    [Fact]
    public void AToggleFlipsOncePerPressAndTwoFingersDoNotPressItTwice() {
        Ride();
        // Held for 0.3 s the toggle flips once, not once a frame; the next press and release flips
        // it back.
        Game.Play("mouse 998 742", "press", "wait 0.3");
        Assert.True(Button(Id.BUTTON_PAUSE).isPressed);
        Game.Play("release", "press", "release");
        Assert.False(Button(Id.BUTTON_PAUSE).isPressed);
        // Two fingers that begin on the button in the same frame flip it once, so it ends up
        // pressed.
        Simulation.SetTouch(1, 995, 740, TouchPhase.Began);
        Simulation.SetTouch(2, 1000, 745, TouchPhase.Began);
        Simulation.Step();
        Assert.True(Button(Id.BUTTON_PAUSE).isPressed);
        Game.Play("touch 1 300 300 Moved", "touch 2 998 742 Ended", "touch 2 998 742 Began");
        Assert.False(Button(Id.BUTTON_PAUSE).isPressed);     // a tap while another finger rests
    }

    [Fact]
    public void StrafeDetectorReportsAClickAndOneDirectionPerPressRightFirstAndEdgeBandsAreButtons() {
        Ride();
        Simulation.Log.Clear();
        // One log entry per press: a click, then each swipe's direction; for the 188 px right, 200
        // px up diagonal the test expects right.
        Game.Play("click 512 400", "swipe 512 400 650 400", "swipe 512 400 370 400",
                  "swipe 512 300 700 500", "swipe 512 300 512 500", "swipe 512 450 512 250",
                  "mouse 512 400", "press", "mouse 650 400", "release", "wait 0.2");     // a quick drag: no click
        Assert.Equal(new[] { "strafe: click", "strafe: right", "strafe: left", "strafe: right", "strafe: up", "strafe: down", "strafe: right" },
                     Simulation.Log.Where(l => l.StartsWith("strafe")));
        Simulation.Log.Clear();
        // Presses on the edge bands set the side and up flags instead of logging a strafe.
        Game.Play("mouse 100 740", "press");             // a corner counts as the side
        Assert.True(StrafeDetector.sxPressed && !StrafeDetector.upPressed);
        Game.Play("release", "mouse 300 740", "press");
        Assert.True(StrafeDetector.upPressed);
        Game.Play("release", "mouse 900 400", "press");
        Assert.True(StrafeDetector.dxPressed);
        // A press on an edge band held 0.3 s clears its flag on release and never logs a click.
        Game.Play("wait 0.3", "release");
        Assert.False(StrafeDetector.dxPressed);
        Assert.DoesNotContain("strafe: click", Simulation.Log);
    }

    [Fact]
    public void InTiltModeTiltPastAQuarterPressesTheTiltButtonsAndSteers() {
        Ride();
        // Switching to tilt mode hides the pad.
        Game.Play("click 835 738");                  // the tilt mode switch
        Assert.True(BoardSimulator.tiltMode);
        Assert.False(Button(Id.BUTTON_PAD).isActive);
        // An x tilt of -0.24 is just short of the quarter and presses nothing.
        Game.Play("tilt -0.24 0 -1", "wait 0.1");
        Assert.False(Button(Id.BUTTON_GRIND_SX).isPressed);
        // At -0.25 the pad reads 2 x -0.25 = -0.5, which is -0.3 past the 0.2 dead zone.
        Game.Play("tilt -0.25 0 -1", "wait 0.3");
        Assert.True(Button(Id.BUTTON_GRIND_SX).isPressed);
        Assert.InRange(Status.steer, -0.32f, -0.28f);       // pad = 2 x tilt, less the dead zone
        // An x tilt of 0.3 presses the right grind button and releases the left; a y tilt of -0.3
        // presses boost, lowering the rider.
        Game.Play("tilt 0.3 -0.3 -1", "wait 0.1");
        Assert.True(Button(Id.BUTTON_GRIND_DX).isPressed && Button(Id.BUTTON_BOOST).isPressed && !Button(Id.BUTTON_GRIND_SX).isPressed);
        Assert.False(Status.isUp);
        BoardSimulator.tiltMode = false;
    }

    [Fact]
    public void ATapEndsTheIntroAndPlayResumesHalfwayThroughTheFadeIn() {
        BoardSimulator.tiltMode = false;
        Game.Start("Level_test");
        // 1.45 s after the tap play is still paused; 0.2 s later it has resumed.
        Game.Play("mouse 512 400", "press", "wait 1.45");      // 1 s fade-out, two frames, then the fade-in
        Assert.True(BoardSimulator.paused);
        Game.Play("wait 0.2");                                // past half the 1 s fade-in
        Assert.False(BoardSimulator.paused);
    }
}
