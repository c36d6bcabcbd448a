// The board mode scene of the example: Level_test. A rider with BoardSimulator stands at the edge of
// a ledge, beside a rock and a rail; TouchManager's page MAIN_GUI holds the touch controls (laid out
// on its 1920 x 1080 reference, placed by fractions of the screen or flush with its borders); a
// StrafeDetector reads the pointer and the tilt; a small switches window turns the debug panel and
// the tilt mode on and off. BoardReport prints what the mode reports, as a player would see it.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes {
    static void LevelTest() {
        // The ground ends 0.3 to the rider's right: a turn of about 37 degrees to the right takes
        // the board's front over the edge, and the rider is in the air.
        GameObject ledge = Make("Ledge", null, typeof(BoxCollider));
        ledge.transform.position = new Vector3(-4.85f, -0.5f, 0);
        ledge.GetComponent<BoxCollider>().size = new Vector3(10.3f, 1, 40);

        // A rail on the ledge: the trigger tagged Grind with its spline, an EndGrind trigger at its end.
        GameObject rail = Make("Rail", null, typeof(BoxCollider));
        rail.tag = "Grind";
        rail.transform.position = new Vector3(-5, 0.5f, 0);
        rail.GetComponent<BoxCollider>().isTrigger = true;
        rail.GetComponent<BoxCollider>().size = new Vector3(1, 1, 22);
        GameObject spline = Make("RailSpline", rail.transform, typeof(Spline));
        for (int i = 0; i < 3; i++)
            Make("RailNode" + i, spline.transform, typeof(SplineNode)).transform.position = new Vector3(-5, 0.6f, -10 + 10 * i);
        GameObject end = Make("RailEnd", null, typeof(BoxCollider));
        end.tag = "EndGrind";
        end.transform.position = new Vector3(-5, 0.5f, 9);
        end.GetComponent<BoxCollider>().isTrigger = true;
        end.GetComponent<BoxCollider>().size = new Vector3(1, 1, 2);

        // Behind the rider the ground reaches further right, so a left turn keeps the board's tail on
        // it past 37 degrees; at about 46 degrees the board meets a rock on its left: a fall.
        GameObject corner = Make("LedgeCorner", null, typeof(BoxCollider));
        corner.transform.position = new Vector3(0.5f, -0.5f, -0.4f);
        corner.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1, 0.7f);
        GameObject rock = Make("Rock", null, typeof(BoxCollider));
        rock.tag = "Rock";
        rock.transform.position = new Vector3(-0.96f, 0.5f, 0);

        // The rider; layer 8 is one that its ground rays ignore.
        GameObject rider = Make("Rider", null, typeof(BoxCollider), typeof(Rigidbody), typeof(BoardStatus), typeof(BoardSimulator));
        rider.layer = 8;
        rider.transform.position = new Vector3(0, 0.1f, 0);
        rider.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 1);
        var board = rider.GetComponent<BoardSimulator>();
        board.enableTouch = true;
        board.Logo = Texture("Logo", 640, 240);

        Make("HUD", null, typeof(GUIText)).GetComponent<GUIText>().text = "Board mode";
        Make("Snowboarder_INTRO");
        Make("Snowboarder_ENDING");

        var touch = Make("TouchManager", null, typeof(TouchManager)).GetComponent<TouchManager>();
        touch.menuItem = new GUIStyle { fontSize = 40 };
        touch.menuItemDisabled = new GUIStyle { fontSize = 40 };
        touch.menuItemTitle = new GUIStyle { fontSize = 60 };
        var X = TouchManager.XAlignementType.CENTER; var Y = TouchManager.YAlignementType.MIDDLE;
        touch.pages = new List<TouchManager.MenuManagerPage> { new TouchManager.MenuManagerPage {
            menuPage = TouchManager.MenuPageId.MAIN_GUI,
            buttons = new List<TouchManager.MenuManagerItem> {
                Item(TouchManager.ItemId.BUTTON_PAUSE, 0, 0, 96, TouchManager.XAlignementType.RIGHT_BORDER, TouchManager.YAlignementType.UPPER_BORDER, "PauseOn", true),
                Item(TouchManager.ItemId.BUTTON_RESET, 0.5f, 0, 96, X, TouchManager.YAlignementType.UPPER_BORDER),
                Item(TouchManager.ItemId.BUTTON_PAD, 0.15f, 0.7f, 256, X, Y, "PadKnob"),
                Item(TouchManager.ItemId.BUTTON_TRICK_1, 0.72f, 0.5f, 128, X, Y),
                Item(TouchManager.ItemId.BUTTON_TRICK_2, 0.84f, 0.5f, 128, X, Y),
                Item(TouchManager.ItemId.BUTTON_TRICK_3, 0.78f, 0.35f, 128, X, Y),
                Item(TouchManager.ItemId.BUTTON_BOOST, 0.85f, 0, 160, X, TouchManager.YAlignementType.LOWER_BORDER, tilt: TouchManager.Tilt.UP),
                Item(TouchManager.ItemId.BUTTON_GRIND_SX, 0, 0, 192, TouchManager.XAlignementType.LEFT_BORDER, TouchManager.YAlignementType.LOWER_BORDER, tilt: TouchManager.Tilt.LEFT),
                Item(TouchManager.ItemId.BUTTON_GRIND_DX, 0, 0, 192, TouchManager.XAlignementType.RIGHT_BORDER, TouchManager.YAlignementType.LOWER_BORDER, tilt: TouchManager.Tilt.RIGHT),
                Item(TouchManager.ItemId.GRIND_QUADRANT, 0.5f, 0.2f, 512, X, Y, button: false),
                Item(TouchManager.ItemId.GRIND_CURSOR, 0.5f, 0.2f, 48, X, Y, button: false),
                Item(TouchManager.ItemId.GRIND_ARROWS, 0.05f, 0.72f, 96, X, Y, button: false),
                Item(TouchManager.ItemId.GRIND_ARROWS, 0.95f, 0.72f, 96, X, Y, button: false),
            } } };

        var strafe = Make("StrafeDetector", null, typeof(StrafeDetector)).GetComponent<StrafeDetector>();
        strafe.enableUp = true;
        var report = Make("BoardReport", null, typeof(BoardReport)).GetComponent<BoardReport>();
        report.status = rider.GetComponent<BoardStatus>();
        report.touch = touch;
        report.strafe = strafe;

        // The board mode's switches, as in the Main menu's options.
        GameObject switches = Window("BoardSwitches", null, 10, false);
        switches.GetComponent<GUIWindow>().m_blockClick = false;
        var debug = switches.AddComponent<GUICallbackToggleBool>();
        debug.classname = "BoardSimulator"; debug.varname = "DebugInfoSceen";
        var tiltMode = switches.AddComponent<GUICallbackToggleBool>();
        tiltMode.classname = "BoardSimulator"; tiltMode.varname = "tiltMode";
        Button(switches, "options.debug", debug, 600, 10, 150, 40);
        Button(switches, "options.tilt", tiltMode, 760, 10, 150, 40);
    }

    /// <summary>A control of the touch page with a blank image of this size (on the 1920 x 1080 reference).</summary>
    static TouchManager.MenuManagerItem Item(TouchManager.ItemId id, float x, float y, int size, TouchManager.XAlignementType xAlign,
                                             TouchManager.YAlignementType yAlign, string secondImage = null, bool toggle = false,
                                             bool button = true, TouchManager.Tilt tilt = TouchManager.Tilt.NONE) {
        return new TouchManager.MenuManagerItem {
            buttonId = id, virtualPosition = new Rect(x, y, 0, 0), xAlignement = xAlign, yAlignement = yAlign,
            normalImage = Texture(id.ToString(), size, size), disabledImage = secondImage != null ? Texture(secondImage, 96, 96) : null,
            isButton = button, isToggle = toggle, tiltDirection = tilt, text = "",
        };
    }
}

