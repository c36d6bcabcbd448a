/*
 * Lays out, draws and hit-tests on-screen controls grouped into pages, fades them out while
 * BoardSimulator.paused is set, and exposes their state through IsPressed, GetPadPos, AnyClicked
 * and two missed-click events. Each Update scales fonts to screen width, reads input through the
 * multi-touch path when more than one touch is down and through the mouse path otherwise, then
 * advances the fade and any page switch. OnGUI calls RenderButtons, which computes each item's
 * pixel rect and stores it in hitTesting. The next Update tests the pointer against those stored
 * rects, so an item can only be hit after it has been drawn. Pointer coordinates use GUI space,
 * with y growing downward.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchManager : MonoBehaviour {

    public enum ItemId {
        TITLE,
	    LOGO,
        BUTTON_PAUSE,
        BUTTON_PAD,
	    BUTTON_TRICK_1,
	    BUTTON_TRICK_2,
	    BUTTON_TRICK_3,
        BUTTON_GRIND_SX,
        BUTTON_GRIND_DX,
        GRIND_QUADRANT,
        GRIND_CURSOR,
        BUTTON_BOOST,
        BUTTON_RESET,
        GRIND_ARROWS
    }
    
    public enum XAlignementType {
        CENTER,
        LEFT_BORDER,
        RIGHT_BORDER
    }
    
    public enum YAlignementType {
        MIDDLE,
        UPPER_BORDER,
        LOWER_BORDER
    }
    
    /// <summary>
    /// Serves two roles: an item's tiltDirection picks the accelerometer axis that presses it, and
    /// swipeDirection reports a drag. Only NONE and UP are ever assigned to swipeDirection.
    /// </summary>
    public enum Tilt {
        NONE,
        UP,
        LEFT,
        DOWN,
        RIGHT
    }
    
    public enum MenuPageId {
        MAIN_GUI,
        NONE // fade-out page
    }
    
    [System.Serializable]
    public class MenuManagerItem {
        public ItemId buttonId;
        /// <summary>
        /// x and y are fractions of screen width and height. width and height change meaning by
        /// item kind: a per-item image scale, a knob-scaled label offset, or a raw pixel label
        /// offset (see RenderButtons).
        /// </summary>
        public Rect virtualPosition;
        [HideInInspector]
        public Rect position;
        public XAlignementType xAlignement;
        public YAlignementType yAlignement;
        public Texture2D normalImage;
        public Texture2D disabledImage;
        [HideInInspector]
        public MenuPageId menuPage;
        /// <summary>
        /// Pixel rect in GUI coordinates, rewritten on each RenderButtons pass and read by the
        /// input checks in the following Update.
        /// </summary>
        [HideInInspector]
        public Rect hitTesting;
        [HideInInspector]
        public bool isPressed;
        [HideInInspector]
        public Vector2 clickPos;
        [HideInInspector]
        public Tilt swipeDirection;
        [HideInInspector]
        public bool isActive = true;
        [HideInInspector]
        public bool isVisible = true;
        public bool isButton;
        public bool isToggle;
        public KeyCode key;
        public Tilt tiltDirection;
        public string text;
    }

    [System.Serializable]
    public class MenuManagerPage {
        public MenuPageId menuPage;
        public List<MenuManagerItem> buttons;
    }

    /// <summary>
    /// knobSize is Screen.width / 1920, so on a 960-pixel-wide screen fonts, images and swipe
    /// distances are halved.
    /// </summary>
    private const float RefDimX = 1920;
    private const float RefDimY = 1080;

    public MenuPageId menuPageCurr;
    protected MenuPageId menuPageNext;
    protected MenuManagerPage menuPageCurrent;

    public GUIStyle menuItem;
    public GUIStyle menuItemDisabled;
    public GUIStyle menuItemTitle;
    public List<MenuManagerPage> pages;

    /// <summary>
    /// fadeAlpha runs from 0 to 1 and fadeDir is +1 or -1. At 2 units per second a full fade takes
    /// 0.5 s.
    /// </summary>
    protected bool fade;
    protected float fadeAlpha;
    protected float fadeDir;
    
    /// <summary>
    /// True while fully faded out. It starts true, so the first unpaused Update begins a fade-in.
    /// </summary>
    private bool hidden;

    protected Vector2 pointer;
    protected bool clickOld;
    protected bool clickNew;
    private Vector2 padPos = Vector2.zero;

    private bool anyClick = false;
    public bool forceMenuPage; // used for web testing to show/hide gui
    protected float menuTimer;

    /// <summary>
    /// Base font sizes from Start, so each frame scales from the originals rather than from the
    /// already scaled size.
    /// </summary>
    protected int menuItemFontSize;
    protected int menuItemDisabledFontSize;
    protected int menuItemTitleFontSize;
    
    public delegate void posEvent(Vector2 pos);
    public delegate void emptyEvent();
    /// <summary>
    /// Raised only by the mouse path: missedClick when a press begins on no button, missedRelease
    /// on any release of the mouse button.
    /// </summary>
    public event TouchManager.posEvent missedClick;
    public event TouchManager.emptyEvent missedRelease;

    /// <summary>
    /// The request takes effect in UpdateMenu, which runs only while the controls are visible and
    /// not fading.
    /// </summary>
    public void SetNextPage(MenuPageId next) {
        menuPageNext = next;
    }

    /// <summary>
    /// Returns the first page with the id, or null when none has it.
    /// </summary>
    MenuManagerPage GetPage(MenuPageId _id) {
        foreach (MenuManagerPage mp in pages) {
            if (mp.menuPage == _id)
                return mp;
        }
        return null;
    }

    /// <summary>
    /// Stamps each item with its owning page id, which the per-item page filters in the input and
    /// render loops depend on.
    /// </summary>
    private void Start() {
        menuPageNext = menuPageCurr;
        menuPageCurrent = GetPage(menuPageCurr);
        menuTimer = 0;
        fade = false;
        fadeAlpha = 0f;
        fadeDir = 1f;
        hidden = true;

        padPos = Vector2.zero;
        
        foreach (MenuManagerPage mp in pages) {
            foreach (MenuManagerItem b in mp.buttons) {
                b.menuPage = mp.menuPage;
                b.isActive = true;
                b.isVisible = true;
            }
        }

        ResetNewPage(menuPageCurr);
        menuItemFontSize = menuItem.fontSize;
        menuItemDisabledFontSize = menuItemDisabled.fontSize;
        menuItemTitleFontSize = menuItemTitle.fontSize;
    }

    void FadeOut() {
        fade = true;
        fadeDir = -1;
    }

    void FadeIn() {
        hidden = false;
        fade = true;
        fadeDir = 1;
    }
    
    void PageChanged() {
        ResetNewPage(menuPageNext);        
    }

    void ResetNewPage(MenuPageId page) {
        MenuManagerPage mp;
        
        foreach (MenuManagerPage mp2 in pages) {
            if (mp2.menuPage != page)
                continue;
            mp = mp2;
            foreach (MenuManagerItem b in mp.buttons) {
                if (!b.isButton)
                    continue;
            }
        }
    }

    /// <summary>
    /// On a page change the timer restarts and menuPageCurrent is looked up again, so the input and
    /// render loops switch to the new page's items.
    /// </summary>
    void UpdateMenu() {
        if (menuPageCurr != menuPageNext) {
            PageChanged();
            menuTimer = 0;
            menuPageCurr = menuPageNext;
            menuPageCurrent = GetPage(menuPageCurr);
        }
        
    }

    void Update() {
        float knobSize = Screen.width / RefDimX;
        menuItem.fontSize = (int)( menuItemFontSize * knobSize );
        menuItemDisabled.fontSize = (int)(menuItemDisabledFontSize * knobSize);
        menuItemTitle.fontSize = (int)(menuItemTitleFontSize * knobSize);

        // FillInputData runs only on this branch. In the multi-touch path, clickNew is set per
        // touch instead.
        if ( Input.touchCount > 1)
            CheckButtonsMulti();
         else {
            FillInputData();
            CheckButtons();
        }

        menuTimer += Time.deltaTime;

        // A new fade starts only when none is running, so a pause during a fade-in waits until
        // alpha reaches 1.
        if (fade == false) { // actually, no fade
            if (BoardSimulator.paused  &&  !hidden)
                FadeOut();
            else if (!BoardSimulator.paused  &&  hidden)
                FadeIn();
        }

        if (fade) {
            // At 60 frames per second alpha moves about 0.033 per frame and reaches the limit
            // after about 30 frames, where it is clamped.
            fadeAlpha += fadeDir * Time.deltaTime * 2;
            if (fadeDir < 0) {
                if (fadeAlpha <= 0) {
                    fade = false;
                    fadeAlpha = 0;
                    hidden = true;
                }
            } else {
                if (fadeAlpha >= 1) {
                    fade = false;
                    fadeAlpha = 1;
                }
            }
        } else {
            if (!hidden)
                UpdateMenu();
        }
        
    }

    void FillInputData()
    {

        // clickOld keeps the previous frame's state, so CheckButtons can detect press and release
        // edges.
        clickOld = clickNew;
        
        pointer.x = Input.mousePosition.x;
        // Flips y into GUI space. For example, on a 1080-high screen a mouse y of 1000 gives a
        // pointer.y of 80.
        pointer.y = Screen.height - Input.mousePosition.y;
        clickNew = Input.GetMouseButton(0);
        anyClick = clickNew;
    }

    /// <summary>
    /// BUTTON_RESET loads the scene "Level_test". Every action stores the pointer as the item's
    /// clickPos, the base for swipe detection.
    /// </summary>
    void DoAction(MenuManagerItem b) {
        bool doFadeOut = false;
        if (b.buttonId == ItemId.BUTTON_RESET)
            Application.LoadLevel("Level_test");
        else if (b.buttonId == ItemId.BUTTON_PAD) {
        }

        b.clickPos = pointer;
        if (doFadeOut)
            FadeOut();
    }

    public bool AnyClicked() {
        return anyClick;
    }

    /// <summary>
    /// Uses GetItemById, so it reports the first item with that id across all pages, whatever page
    /// is current, and false when none exists.
    /// </summary>
    public bool IsPressed(ItemId id) {
        MenuManagerItem b = GetItemById(id);
        if (b != null)
            return b.isPressed;
        return false;
    }

    public MenuManagerItem GetItemById(ItemId id) {
        foreach (MenuManagerPage mp in pages) {
            foreach (MenuManagerItem b in mp.buttons) {
                if (b.buttonId == id)
                    return b;
            }
        }
        return null;
    }
    
    public List<MenuManagerItem> GetAllItemsById(ItemId id) {
        List<MenuManagerItem> result = new List<MenuManagerItem>();
        
        foreach (MenuManagerPage mp in pages) {
            foreach (MenuManagerItem b in mp.buttons) {
                if (b.buttonId == id)
                    result.Add(b);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first active button on the current page whose hit rect holds the pointer.
    /// </summary>
    MenuManagerItem GetItemBelowPointer() {
        foreach (MenuManagerPage mp in pages) {
            if (mp.menuPage != menuPageCurr)  {
                continue;
            }
            foreach (MenuManagerItem b in mp.buttons) {
                if (b.menuPage != menuPageCurr) {
                    continue;
                }
                if (!b.isButton) {
                    continue;
                }
                if (!b.isActive) {
                    continue;
                }
                if (b.hitTesting.Contains(pointer))
                {
                    return b;
                }
            }
        }        
        return null;
    }

    /// <summary>
    /// Unlike GetItemBelowPointer, it also returns non-button and inactive items.
    /// </summary>
    MenuManagerItem GetAnyItemBelowPointer() {
        foreach (MenuManagerItem b in menuPageCurrent.buttons) {
            if (b.menuPage != menuPageCurr) {
                continue;
            }
            if (b.hitTesting.Contains(pointer)) {
                return b;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Inside the pad, each axis runs from about -1 to 1 and y is positive downward. Example: a 200
    /// by 200 pad centered at (300, 800) with the pointer at (350, 800) gives (0.5, 0).
    /// </summary>
    public Vector2 GetPadPos() {
        return padPos;
    }

    /// <summary>
    /// Left wins over right and down over up. Down gives +1 to match the downward GUI y used by
    /// PadUpdatePos.
    /// </summary>
    void PadUpdateKey() {
        if (Input.GetKey(KeyCode.LeftArrow)) {
            padPos.x = -1;
        } else if (Input.GetKey(KeyCode.RightArrow)) {
            padPos.x = 1;
        } else
            padPos.x = 0;
        
        if (Input.GetKey(KeyCode.DownArrow))
            padPos.y = 1;
        else
            if (Input.GetKey(KeyCode.UpArrow))
                padPos.y = -1;
            else
                padPos.y = 0;
    }

    void PadUpdatePos( MenuManagerItem butt ) {
        Vector2 v = pointer - butt.hitTesting.center;
        
        v.x /= butt.position.width / 2;
        v.y /= butt.position.height / 2;
        
        padPos.x = v.x;
        padPos.y = v.y;
    }
    
    /// <summary>
    /// If the mouse is still held but has slid off the pad, isPressed is false and clickNew is
    /// true, so padPos keeps its last value until release.
    /// </summary>
    void PadUpdate( MenuManagerItem butt ) {
        if (butt.isPressed)
            PadUpdatePos( butt );
        else if (!clickNew)
            padPos = Vector2.zero;
    }

    void CheckButtons() {
        MenuManagerItem butt;
        float knobSize = Screen.width / RefDimX;
        // True only on the frame the mouse button goes down.
        bool action = !clickOld  &&  clickNew;
        bool touched = false;
        
        foreach (MenuManagerItem b in menuPageCurrent.buttons) {
            butt = b;
            if (butt.menuPage != menuPageCurr) {
                continue;
            }
            if (!butt.isButton) {
                continue;
            }
            // As in CheckButtonsMulti, a swipe holds only for the frames that the drag is up.
            butt.swipeDirection = Tilt.NONE;

            // In tilt mode, a button with a tilt direction follows the accelerometer offset and
            // ignores the pointer and isActive. For example, tilt.x of -0.3 presses a LEFT button.
            if (BoardSimulator.tiltMode  &&  butt.tiltDirection != Tilt.NONE) {
                switch (butt.tiltDirection) {
                case Tilt.LEFT:
                    butt.isPressed = (StrafeDetector.tilt.x <= -0.25f);
                    break;
                case Tilt.RIGHT:
                    butt.isPressed = (StrafeDetector.tilt.x >= +0.25f);
                    break;
                case Tilt.UP:
                    butt.isPressed = (StrafeDetector.tilt.y <= -0.25f);
                    break;
                case Tilt.DOWN:
                    butt.isPressed = (StrafeDetector.tilt.y >= +0.25f);
                    break;
                }
            }
            else if (butt.isActive  &&  butt.hitTesting.Contains(pointer))
            {
                // A toggle flips only on the press edge, so holding it does not make it flicker.
                if (butt.isToggle) {
                    if (action)
                        butt.isPressed = !butt.isPressed;
                } else
                    butt.isPressed = clickNew;

                if (action)
                {
                    touched = true;
                    DoAction(butt);
                } else {
                    // The pointer must have moved more than 70 * knobSize pixels above the press
                    // point: 70 px at width 1920 and 35 px at 960.
                    if ( clickNew  &&  ( pointer.y - butt.clickPos.y ) < -70 * knobSize )
                        butt.swipeDirection = Tilt.UP;
                }
            } else
                if (!butt.isToggle)
                    butt.isPressed = false;
            if (butt.buttonId == ItemId.BUTTON_PAD)
                PadUpdate(butt);
        } // for
        if (action  &&  !touched  &&  missedClick != null)
            missedClick( pointer );
        if (clickOld  &&  !clickNew  &&  missedRelease != null)
            missedRelease( );
    } // CheckButtons

    /// <summary>
    /// Clears every non-toggle button, then presses again whatever each live touch covers. This
    /// path neither raises the missed-click events nor applies tilt mode.
    /// </summary>
    void CheckButtonsMulti() {
        MenuManagerItem butt;

        float knobSize = Screen.width / RefDimX;
        
        anyClick = false;
        // Toggles flipped by a touch this frame, so a second finger on the same toggle does not
        // flip it back.
        List<MenuManagerItem> toggled = new List<MenuManagerItem>();
        
        foreach (MenuManagerItem b in menuPageCurrent.buttons) {
            butt = b;
            
            if (!butt.isToggle)
                butt.isPressed = false;
            
            butt.swipeDirection = Tilt.NONE;
        }
        
        foreach (Touch touch in Input.touches) {
            
            if (touch.phase == TouchPhase.Canceled)
                continue;
            // Ended and canceled touches are skipped, so the button under a lifted finger stays
            // released from that frame on.
            if (touch.phase == TouchPhase.Ended)
                continue;
            
            anyClick = true;
            
            pointer.x = touch.position.x;
            pointer.y = Screen.height - touch.position.y;
            // Only a touch in its Began phase counts as a press edge, so it alone flips toggles
            // and runs DoAction.
            clickNew = (touch.phase == TouchPhase.Began);
            
            foreach (MenuManagerItem b in menuPageCurrent.buttons) {
                butt = b;
                if (butt.menuPage != menuPageCurr) {
                    continue;
                }
                
                if (!butt.isButton) {
                    continue;
                }
                
                if (!butt.isActive) {
                    continue;
                }
                
                // A button already pressed by an earlier touch this frame is skipped, so two
                // fingers on it do not handle it twice. A toggle keeps isPressed across frames, so
                // it is skipped only once a touch has flipped it this frame.
                if (butt.isToggle ? !toggled.Contains(butt) : !butt.isPressed)
                if (butt.hitTesting.Contains(pointer))
                {
                    if (butt.isToggle)
                    {
                        if (clickNew) {
                            butt.isPressed = !butt.isPressed;
                            toggled.Add(butt);
                        }
                    } else
                        butt.isPressed = true;
                    if (clickNew)
                    {
                        DoAction(butt);
                    } else
                    {
                        if ( ( pointer.y - butt.clickPos.y ) < -70 * knobSize )
                            butt.swipeDirection = Tilt.UP;
                    }
                    if (butt.buttonId == ItemId.BUTTON_PAD)
                        PadUpdatePos( butt );
                }
            }
        }
        
        // The pad recenters only when no touch is live. If fingers remain elsewhere, it keeps its
        // last position.
        if (!anyClick)
            padPos = Vector2.zero;
    }
    
    /// <summary>
    /// Each item is laid out one of three ways: image items drawn through a GUI matrix, text-only
    /// buttons, and non-button images or labels. Each way writes hitTesting for the next input
    /// check.
    /// </summary>
    void RenderButtons() {
        MenuManagerItem butt;
        
        foreach (MenuManagerItem b in menuPageCurrent.buttons) {
            butt = b;
            if (butt.menuPage != menuPageCurr) {
                continue;
            }
            float knobSize = Screen.width / RefDimX;
            
            butt.position.x = butt.virtualPosition.x * Screen.width;
            butt.position.y = butt.virtualPosition.y * Screen.height;
            
            // A width above 0 with a height of 0 acts as a per-item scale. For example, a width of
            // 1.5 on a 1920-wide screen makes knobSize 1.5.
            if (butt.virtualPosition.width > 0  &&  butt.virtualPosition.height == 0)
                knobSize *= butt.virtualPosition.width;
            
            if (butt.normalImage != null) {
                Vector2 actualPosition = new Vector2(butt.position.x, butt.position.y);
                
                butt.position.width = butt.normalImage.width * knobSize;
                butt.position.height = butt.normalImage.height * knobSize;
                
                // The rect is centered on the origin, so the matrix translation puts the image's
                // center at the anchor and the press scale grows it around that center.
                butt.position.x = -butt.position.width / 2;
                butt.position.y = -butt.position.height / 2;
                
                switch (butt.xAlignement) {
                    
                    case XAlignementType.CENTER:
                        break;
                    case XAlignementType.LEFT_BORDER:
                        // Border alignment moves the center in by half the scaled image. For
                        // example, a 256-pixel image at knobSize 0.5 is centered 64 px from the
                        // edge.
                        actualPosition.x = butt.normalImage.width * knobSize / 2;
                        break;
                    case XAlignementType.RIGHT_BORDER:
                        actualPosition.x = ( Screen.width - (butt.normalImage.width * knobSize / 2 ) );
                        break;
                }
                
                switch (butt.yAlignement) {
                    
                    case YAlignementType.MIDDLE:
                        break;
                    case YAlignementType.UPPER_BORDER:
                        actualPosition.y = butt.normalImage.height * knobSize / 2;
                        break;
                    case YAlignementType.LOWER_BORDER:
                        actualPosition.y = ( Screen.height - (butt.normalImage.height * knobSize / 2));
                        break;
                }
                
                float scale = 1.0f;
                // Pressed items draw at 1.2 times size. The pad always draws at 0.8, even when
                // pressed.
                if ( butt.isPressed )
                    scale = 1.2f;
                
                if ( butt.buttonId == ItemId.BUTTON_PAD )
                    scale = 0.8f;
                
                GUI.matrix = Matrix4x4.TRS(new Vector3(actualPosition.x,actualPosition.y, 0), Quaternion.Euler(new Vector3(0,0,0)), new Vector3(scale, scale, 1));
                if (!butt.isActive) {
                    // An inactive toggle or pad draws no image.
                    if (butt.disabledImage != null  &&  !butt.isToggle  &&  butt.buttonId != ItemId.BUTTON_PAD)
                        GUI.DrawTexture(butt.position, butt.disabledImage, ScaleMode.ScaleAndCrop);
                } else {
                    // An active toggle that is on shows its disabledImage as the "on" picture.
                    if (butt.isToggle  &&  butt.disabledImage != null  &&  butt.isPressed)
                        GUI.DrawTexture(butt.position, butt.disabledImage, ScaleMode.ScaleAndCrop);
                    else
                        GUI.DrawTexture(butt.position, butt.normalImage, ScaleMode.ScaleAndCrop);
                    
                    // The knob reuses disabledImage, so a pad item needs one assigned. It is
                    // offset by padPos times half the pad size, so padPos (1, 0) with a 200-wide
                    // pad moves it 100 px right.
                    if (butt.buttonId == ItemId.BUTTON_PAD) {
                        Rect r;
                        
                        r = new Rect();
                        r.width = butt.disabledImage.width * knobSize;
                        r.height = butt.disabledImage.height * knobSize;
                        r.x = - r.width / 2  +  padPos.x * butt.position.width / 2;
                        r.y = -r.height / 2 + padPos.y * butt.position.height / 2;
                        GUI.DrawTexture(r, butt.disabledImage, ScaleMode.ScaleAndCrop);
                    }
                }
                if (butt.text != string.Empty) {
                    GUIStyle style = menuItem;
                    if ( ! butt.isActive)
                        style = menuItemDisabled;
                    
                    Vector2 textSize = style.CalcSize(new GUIContent(butt.text));
                    Rect textRect = new Rect(-textSize.x / 2, -textSize.y / 2, textSize.x, textSize.y);
                    
                    GUI.Label(textRect, butt.text, style);
                }
                
                // The hit rect is written after resetting the matrix, at unscaled size, so the 1.2
                // press scale does not change the touch area.
                GUI.matrix = Matrix4x4.identity;
                butt.position.x = actualPosition.x - butt.position.width / 2;
                butt.position.y = actualPosition.y - butt.position.height / 2;
                butt.hitTesting = butt.position;
            } else
            if (butt.isButton) {
                Rect position = butt.position;
                
                if (butt.text != string.Empty) {
                    GUIStyle style = menuItem;
                    if ( ! butt.isActive )
                        style = menuItemDisabled;
                    
                    Vector2 textSize = style.CalcSize(new GUIContent(butt.text));
                    
                    position = butt.position;
                    position.x -= textSize.x / 2;
                    position.y -= textSize.y / 2;
                    
                    position.x += butt.virtualPosition.width * knobSize;
                    position.y += butt.virtualPosition.height * knobSize;
                    
                    position.width = textSize.x;
                    position.height = textSize.y;
                    
                    GUI.Label(position, butt.text, style);
                }
                
                butt.hitTesting = position;
            } else {
                if (butt.normalImage != null) {
                    Rect position = butt.position;
                    // Height comes from width through the image's aspect ratio. For example, a 400
                    // by 200 image at width 300 is drawn 150 high.
                    float aspect = (float)butt.normalImage.width / butt.normalImage.height;
                    position.height = position.width / aspect;
                    GUI.DrawTexture(position, butt.normalImage);
                }
                
                if (butt.text != string.Empty) {
                    Rect position = butt.position;
                    GUIStyle style = menuItem;
                    
                    if (!butt.isActive)
                        style = menuItemDisabled;
                    
                    if ( butt.buttonId == ItemId.TITLE )
                        style = menuItemTitle;
                    Vector2 textSize = style.CalcSize(new GUIContent(butt.text));
                    
                    position = butt.position;
                    position.x -= textSize.x / 2;
                    position.y -= textSize.y / 2;
                    
                    // Unlike button labels, these offsets are raw pixels and are not scaled by
                    // knobSize.
                    position.x += butt.virtualPosition.width;
                    position.y += butt.virtualPosition.height;
                    
                    position.width = textSize.x;
                    position.height = textSize.y;
                    
                    GUI.Label(position, butt.text, style);
                }
            }
        } // for
    } // RenderButtons

    private void OnGUI() {
        GUI.depth = 0;

        // During a fade, GUI.color's alpha dims everything drawn. While hidden, nothing is drawn
        // at all.
        if ( fade )
            GUI.color = new Color(1f, 1f, 1f, fadeAlpha);
        else
           GUI.color = Color.white; // reset alpha

        if (hidden == false)
            RenderButtons();

        GUI.color = Color.white; // reset alpha
    }
}