/// <summary>The example's readout of the board mode: prints each change of the rider's status, of the
/// pause, of the touch buttons held, of the StrafeDetector's edge buttons, and its click and strafe
/// events.</summary>
public class BoardReport : MonoBehaviour {
    public BoardStatus status;
    public TouchManager touch;
    public StrafeDetector strafe;
    readonly Dictionary<string, bool> m_last = new Dictionary<string, bool>();

    void Start() {
        strafe.singleClick += () => Debug.Log("strafe: click");
        strafe.strafeSx += () => Debug.Log("strafe: left");
        strafe.strafeDx += () => Debug.Log("strafe: right");
        strafe.strafeUp += () => Debug.Log("strafe: up");
        strafe.strafeDown += () => Debug.Log("strafe: down");
    }

    void LateUpdate() {
        Watch("paused", BoardSimulator.paused);
        Watch("tilt mode", BoardSimulator.tiltMode);
        Watch("grounded", status.isGrounded);
        Watch("crouching", !status.isUp);
        Watch("trick1", status.trick1);
        Watch("trick2", status.trick2);
        Watch("trick3", status.trick3);
        Watch("grinding", status.grind);
        Watch("fallen", status.fall);
        foreach (TouchManager.MenuManagerItem b in touch.pages[0].buttons)
            if (b.isButton) Watch(b.buttonId + " pressed", b.isPressed);
        Watch("edge left", StrafeDetector.sxPressed);
        Watch("edge right", StrafeDetector.dxPressed);
        Watch("edge up", StrafeDetector.upPressed);
        Watch("edge down", StrafeDetector.downPressed);
    }

    void Watch(string what, bool value) {
        if (m_last.TryGetValue(what, out bool last) && last == value) return;
        if (m_last.ContainsKey(what) || value) Debug.Log("board: " + what + " " + value);
        m_last[what] = value;
    }
}
