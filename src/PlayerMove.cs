/*
 * Drives one skater, human or computer-controlled, along spline lanes: Step advances speed and
 * distance every frame and places the body on the current Spline, and while splineNext differs
 * from spline it runs a timed lane swap, a fork arc, a grind entry or a ramp flight instead.
 * Commands arrive as SkateGameManager events in HandleInput, either from gestures read in GetInput
 * or, for AI riders, from AIActions queued by AIDecideEasy or AIDecideMedium and issued by AIAct.
 * Trigger volumes set the trick, fork, ramp, boost, obstacle and fight-area flags that HandleInput
 * and Step then consume. Animation state is held in currentAnim, animDuration and animCounter;
 * UpdateAnimations chains clips through RunNextAnimation, and in multiplayer PlayAnim and
 * ToggleParticles repeat themselves on every peer through buffered RPCs. Reset depends on
 * splineStart, which Awake captures, and on the animation map and effect objects that Awake
 * builds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class assumes that there are at least two sub splines
/// </summary>
public class PlayerMove : MonoBehaviour {

    /// <summary>
    /// Track whose left, center and right splines are the rider's current lanes. ForceSpline looks
    /// it up again when the rider lands on a spline that is not one of those three, and Reset sets
    /// it to the game manager's startup track.
    /// </summary>
    public Track currentTrack;

    /// <summary>
    /// Seconds of protection after getting up from a fall. invincibleCounter counts up from 0 to
    /// this value in Step, and IsInvincible is true while it is below. Because the counter starts
    /// at the full value, a new rider has no timed protection until its first recovery.
    /// </summary>
    public float invincibleTime = 2f;
    private float invincibleCounter = 2f;

    /// <summary>
    /// Taken from the inspector-assigned spline in Awake; Reset sends the rider back to it through
    /// ForceSpline.
    /// </summary>
    [HideInInspector]
    public Spline splineStart;
    /// <summary>
    /// Lane the rider is on now. position is a distance along it, and it is turned into a
    /// normalized parameter whenever a point or tangent is needed.
    /// </summary>
    [HideInInspector]
    public Spline spline;
    /// <summary>
    /// Pending target spline. While it is non-null and differs from spline, Step runs the lane-swap
    /// branch (or a ramp entry) instead of normal motion, until ForceSpline makes the two equal
    /// again; null means nothing is pending.
    /// </summary>
    [HideInInspector]
    public Spline splineNext;

    /// <summary>
    /// Mirrors LeaveLane for the human rider only, through the property setter, so the GUI can show
    /// the dodge prompt.
    /// </summary>
    public GUIVariableBool mustDodge;

	/// <summary>
	/// Set to true by EndMatch for the human rider and back to false by Reset.
	/// </summary>
	public GUIVariableBool endGame;
	/// <summary>
	/// Compared against the exact strings "easy", "medium" and "hard" by the AI routines, the
	/// catch-up timer, coin rewards and the trick triggers.
	/// </summary>
	public GUIVariableString difficulty;

    // verbosity level for debugging
    public int verboseLevel = 2;

    /// <summary>
    /// When this is assigned and false, ToggleParticles returns at once and no effect changes
    /// state; when it is unassigned, effects toggle normally.
    /// </summary>
    public GUIVariableBool ParticleEffectsOn;

    // identificador del jugador
    public int playerId = 0;

    // permitir control AI
    public bool isAi = false;
    /// <summary>
    /// Backing field for LeaveLane; the AI routines read it as a request to dodge out of the
    /// current lane.
    /// </summary>
    private bool leaveLane = false;

    /// <summary>
    /// Turns the sideways drift measured in UpdateTilt into meshTiltTarget; with 10, a drift of 0.5
    /// gives a target of 5.
    /// </summary>
    public float tiltFactor = 10f;

    [Serializable]
    public class PlayerStats
    {
        // circuit variables
        public float maxSpeed;
        /// <summary>
        /// Speed cap while crouchMode is on, before any boost is added; Awake copies it into
        /// crouchTopSpeed.
        /// </summary>
        public float maxCrouchSpeed;
        /// <summary>
        /// Multiplies the speed at grind entry to give grindSpeed; for example a modifier of 0.8 at
        /// speed 15 gives 12, which is raised to grindSpeedMin if it is lower.
        /// </summary>
        public float grindSpeedModifier;
        /// <summary>
        /// Grind speed must be at least so min.
        /// </summary>
        public float grindSpeedMin;
        // value of the acceleration
        public float acceleration;
        // recover value (don't think we will use it)
        public float accelerationRecover;
        // acceleration if hit
        public float accelerationHit;
        /// <summary>
        /// Added to speed every second while grinding; Step never lets the speed fall below
        /// grindSpeed during the grind.
        /// </summary>
        public float grindAcceleration;
        /// <summary>
        /// GetStruck knocks the rider down once the running hit count nHit reaches this number.
        /// </summary>
        public int nHitsToFall;
        /// <summary>
        /// Length of the hitMode slowdown, and the time spent lying down after an obstacle or a
        /// knockout.
        /// </summary>
        public float maxHitTime;
        /// <summary>
        /// Upper limit on the time spent down after GrindFail, which otherwise lasts as long as it
        /// would take to finish the rail.
        /// </summary>
        public float maxGrindFallTime;
        /// <summary>
        /// Seconds of unbroken grinding after which Step turns on boostMode.
        /// </summary>
        public float grindToBoostGrind;

        // Power values
        public float topSpeedModifier;
        /// <summary>
        /// boostModifier and slowModifier are fractions of maxSpeed: Awake sets boostSpeed and
        /// slowSpeed to maxSpeed times each. topSpeedModifier, just above, is the fraction of
        /// maxSpeed added to the top speed by each pickup, clean trick or landed punch.
        /// </summary>
        public float boostModifier;
        public float slowModifier;
        /// <summary>
        /// boostDecay and slowDecay are the lengths, in seconds, of one boost and one slow period.
        /// </summary>
        public float boostDecay;
        public float slowDecay;
    }

    // max speed and accel for circuitR
    public PlayerStats stats;
    /// <summary>
    /// Lowest speed allowed during the current grind, set at grind entry; GrindFail also divides by
    /// it to time the fall.
    /// </summary>
    [HideInInspector]
    public float grindSpeed;
    /// <summary>
    /// Number of pickups and clean tricks since the last fall. Once it passes 2 while topSpeed is
    /// above the base speed, UpdatePositionOrientationOnSpline turns on the lane-swap trail effect.
    /// </summary>
    [HideInInspector]
    public int NTopSpeedIncreased;
    /// <summary>
    /// Coins since the last fall; every Nth coin asks the game manager to activate obstacles, with
    /// N depending on rider and difficulty.
    /// </summary>
    [HideInInspector]
    public int NCoinsCollected;
    /// <summary>
    /// Current speed cap. It starts at stats.maxSpeed, rises with pickups, tricks and landed
    /// punches, and goes back to maxSpeed when the rider gets up from a fall.
    /// </summary>
    [HideInInspector]
    public float topSpeed;
    /// <summary>
    /// Absolute cap, applied in Step after every boost. Nothing shown here assigns it, so it is set
    /// from outside; it also bounds the AI catch-up speed.
    /// </summary>
    [HideInInspector]
    public float maximumSpeedPermitted;
    /// <summary>
    /// Cap while crouching. It is raised together with topSpeed and reset with it.
    /// </summary>
    float crouchTopSpeed;

    // current acceleration
    float accel;
    // my speed
    public float speed;
    // position along spline
    [HideInInspector]
    public float position;

    // time hitted
	[HideInInspector]
    public float hitTime;
	/// <summary>
	/// Sum of the world distance moved in every Step, lane swaps and teleports included.
	/// </summary>
	[HideInInspector]
    public float distanceTravelled;
	/// <summary>
	/// World distance moved in the last Step divided by dt, so it includes sideways moves and
	/// teleports as well as travel along the spline.
	/// </summary>
	[HideInInspector]
    public float movSpeed;

    // hitted?
	[HideInInspector]
    public bool hitMode = false;

    // crouch mode
	[HideInInspector]
    public bool crouchMode = false;

    // number of laps completed
	[HideInInspector]
    public int lap;

    // mesh representation
    public GameObject mesh;

    /// <summary>
    /// meshTilt eases 10% of the way toward meshTiltTarget on each UpdateTilt call.
    /// </summary>
    float meshTilt;
    float meshTiltTarget;

    /// <summary>
    /// Last normalized spline parameter computed by UpdatePositionOrientationOnSpline.
    /// </summary>
    float normTime;

    /// <summary>
    /// Found among the children in Awake and then used without null checks, so the rider's
    /// hierarchy is assumed to contain one.
    /// </summary>
    private SoundController mySounds;

    /// <summary>
    /// True while the rider is down: Step zeroes speed and counts hitFloorTime down to zero before
    /// getting the rider back up.
    /// </summary>
    bool hitFloor = false;
    bool oldHitFloor = false;
    float hitFloorTime = 0f;

    //Helps to manipulate more easily killing obstacle
    [HideInInspector]
    public bool dropObstacles = false;

    const float OBSTACLE_STOP_TIME = 3.0f;
    // smooth lane changes
    public bool laneSwap = false;
    /// <summary>
    /// Cleared by AttackLeft and AttackRight while a punch plays, and set again when a fight clip
    /// ends, when no timed clip is running, or on recovery; CanSwitchLanes needs it.
    /// </summary>
    bool laneSwapEnable = true;
    /// <summary>
    /// laneSwapTime is the time spent in the current swap. laneSwapMaxTime is the swap's length:
    /// 0.4 s normally, or the current clip's length when entering a grind.
    /// </summary>
    float laneSwapTime = 0f;
    float laneSwapMaxTime = 0.4f;
    /// <summary>
    /// How far ahead along the target spline a swap lands; Step sets it to speed times the swap
    /// time, so at speed 20 over 0.4 s it is 8.
    /// </summary>
    float laneSwapDistance = 8f;
    /// <summary>
    /// Distance on the target spline where the swap ends; it is copied into position when the swap
    /// finishes.
    /// </summary>
    float distanceTargetSpline = 0f;

    /// <summary>
    /// -1 for a move to the left, +1 to the right; it gives the sign of the roll added during a
    /// swap.
    /// </summary>
    int laneDirection = 0;
    /// <summary>
    /// Endpoints of the position lerp and rotation slerp, shared by lane swaps and the lap-start
    /// cinematic.
    /// </summary>
    Vector3 positionStart, positionTarget;
    Quaternion rotationStart, rotationTarget;

    // boost and slow modifiers    
    [HideInInspector]
    public float boostSpeed = 0.4f;
    /// <summary>
    /// slowSpeed lowers the speed cap while slowMode is on. boostSpeed, just above, is added on top
    /// of the capped speed in every Step while boostMode is on, so with topSpeed 10 and boostSpeed
    /// 4 the rider holds 14, or crouchTopSpeed plus 2 when crouched.
    /// </summary>
    [HideInInspector]
    public float slowSpeed = 0.4f;

    /// <summary>
    /// Set when a trick finishes cleanly. The next time a timed clip runs out, outside a ramp,
    /// UpdateAnimations turns it into a boost and a top-speed raise.
    /// </summary>
    bool turnBoostOn = false;
    /// <summary>
    /// boostMode and slowMode each last while their countdown, boostTime or slowTime, is above
    /// zero; a slow ends any running boost.
    /// </summary>
    bool boostMode = false;
    bool slowMode = false;
    float boostTime = 0f;
    float slowTime = 0f;

    // landing height
    float landHeight;

    // hit counter
    int nHit = 0;

    // trick mode
    bool trickMode = false;
    // trick linear membrane mode
    public float timeGrindCompletedBoost = 0f;

    /// <summary>
    /// Request to leave a grind early. HandleInput sets it for human riders who swipe away from the
    /// rail, and Step consumes it in the normal-motion branch.
    /// </summary>
    bool trickExit = false;
    /// <summary>
    /// -1 while inside a TrickLeft trigger, 1 inside TrickRight, 0 otherwise; it lets a swipe from
    /// an outer lane toward the rail start a grind.
    /// </summary>
    int trickAllowedDirection = 0;
    /// <summary>
    /// Trigger object of the current rail. Its child Spline becomes the grind lane, and its
    /// TrackGrind component, if there is one, names the spline to return to.
    /// </summary>
    GameObject grindObject = null;
    /// <summary>
    /// trickSplineIn is the grind spline; trickSplineOut is where the rider goes back when the
    /// grind ends, fails or is cut short by a fall.
    /// </summary>
    Spline trickSplineIn = null;
    Spline trickSplineOut = null;
    /// <summary>
    /// Seconds spent grinding, compared against stats.grindToBoostGrind.
    /// </summary>
    float counterToBoostGrind = 0;

    // ramp mode
    bool rampMode = false;
    /// <summary>
    /// rampSplineIn is the flight spline of launchRamp that matches the entry lane; rampSplineOut
    /// is the lane to land on, which can change during the flight.
    /// </summary>
    Spline rampSplineIn = null;
    Spline rampSplineOut = null;
    Ramp launchRamp = null;

    // fork mode

    bool preTakeFork = false;

    /// <summary>
    /// forkTake is true while the fork arc runs. forkTaken is true once the rider has committed to
    /// a branch track. forkExit is true after a ForkExit trigger, until Step moves the rider onto
    /// the closest lane of forkTrack.
    /// </summary>
    bool forkTake = false;
    bool forkTaken = false;
    bool forkExit = false;
    bool forkTakenAnim = false;
    public float speedGrindCompletedBoost=10.0f;

    /// <summary>
    /// Track reached through the fork; ForkTake needs all three of its lanes to be set.
    /// </summary>
    Track forkTrack = null;
    /// <summary>
    /// Fork trigger object; the arc is computed in the frame of forkGameObjectRot, which the
    /// triggers set to the same object.
    /// </summary>
    GameObject forkGameObject = null;
    GameObject forkGameObjectRot = null;
    /// <summary>
    /// -1 or 1 inside a ForkLeft or ForkRight trigger, -2 or 2 inside a prepare trigger, 0
    /// otherwise.
    /// </summary>
    int forkAllowedDirection = 0;
    /// <summary>
    /// forkTime is the time spent in the arc, compared with forkMaxTime; forkDirection keeps the
    /// side of the arc after forkAllowedDirection is cleared.
    /// </summary>
    float forkTime = 0f;
    int forkDirection = 0;

    Vector3 vl;
    /// <summary>
    /// gR is the arc's center offset in the fork object's frame, laneOffset is the sideways offset
    /// of the chosen branch lane, and angleR is the current arc angle.
    /// </summary>
    Vector3 gR;
    float angleR;
    float curveDeltaCenter = 0f;
    float laneOffset = 0f;

    /// <summary>
    /// Rolling window of recent positions; UpdateTilt keeps at most 10 between calls.
    /// </summary>
    List<Vector3> pointList= new List<Vector3>(); 

	// animations of the stickman

	public Animation character;
    /// <summary>
    /// Required: it is instantiated with no null check and parented to the skate bone in
    /// SetupHierarchy.
    /// </summary>
    public GameObject mySkatePrefab;
    GameObject mySkate;

    public Transform characterCenter;
        
    /// <summary>
    /// Particle prefabs
    /// </summary>
    public GameObject boostParticlesPrefab;
    /// <summary>
    /// SetupHierarchy indexes entries 0 and 1 and parents them to the left and right hands, so this
    /// array needs at least two prefabs.
    /// </summary>
    public GameObject[] midAirTrickParticlesPrefabs;
    public GameObject grindParticlesPrefab;
    public GameObject collectParticlesPrefab;
    public GameObject hitParticlesPrefab;

    public GameObject[] powerGlowParticlesPrefabs;
    public GameObject[] punchParticlesPrefabs;

    public GameObject GrindCarParticlesPrefab;
    public GameObject LandParticlesPrefab;
    public GameObject SwapLanesParticlesPrefab;
    public GameObject SelfIlummLightPrefab;

    /// <summary>
    /// Particle objects
    /// </summary>
    public GameObject boostParticles;
    /// <summary>
    /// Effect instances made from the prefabs in SetUpSFX; each stays null when its prefab is
    /// unassigned, and ToggleParticles skips the null ones.
    /// </summary>
    public GameObject[] midAirTrickParticles;
    public GameObject grindParticles;
    public GameObject collectParticles;
    public GameObject hitParticles;

    public GameObject[] powerGlowParticles;
    public GameObject[] punchParticles;

    public GameObject GrindCarParticles;
    public GameObject LandParticles;
    public GameObject SwapLanesParticles;
    public GameObject SelfIlummLight;

    /// <summary>
    /// Hierarchy references
    /// </summary>
    public GameObject leftHand;
    /// <summary>
    /// Left unassigned, these are found in SetupHierarchy as the first child transform whose name
    /// contains the bone's name.
    /// </summary>
    public GameObject rightHand;
    public GameObject head;
    public GameObject skateRef;
    
    //Hold name of playing animation
    string lastAnimName = string.Empty;
    //Hold dictionary of functional animations
    Dictionary<Animations,AnimationClip> myAnimations = new Dictionary<Animations, AnimationClip>();

    /// <summary>
    /// Set by every PlayAnim call that passes the repeat check, and by the land event of a speed-up
    /// jump; cleared when a jump starts. A second jump press during a jump works only while it is
    /// true.
    /// </summary>
    bool canJump = true;

    // enumerator of actual animation state (to load new animations)
    public enum Animations {
        /// <summary>
        /// Each value is tied to a clip through myAnimations, which SetUpAnimations fills from clip
        /// names; a value with no clip cannot be played.
        /// </summary>
        Idle,
        IdleIntoRun,
		Run,
        RunFast,
        RunIntoSpeedUp,
		TurnLeft,
		TurnRight,
		JumpFromSpeedUp,
		JumpFromRun,
        GrindOffCar,
        Land,
        LandIntoSpeedUp,
        Crouch,
        SpeedUp,
        Fight1,
        Fight2,
        Fight3,
        Fight1Reverse,
        Fight2Reverse,
        Fight3Reverse,
        Fight1ToRun,
        Fight2ToRun,
        Fight1ReverseToRun,
        Fight2ReverseToRun,
        GetHitFront,
        GetHitBack,
        FallLeft,
        FallLeftLoop,
        FallRight,
        FallRightLoop,
        FallBack,
        FallBackLoop,
        FallLeftHigh,
        FallRightHigh,
        Kickflip,
        Popshoveit,
        Manual,
        McTwist900,
        OllieInto,
        OllieLoop,
        OllieToRun,
        DarkslideInto,
        DarkslideLoop,
        DarkslideToRun,
        HalfHalfInto,
        HalfHalfLoop,
        HalfHalfToRun,
        BoardSlideInto,
        BoardSlideLoop,
        BoardSlideToRun,
        NoseSlideInto,
        NoseSlideLoop,
        NoseSlideToRun,
        HeelFlip,
        FullRoundFlip,
        RampMcTwist,
        RampMoon,
        RampAxial,
        Flying
	}		
	
	/// <summary>
	/// Last enum accepted by PlayAnim. InJump, Fighting, OnGround, Landing and other checks test
	/// its name string, so renaming a value changes how the rider behaves.
	/// </summary>
	Animations currentAnim;

	/// <summary>
	/// animDuration is how long the current clip is expected to run. UpdateAnimations counts
	/// animCounter up to it, then sets animDuration to 0 and picks the next clip.
	/// </summary>
	[HideInInspector]
	public float animCounter;

	[HideInInspector]
	public float animDuration;

	[HideInInspector]
	public bool oneShotAnimationRunning;

    float animHardTurnTime;

    //Chosen trick animations will be stored here for now
    [Serializable]
    public class TrickStats
    {
        //Start, Loop and end clips 
        public AnimationClip clipS;
        /// <summary>
        /// clipL and clipE are optional. A trick with no loop clip ends right after clipS, adding 5
        /// to the score; only tricks with both clips get loop and end wrap modes in Start.
        /// </summary>
        public AnimationClip clipL;
        public AnimationClip clipE;

        public float maxSpeed;

        //Prop to keep track of experience->new tricks
        public int trickLoopCount;

        /// <summary>
        /// A looping trick's loop clip gets three times its length as its duration per cycle in
        /// PlayAnim.
        /// </summary>
        public bool looping;
        //Score to add at the end of the trick
        public int scoreToAdd;
    }

    /// <summary>
    /// trickFlip holds ramp air tricks and trickGrind holds rail tricks, each picked at random.
    /// trickCurr is the active trick, or null when there is none.
    /// </summary>
    public List<TrickStats> trickFlip;
    public List<TrickStats> trickGrind;
    protected TrickStats trickCurr;
    protected int oldTrickLoopCount = -1;

    /// <summary>
    /// Start assigns these delegates to the TriggerGetHitEvent component on the character, so
    /// animation events can call TriggerGetHitAnim and TriggerGetLandAnim.
    /// </summary>
    public delegate void GetHitAnimEvent();
    public delegate void GetLandAnimEvent();

    /// <summary>
    /// Some overloaded animation functions to get enum from string and vice versa
    /// </summary>
    public Animations GetAnimationId(AnimationClip clip) {

        // Reverse lookup by a linear scan of myAnimations. A null clip and an unmapped clip both
        // give Idle, so callers cannot tell them apart from a real Idle.
        if (clip == null) return Animations.Idle;

        foreach (KeyValuePair<Animations,AnimationClip> anim in myAnimations) {
            if(anim.Value == clip)
                return anim.Key;
        }
        Debug.Log("No animation state for clip " + clip.name + ". Either a trick clip that wasn't assigned to Trick Stats or new clip that needs to be added: Animations enum and SetUpAnimations.");
        return Animations.Idle;
    }

    /// <summary>
    /// Returns an empty string for an enum with no clip; PlayAnim(string) compares clip names
    /// against this result.
    /// </summary>
    public string GetAnimationName(Animations anim){
        if(myAnimations.ContainsKey(anim)) {
            return myAnimations[anim].name;
        } else {
            Debug.Log("No clip assigned to " +anim);
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns 0 for an enum with no clip; AIAct uses these lengths as waits, so a missing clip
    /// means no wait at all.
    /// </summary>
    public float GetAnimationLength(Animations anim){
        if(myAnimations.ContainsKey(anim)) {
            return myAnimations[anim].length;
        } else {
            Debug.Log("No clip assigned to " +anim);
            return 0.0f;
        }
    }

    /// <summary>
    /// Changes the wrap mode on the clip asset held in the map, so every user of that clip sees the
    /// change.
    /// </summary>
    public void SetAnimationWrapMode(Animations anim, WrapMode mode){
        if(myAnimations.ContainsKey(anim)) {
            myAnimations[anim].wrapMode = mode;
        } else {
            Debug.Log("No clip assigned to " +anim);
        }
    }

    /// <summary>
    /// Allowed usage of this method should direct to LOCAL PLAYERS ONLY.
    /// We are not controlling who's doing the impress. Also, since remote's anims
    /// are called via this method too, we need to restrain the use of RPC for them.
    /// </summary>
    /// <param name="anim">Animation's enum value</param>
    public void PlayAnim(Animations anim) {
        // A repeat request is ignored unless it is Idle or JumpFromSpeedUp, so calling
        // PlayAnim(Run) every frame does not restart the crossfade or the timer, while a speed-up
        // jump can be restarted.
        if (anim == currentAnim && currentAnim !=
            Animations.Idle && currentAnim != Animations.JumpFromSpeedUp) return;

        // Every accepted change switches off the landing and grind-over-car effects, so they last
        // only until the next clip.
        ToggleParticles(ParticleType.Land, false);
        ToggleParticles(ParticleType.GrindCar, false);
        canJump = true;

        if (myAnimations.ContainsKey(anim)) {
            
            // The buffered RPC runs PlayAnimMP on every peer, this one included, and is replayed
            // to peers that join later; in single player the crossfade runs here directly.
            if(!GlobalInformation.SinglePlayer) {
                networkView.RPC ("PlayAnimMP", RPCMode.AllBuffered, myAnimations [anim].name);
            } else {
                PlayAnim (myAnimations [anim].name);
            }
            //Adding switch case for adding exceptional behavior for specific animations
            if(trickCurr !=null && anim == GetAnimationId(trickCurr.clipL) && trickCurr.looping) {
                animDuration = myAnimations[anim].length*3.0f;
            } else {
                animDuration = myAnimations[anim].length;
            }
            
            // Restarts the timer that UpdateAnimations compares against animDuration.
            animCounter = 0f;
            currentAnim = anim;

        } else {
            // An enum with no clip leaves currentAnim and the timers as they were.
            if(!isAi)
                Debug.Log("No clip assigned to " + anim + ". Cannot play. Either a trick clip has not been assigned to trick stats, or we need to add a new clip: Animations enum, and SetUpAnimations"); 
        } 
    }

    /// <summary>
    /// ONLY LOCAL PLAYERS ARE ALLOWED TO CALL THIS METHOD ON THEIR OWN ACCOUNT.
    /// </summary>
    public void RunNextAnimation() {

        // Chooses the clip that follows the one whose time just ran out. During a trick it moves
        // from the start clip to the loop clip, or ends the trick after the end clip, while
        // UpdateAnimations replaces a finished loop clip itself. Without a trick it follows a
        // fixed table: looping states return and keep playing, and states not in the table set
        // currentAnim to Idle without playing anything.
        Animations newAnim = currentAnim;
        if(trickCurr!=null) {
            // Compares clip assets, which needs a clip to be mapped for currentAnim.
            if(trickCurr.clipS == myAnimations[currentAnim]) {
                // A trick with no loop clip ends after its start clip: 5 points, the mid-air
                // effect off, and turnBoostOn so the next timed clip end grants a boost.
                if(trickCurr.clipL == null) {

                    //Boarder slides don't declare a loop clip so go straight to ending
                    //Could handle it in other ways 
                    GlobalInformation.Score += 5;
                    currentAnim = Animations.Idle;
                    trickCurr = null;
                    trickMode = false;
                    ToggleParticles(ParticleType.MidAir, false);
                    turnBoostOn = true;

                    return;
                } else {
                    newAnim = GetAnimationId(trickCurr.clipL);
                }
            } else if(trickCurr.clipE == myAnimations[currentAnim]) {
                currentAnim = Animations.Idle;
                trickCurr = null;
                trickMode = false;
                
                return;
            } else if(trickCurr.clipL == myAnimations[currentAnim]) {
                return;
            }
        } else {
            // Transitions with no trick running: lead-in clips go to their loop or run clip, falls
            // go to their lying loop, and states that already loop return.
            switch (currentAnim) {
            case Animations.Run:
                return;
            case Animations.Crouch:
                return;
            case Animations.SpeedUp:
                return;
            case Animations.Idle:
                newAnim = Animations.IdleIntoRun;
                break;
            case Animations.IdleIntoRun:
                newAnim = Animations.Run;
                break;
            case Animations.LandIntoSpeedUp:
                newAnim = Animations.SpeedUp;
                break;
            case Animations.RunIntoSpeedUp:
                newAnim = Animations.Run;
                break;
            case Animations.Fight1:
                newAnim = Animations.Fight1ToRun;
                break;
            case Animations.Fight2:
                newAnim = Animations.Fight2ToRun;
                break;
            case Animations.Fight1Reverse:
                newAnim = Animations.Fight1ReverseToRun;
                break;
            case Animations.Fight2Reverse:
                newAnim = Animations.Fight2ReverseToRun;
                break;
            case Animations.FallBack:
                newAnim = Animations.FallBackLoop;
                break;
            case Animations.FallLeft:
                newAnim = Animations.FallLeftLoop;
                break;
            case Animations.FallRight:
                newAnim = Animations.FallRightLoop;
                break;
            case Animations.FallLeftHigh:
                return;
            case Animations.FallRightHigh:
                return;
            case Animations.FallLeftLoop:
                return;
            case Animations.FallRightLoop:
                return;
            case Animations.FallBackLoop:
                return;
            case Animations.Flying:
                return;
            //In Air (Non tricks)
            case Animations.JumpFromRun:
                newAnim = Animations.Run;
                break;
            default:
                // States not in the table, such as Land, GetHitFront or JumpFromSpeedUp, fall back
                // to Idle without a crossfade; UpdateAnimations then picks a clip from speed.
                currentAnim = Animations.Idle;
                return;
            }
        }
        // Plays the chosen clip, which also resets animCounter and animDuration for it.
        PlayAnim(newAnim);
    }
    #region Final transition animations variables

    //Used to make the character and the camera move from final spline to first spline
    //  without awkward transitions. 
    bool lapTransitionMode = false;
    //Timer variable
    float transitionCount = 0.0f;
    //Variables used to help with the character reach the spline in a straight path
    float bufferDistance = 0.0f;
    /// <summary>
    /// bufferDistance and bufferHeight are the horizontal distance and height gap between the rider
    /// and the spline's end point, taken when phase 0 ends; phase 1 uses them to place the rider
    /// behind and above the start.
    /// </summary>
    float bufferHeight = 0.0f;
    //Determine with phase of the animation is currently going on
    short transitionPhase = 0;
    /// <summary>
    /// Phase 0 waits half of this (1.5 s with 3.0) and phase 2 waits a quarter (0.75 s), which is
    /// also the length of each rotation slerp.
    /// </summary>
    float transitionPhaseDuration  = 3.0f;

    #endregion

    /// <summary>
    /// Set from outside through SetEndTime and cleared in Reset.
    /// </summary>
    float endMatchTime = 0.0f;
    bool matchEnded = false;

    public bool TransitioningToLapStart() {
        return lapTransitionMode;
    }

    public bool MatchHasEnded() {
        return matchEnded;
    }

    public short PhaseOfTransition() {
        return transitionPhase;
    }

    public void SetEndTime(float _t) {
        endMatchTime = _t;
    }

    /// <summary>
    /// Pause and resume hand the character's Animation to the game manager.
    /// </summary>
    public void OnPauseGame() {
        SkateGameManager.Pause(character);
    }

    public void OnResumeGame() {
        SkateGameManager.Resume(character);
    }

    /// <summary>
    /// Lane changes need no swap in progress and no lock from an attack.
    /// </summary>
    bool CanSwitchLanes() {
        return !laneSwap && laneSwapEnable;
    }


    #region "AI Related"

    float thinkTime = 0f;

    //Keeping In mind there will always be only two fight areas
    GameObject[] FoeFightArea = new GameObject[2];
    /// <summary>
    /// nAttack holds the combo step (0 to 2) per side, index 0 for the left and 1 for the right; it
    /// picks which punch clip plays and how long AIAct waits. comboTimer entries 0 and 1 time those
    /// combos, and entry 2 times the hits taken.
    /// </summary>
    int[] nAttack = new int [2];
    /// <summary>
    /// WarmUp/Combo timers
    /// nAttack[0] timer refers to the left char
    /// nAttack[1] to the right char
    /// </summary>
    float[] comboTimer = new float[3];

    /// <summary>
    /// A side's combo goes back to step 0, and nHit back to 0, once its timer reaches this many
    /// seconds with no new attack or hit.
    /// </summary>
    [HideInInspector]
    public float comboMaxTimer = 10.0f;

    bool[] fightMode = new bool[3];

    /// <summary>
    /// For AI riders, the rider they follow and race against; the AI paths use it without null
    /// checks, so it has to be set on every rider with isAi.
    /// </summary>
    [HideInInspector]
    public PlayerMove thePlayer;

    /// <summary>
    /// Base wait before catch-up boosting; Step multiplies it by 4 on "easy" and by 2 on "medium".
    /// </summary>
    [HideInInspector]
    public float TimeToCatchUp;
    /// <summary>
    /// Seconds the AI rider has spent out of fight range of thePlayer; reset to 0 while side by
    /// side.
    /// </summary>
    float counterToCatchUp = 0.0f;
    
    /// <summary>
    /// Queue of planned actions; the decision routines take the first entry and pass it to AIAct.
    /// </summary>
    private List<AIActions> currentTactic= new List<AIActions>();
    enum AIActions {
        ChangeLaneRight,
        ChangeLaneLeft,
        Crouch,
        LeaveCrouch,
        FightRight,
        FightLeft,
        Jump,
        Wait
    }

    /// <summary>
    /// Length of the fork arc, and the wait the AI sets after taking a fork.
    /// </summary>
    float forkMaxTime =.5f;

    /// <summary>
    /// How long a Wait action holds. At 0, Wait runs the next queued action at once.
    /// </summary>
    float waitTime=2.0f;

    /// <summary>
    /// Grows by dt in GetInput; AIAct sets it to minus the time an action needs, so it comes back
    /// to 0 once the action has had its time. AIDecideMedium acts only at 0.1 or more, and the
    /// cross-track teleport in Step waits until it is at least 0.
    /// </summary>
    float decisionTime = 0.0f;
    
    /// <summary>
    /// Wither or not the last taken action course with a dodge attempt
    /// </summary>
    protected bool dodgingTactic = false;

    /// <summary>
    /// Layers hit by the AI's obstacle probes.
    /// </summary>
    public LayerMask aiCollideObstacles;
    #endregion

    public void SetSplineNext(Spline s) {
		splineNext = s;
	}

	/// <summary>
	/// Makes a lane change immediate: with spline and splineNext equal, Step moves normally instead
	/// of swapping. position is not touched, so callers set it for the new spline.
	/// </summary>
	public void ForceSpline (Spline s) {
		spline = s;
        splineNext = s;
        if(currentTrack.mainTrackLeft != spline && currentTrack.mainTrackRight != spline && currentTrack.mainTrackCenter != spline) {
            UpdateCurrentTrack();
        }
    }

    /// <summary>
    /// Searches every Track in the scene for the first one with the current spline as a lane;
    /// currentTrack is left unchanged when none matches.
    /// </summary>
    public void UpdateCurrentTrack() {
        Track[] allTracks;
        allTracks = (Track[])FindObjectsOfType(typeof(Track));
        foreach(Track t in allTracks) {
            if(t.mainTrackLeft == spline || t.mainTrackRight == spline || t.mainTrackCenter == spline) {
                currentTrack = t;
                return;
            }
        }
    }

	#region Some AI functions

	public void MustLeaveLane () {
       LeaveLane = true;
	}

    /// <summary>
    /// The setter also updates the human rider's dodge prompt, so clearing the flag clears the
    /// prompt too.
    /// </summary>
    public bool LeaveLane {
        get {
            return leaveLane;
        } 
        set {
            leaveLane = value;
            if(!isAi) {
                mustDodge.Value = value;
            }
        }
    }

	public bool IsInTrickMode () {
		return trickMode;
	}
    #endregion

    /// <summary>
    /// Confirms that a remembered foe is really beside the rider and on the expected side. The box
    /// test spans one full bounds size on each side of the foe's position in x and z. The side test
    /// then matches Step's convention: a positive up-component of forward × (foe - me) means the
    /// foe is on the right.
    /// </summary>
    private bool CheckForSureOnFightArea(int idx) {
        Debug.Log(name + "checking for sure "+idx);

        Vector3 bounds = FoeFightArea[idx].collider.bounds.size;
        Vector3 playerPosition = FoeFightArea[idx].transform.parent.position;

        if(transform.position.x > playerPosition.x-bounds.x) {
            if(transform.position.x < playerPosition.x+bounds.x) {
                if(transform.position.z > playerPosition.z-bounds.z) {
                    if(transform.position.z < playerPosition.z+bounds.z) {
                        
                        // For a rider facing +z with a foe straight to the right, the cross
                        // product points up and the dot is 1.
                        Vector3 AB = Vector3.Cross(transform.forward, FoeFightArea[idx].transform.parent.position - transform.position);
                        float dot = Vector3.Dot(AB, Vector3.up);

                        // Foe on the right: it checks out only for slot 1; a foe stored in slot 0
                        // is moved to slot 1 and the call returns false, so the caller skips the
                        // attack this time.
                        if(dot>0) {
                            if(idx == 1) {
                                Debug.Log("It checks out");
                                return true;
                            } else if(idx==0) {
                                Debug.Log(name+"switcharooing left to right");
                                GameObject tmp = FoeFightArea[1];
                                FoeFightArea[1] = FoeFightArea[0];

                                FoeFightArea[0] = tmp;

                                return false;
                            }
                        } else {
                            // Foe on the left: it checks out only for slot 0; a foe stored in slot
                            // 1 is moved to slot 0 and the call returns false.
                            if(idx == 0) {
                                Debug.Log("It checks out");
                                return true;
                            }
                            else {
                                Debug.Log(name+"switcharooing right to left");
                                GameObject tmp = FoeFightArea[0];
                                FoeFightArea[0] = FoeFightArea[1];

                                FoeFightArea[1] = tmp;

                                return false;
                            }
                        }
                    }
                }
            }
        } 
        // Outside the box the slot is cleared, so AI planning and HandleInput stop treating that
        // side as occupied.
        Debug.Log("Out of fight area. Putting to null");
        FoeFightArea[idx] = null;
        return false;
    }

    /// <summary>
    /// Called from the landing animation event; only a speed-up jump gets its second jump back
    /// here.
    /// </summary>
    public void TriggerGetLandAnim() {
        ToggleParticles(ParticleType.Land, true);
        if(currentAnim == Animations.JumpFromSpeedUp) {
            canJump = true;
        }
    }

    /// <summary>
    /// Called from the punch's animation event at the impact frame. Clips whose name contains
    /// "Reverse" swing left, so slot 0 is struck, otherwise slot 1. A foe on another spline gets
    /// hit and this rider's top speed rises. A missed swing instead lowers this rider's own hit
    /// count and that side's combo step, and drops the AI plan so it is rebuilt.
    /// </summary>
    public void TriggerGetHitAnim() {

        if(OnGround() || Hurting()) return;
        if(currentAnim.ToString().Contains("Reverse")) {
            if(FoeFightArea[0]!= null && FoeFightArea[0].transform.parent.GetComponent<PlayerMove>().spline != spline) {
                // The foe is told the hit came from its right, since this rider is on the foe's
                // right when punching left.
                FoeFightArea[0].transform.parent.GetComponent<PlayerMove>().GetStruck(false);
                topSpeed+=stats.maxSpeed*stats.topSpeedModifier;
                if(!isAi) {
                    GlobalInformation.Score += 5;
                }
            } else {
                // Reduce Virtual Life
                nHit--;
                //iluminate virtual enemy
                nAttack[0]--;
                //re-evaluate attack possibility
                currentTactic.Clear();
            }
        } else {
            // Right-hand punch: the foe is told the hit came from its left.
            if(FoeFightArea[1]!= null && FoeFightArea[1].transform.parent.GetComponent<PlayerMove>().spline != spline) {
                FoeFightArea[1].transform.parent.GetComponent<PlayerMove>().GetStruck(true);
                topSpeed+=stats.maxSpeed*stats.topSpeedModifier;
                if(!isAi) {
                    GlobalInformation.Score += 5;
                }
            } else {
                // Reduce Virtual Life
                nHit--;
                //iluminate virtual enemy
                nAttack[1]--;
                //re-evaluate attack possibility
                currentTactic.Clear();
            }
        }
    }





	// Use this for initialization
	void Awake () {
		// remember start position for reset
		splineStart = spline;
        // setup of animations
        SetUpAnimations();

        // Sound controller used for every effect sound in this class.
        mySounds = GetComponentInChildren<SoundController>();

        // In multiplayer every copy gets a PlayerRemote pointing back at it. Copies owned by
        // another peer disable this component and are driven through the RPCs instead.
        if(!GlobalInformation.SinglePlayer){
            gameObject.AddComponent<PlayerRemote>();
            PlayerRemote playerRemote=GetComponent<PlayerRemote>();
            playerRemote.localPlayer=gameObject;

            if(!networkView.isMine) {
                enabled=false;
                gameObject.name+="Notmine!";
            } else {
                gameObject.name+="Mine!";
            }
        }

		// Speeds derived from stats; for example maxSpeed 10 with boostModifier 0.4 gives a
		// boostSpeed of 4.
		topSpeed = stats.maxSpeed;
        crouchTopSpeed = stats.maxCrouchSpeed;
		boostSpeed = stats.maxSpeed*stats.boostModifier;
		slowSpeed = stats.maxSpeed*stats.slowModifier;

        // Effect objects are created and attached to bones here, before the first PlayAnim toggles
        // any of them.
        SetUpSFX();
        CheckSelfIllum();

        // Starts with IdleIntoRun, which IsInvincible also counts as protected.
        PlayAnim(Animations.IdleIntoRun);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
        // Puts the debug window 100 pixels from the right edge.
        windowRect.x = Screen.width - 100f;

		// Places the rider at the spline point for position, which on a fresh object is 0, the
		// spline's start.
		if(spline != null) {
			transform.position = spline.GetPositionOnSpline(position);
		}

		collider.enabled = true;

        // Hooks the animation events on the character's TriggerGetHitEvent, if there is one, to
        // this rider's hit and land handlers.
        if(character.GetComponent<TriggerGetHitEvent>() != null) {
            character.GetComponent<TriggerGetHitEvent>().TriggerEvent = new GetHitAnimEvent(TriggerGetHitAnim);
            character.GetComponent<TriggerGetHitEvent>().LandEvent = new GetLandAnimEvent(TriggerGetLandAnim);
        }

        // Height of the ground; the smooth move in UpdatePositionOrientationOnSpline never lets
        // the rider sink below it.
        landHeight = transform.position.y;

        // animations mode
        SetAnimationWrapMode(Animations.Idle,WrapMode.Loop);
        SetAnimationWrapMode(Animations.Run,WrapMode.Loop);
        SetAnimationWrapMode(Animations.RunFast,WrapMode.Loop);
        SetAnimationWrapMode(Animations.Flying,WrapMode.Loop);
		SetAnimationWrapMode(Animations.TurnLeft,WrapMode.Loop);
		SetAnimationWrapMode(Animations.TurnRight,WrapMode.Loop);
		SetAnimationWrapMode(Animations.JumpFromSpeedUp,WrapMode.Once);
        SetAnimationWrapMode(Animations.Land,WrapMode.Once);
        SetAnimationWrapMode(Animations.Crouch,WrapMode.Loop);
        SetAnimationWrapMode(Animations.FallRightLoop, WrapMode.Loop);
        SetAnimationWrapMode(Animations.FallLeftLoop, WrapMode.Loop);
        SetAnimationWrapMode(Animations.FallBackLoop, WrapMode.Loop);

        // Tricks with loop and end clips play start once, loop, end once; start-only tricks just
        // play once. clipS is used without a null check in both branches.
        foreach (TrickStats t in trickFlip) {
            if(t.clipL!=null && t.clipE!=null) {
                t.clipS.wrapMode=WrapMode.Once;
                t.clipL.wrapMode=WrapMode.Loop;
                t.clipE.wrapMode=WrapMode.Once;
                t.trickLoopCount = 0;
            } else {
                t.clipS.wrapMode=WrapMode.Once;
            }
        }
        
        foreach (TrickStats t in trickGrind) {
            if(t.clipL!=null && t.clipE!=null) {
                t.clipS.wrapMode=WrapMode.Once;
                t.clipL.wrapMode=WrapMode.Loop;
                t.clipE.wrapMode=WrapMode.Once;
                t.trickLoopCount = 0;
            } else {
                t.clipS.wrapMode=WrapMode.Once;
            }
        }
    }



	#region Logic Calls

	// RENDER CALL
	public void Begin() {
		// Starting a race is a full reset.
		Reset();
	}

	// RENDER CALL
	public void Reset() {
		// currentTrack has to be the startup track before ForceSpline, which compares the spline
		// against currentTrack's lanes.
		currentTrack = SkateGameManager.Instance.startupTrack;

        endGame.Value = false;
        // reset to start line
		lap = 0;
        matchEnded = false;
		GlobalInformation.Score = 0;

        lastAnimName = string.Empty;

        // Sets the counter to the full time, so the rider has no timed protection; the Idle clip
        // still protects it.
        invincibleCounter = invincibleTime;
		ForceSpline(splineStart);
        // Cleared after ForceSpline so no lane swap is pending at the start line.
        splineNext = null;
        thinkTime=0f;
		speed = 0f;
		hitTime = 0f;
		hitMode = false;
		crouchMode = false;
		meshTilt = 0f;

		meshTiltTarget = 0f;
		normTime = 0f;

        hitFloor = false;
		laneSwap = false;
        laneSwapEnable = true;
		laneSwapTime = 0f;
		// Restores the swap timing that grind entries change.
		laneSwapMaxTime = 0.4f;
		laneSwapDistance = 8f;
		distanceTargetSpline = 0;
		laneDirection = 0;
        positionStart = Vector3.zero;
        positionTarget = Vector3.zero;
        rotationStart = Quaternion.identity;
        rotationTarget = Quaternion.identity;

		trickMode = false;
		trickAllowedDirection = 0;
        trickSplineIn = null;
        trickSplineOut = null;

        preTakeFork = false;

		forkTake = false;
		forkTaken = false;
		forkExit = false;
		forkTrack = null;
		forkGameObject = null;
		forkGameObjectRot = null;
		forkAllowedDirection = 0;
		forkTime = 0f;
		forkMaxTime = 0.5f;
		forkDirection = 0;

		vl = Vector3.zero;
		angleR = 0;
		curveDeltaCenter = 0;
		laneOffset = 0f;

        FoeFightArea[0] = null;
        FoeFightArea[1] = null;

        // Full combo timers mean that the next Step resets both combo steps and the hit count.
        comboTimer[0] = comboMaxTimer;
        comboTimer[1] = comboMaxTimer;
        comboTimer[2] = comboMaxTimer;

        lapTransitionMode = false;
        endMatchTime = 0f;
		boostMode = false;
		boostTime = 0f;

        trickCurr = null;

        if (verboseLevel >= 2) {
			Debug.Log ("Reset player");
		}
	}

	// RENDER CALL
	public void Dump () {
		// Logs this rider's id, position and rotation.
		Debug.Log("p "+ playerId + " "+ transform.position + " " + transform.rotation);
	}

	/// <summary>
	/// Estimates how hard the rider is turning, from its own path: v1 is the sideways direction of
	/// the heading between the two oldest samples, and v2 points from the oldest sample to the
	/// tenth. Their dot product is the sideways drift: 0 on a straight path, and sin 30° = 0.5 for
	/// a path bending 30° to the left, which gives a target of 5 with tiltFactor 10.
	/// </summary>
	void UpdateTilt () {
        pointList.Add(transform.position);
        // Nothing is computed until 11 samples exist; after that, dropping the oldest keeps 10
        // between calls.
        if(pointList.Count>10) {
            Vector3 p1=pointList[0];
		    Vector3 p2=pointList[1];
		    Vector3 p3=pointList[9];
		    Vector3 v1 = p2-p1; v1.Normalize();
		    v1 = Vector3.Cross(v1,Vector3.up);
		    Vector3 v2 = p3-p1;v2.Normalize();
		
		    meshTiltTarget = Vector3.Dot(v1,v2)*tiltFactor;
            pointList.RemoveAt(0);
        }
        // Eases 10% of the way toward the target on each call, so a sudden change of target
        // settles over a few dozen frames.
        meshTilt = Mathf.Lerp(meshTilt,meshTiltTarget,0.1f);    
	}


	/// <summary>
	/// Puts the rider's transform on the spline at position: it converts the distance to a
	/// parameter, moves the body there and faces it along the tangent.
	/// </summary>
	void UpdatePositionOrientationOnSpline () {
		normTime = spline.ConvertDistanceToNormalizedParameter(position);
		
		Vector3 pos = spline.GetPositionOnSpline (normTime);

        float dist = Vector3.Distance(pos, transform.position);

        // On a ramp, or when more than 0.5 units off the spline point, the rider is snapped onto
        // it. Otherwise it moves along its own forward using Time.deltaTime, which is smoother but
        // can drift until the 0.5 limit snaps it back.
        if(rampMode || dist > 0.5f) {
            // Teleport
            transform.position = pos;
        } else { 
            // Linear
            transform.Translate(Vector3.forward*speed*Time.deltaTime);
            // The smooth move never goes below the ground height taken in Start.
            if(transform.position.y < landHeight) {
                transform.position = new Vector3(transform.position.x,landHeight,transform.position.z);
            }
        }

		Vector3 dir = spline.GetTangentToSpline (normTime);
		dir.Normalize ();
		// A zero tangent keeps the previous rotation rather than calling LookRotation on a zero
		// vector.
		if (dir.magnitude > float.Epsilon) {
			transform.rotation = Quaternion.LookRotation (dir); 
		}
        
        float speedQuoficcient = getSpeedQuoficcient(); 
        // The rolling sound plays above 20% of base speed, outside ramps and grinds, and only
        // during run or speed-up clips.
        if(speedQuoficcient > 0.2 && !rampMode && !trickMode) {
            if(currentAnim.ToString().Contains("Run") || currentAnim.ToString().Contains("Speed")){
                mySounds.PlaySound(Sounds.Moving, true, false);
            }
        }

        // Past the third top-speed raise, the lane-swap trail stays on as a speed effect.
        if (topSpeed > stats.maxSpeed && NTopSpeedIncreased > 2) {
            ToggleParticles(ParticleType.SwapLanes, true);
        }
	}

    /// <summary>
    /// Network version of SetUpSFX. Each object is created on all peers at the origin, so the
    /// offsets SetupHierarchy reads back are zero. The hierarchy setup is then sent as a buffered
    /// RPC so every peer, including late joiners, attaches the objects to this character.
    /// </summary>
    void SetUpSFXMP() {
        if (GrindCarParticlesPrefab != null) {
            GrindCarParticles = Network.Instantiate(GrindCarParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        if (LandParticlesPrefab != null) {
            LandParticles = Network.Instantiate(LandParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        if (SwapLanesParticlesPrefab != null) {
            SwapLanesParticles = Network.Instantiate(SwapLanesParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        if (SelfIlummLightPrefab != null) {
            SelfIlummLight = Network.Instantiate(SelfIlummLightPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        //Check to see if object prefabs are missing
        if (grindParticlesPrefab != null) {
            grindParticles = Network.Instantiate(grindParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        if (boostParticlesPrefab != null) {
            boostParticles = Network.Instantiate(boostParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        if (hitParticlesPrefab != null) {
            hitParticles = Network.Instantiate(hitParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        if (collectParticlesPrefab != null) {
            collectParticles = Network.Instantiate(collectParticlesPrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;
        }

        //Load array objects
        if (midAirTrickParticlesPrefabs != null) {

            midAirTrickParticles = new GameObject[midAirTrickParticlesPrefabs.Length];

            for (int i = 0, len = midAirTrickParticlesPrefabs.Length; i < len; i++) {
                midAirTrickParticles[i] = Network.Instantiate(midAirTrickParticlesPrefabs[i], Vector3.zero, Quaternion.identity, 0) as GameObject;
                midAirTrickParticles[i].SetActive(false);
            }
        }

        if (punchParticlesPrefabs != null) {

            punchParticles = new GameObject[punchParticlesPrefabs.Length];

            for (int i = 0, len = punchParticlesPrefabs.Length; i < len; i++) {
                punchParticles[i] = Network.Instantiate(punchParticlesPrefabs[i], Vector3.zero, Quaternion.identity, 0) as GameObject;
                punchParticles[i].SetActive(false);
            }
        }

        //IMPORTANT: Player must have a skate prefab attached
        mySkate = Network.Instantiate(mySkatePrefab, Vector3.zero, Quaternion.identity, 0) as GameObject;

        networkView.RPC("SetupHierarchy", RPCMode.AllBuffered, null);
    }

    /// <summary>
    /// Single-player setup: each assigned prefab is instantiated at its own stored position, which
    /// SetupHierarchy then reuses as the offset from the bone or body it attaches to.
    /// </summary>
    void SetUpSFX() {
        //Check to see if object prefabs are missing
        if (GrindCarParticlesPrefab != null) {
            GrindCarParticles = Instantiate(GrindCarParticlesPrefab) as GameObject;
        }

        if (LandParticlesPrefab != null) {
            LandParticles = Instantiate(LandParticlesPrefab) as GameObject;
        }

        if (SwapLanesParticlesPrefab != null) {
            SwapLanesParticles = Instantiate(SwapLanesParticlesPrefab) as GameObject;
        }

        if (SelfIlummLightPrefab != null) {
            SelfIlummLight = Instantiate(SelfIlummLightPrefab) as GameObject;
        }



        if (grindParticlesPrefab != null) {
            grindParticles = Instantiate(grindParticlesPrefab) as GameObject;
        }
        
        if (boostParticlesPrefab != null) {
            boostParticles = Instantiate(boostParticlesPrefab) as GameObject;
        }

        if (hitParticlesPrefab != null) {
            hitParticles = Instantiate(hitParticlesPrefab) as GameObject;
        }

        if (collectParticlesPrefab != null) {
            collectParticles = Instantiate(collectParticlesPrefab) as GameObject;
        }

        //Load array objects
        if (midAirTrickParticlesPrefabs != null) {

            midAirTrickParticles = new GameObject[midAirTrickParticlesPrefabs.Length];

            for (int i = 0, len = midAirTrickParticlesPrefabs.Length; i < len; i++) {
                midAirTrickParticles[i] = Instantiate(midAirTrickParticlesPrefabs[i]) as GameObject;
                midAirTrickParticles[i].SetActive(false);
            }
        }

        if (punchParticlesPrefabs != null) {

            punchParticles = new GameObject[punchParticlesPrefabs.Length];

            for (int i = 0, len = punchParticlesPrefabs.Length; i < len; i++) {
                punchParticles[i] = Instantiate(punchParticlesPrefabs[i]) as GameObject;
                punchParticles[i].SetActive(false);
            }
        }

        //IMPORTANT: Player must have a skate prefab attached
        mySkate = Instantiate(mySkatePrefab) as GameObject;

        // Has to run after the instantiations above, since it parents what they created.
        SetupHierarchy();
    }

    /// <summary>
    /// Attaches the skate and the effect objects to the character's bones, finding each bone by the
    /// first child transform whose name contains a given word.
    /// </summary>
    void SetupHierarchy() {

        Vector3 tmpPos;
        Quaternion tmpRot;


        if(skateRef == null) {
            foreach (Transform t in character.transform.GetComponentsInChildren<Transform>()) {
                if(t.name.Contains("Dummy_Skate_CNT")) {
                    skateRef = t.gameObject;
                    break;
                }
            }
        }
        if(skateRef == null) {
            Debug.LogError("Error, skate reference missing from character object");
        } else {
            // The skate is snapped onto the skate bone with no offset.
            mySkate.transform.parent = skateRef.transform;
            mySkate.transform.localPosition = Vector3.zero;
            mySkate.transform.localRotation = Quaternion.identity;
        }

        if(leftHand == null) {
            foreach (Transform t in character.transform.GetComponentsInChildren<Transform>()) {
                if(t.name.Contains("LeftHand")) {
                    leftHand = t.gameObject;
                    break;
                }
            }
        }

        if(rightHand == null) {
            foreach (Transform t in character.transform.GetComponentsInChildren<Transform>()) {
                if(t.name.Contains("RightHand")) {
                    rightHand = t.gameObject;
                    break;
                }
            }

        }

        if(head == null) {
            foreach (Transform t in character.transform.GetComponentsInChildren<Transform>()) {
                if(t.name.Contains("Head")) {
                    head = t.gameObject;
                    break;
                }
            }
        }

        //Prepare particles from sensitive and dependent child objects
        if (midAirTrickParticlesPrefabs != null) {
            // Everything from here to the end of the method runs only when the mid-air prefab
            // array is assigned, and the hand effects need both hand bones.
            if (leftHand == null || rightHand == null) {
                Debug.LogError("Error, one or both hand object references are missing.");
            }
            else {
                // The effect's world position and rotation, which come from the prefab, become its
                // local offset under the new parent, so the prefab's placement relative to the
                // origin becomes its placement relative to the bone.
                tmpPos = midAirTrickParticles[0].transform.position;
                tmpRot = midAirTrickParticles[0].transform.rotation;
                midAirTrickParticles[0].transform.parent = leftHand.transform;
                midAirTrickParticles[0].transform.localPosition = tmpPos;
                midAirTrickParticles[0].transform.localRotation = tmpRot;
                midAirTrickParticles[0].SetActive(false);

                tmpPos = midAirTrickParticles[1].transform.position;
                tmpRot = midAirTrickParticles[1].transform.rotation;
                midAirTrickParticles[1].transform.parent = rightHand.transform;
                midAirTrickParticles[1].transform.localPosition = tmpPos;
                midAirTrickParticles[1].transform.localRotation = tmpRot;
                midAirTrickParticles[1].SetActive(false);
            }

            // The hit effect follows the head.
            if (hitParticles != null) {
                tmpPos = hitParticles.transform.position;
                tmpRot = hitParticles.transform.rotation;
                hitParticles.transform.parent = head.transform;
                hitParticles.transform.localPosition = tmpPos;
                hitParticles.transform.localRotation = tmpRot;
                hitParticles.SetActive(false);
            }

            // These effects follow the rider's root, so they move with the body rather than with a
            // bone.
            if (collectParticles != null) {
                tmpPos = collectParticles.transform.position;
                tmpRot = collectParticles.transform.rotation;
                collectParticles.transform.parent = transform;
                collectParticles.transform.localPosition = tmpPos;
                collectParticles.transform.localRotation = tmpRot;
                collectParticles.SetActive(false);
            }

            if (grindParticles != null) {
                tmpPos = grindParticles.transform.position;
                tmpRot = grindParticles.transform.rotation;
                grindParticles.transform.parent = transform;
                grindParticles.transform.localPosition = tmpPos;
                grindParticles.transform.localRotation = tmpRot;
                grindParticles.SetActive(false);
            }

            if (boostParticles != null) {
                tmpPos = boostParticles.transform.position;
                tmpRot = boostParticles.transform.rotation;
                boostParticles.transform.parent = transform;
                boostParticles.transform.localPosition = tmpPos;
                boostParticles.transform.localRotation = tmpRot;
                boostParticles.SetActive(false);
            }

            if (GrindCarParticles != null) {
                tmpPos = GrindCarParticles.transform.position;
                tmpRot = GrindCarParticles.transform.rotation;
                GrindCarParticles.transform.parent = transform;
                GrindCarParticles.transform.localPosition = tmpPos;
                GrindCarParticles.transform.localRotation = tmpRot;
                GrindCarParticles.SetActive(false);
            }

            if (LandParticles != null) {
                tmpPos = LandParticles.transform.position;
                tmpRot = LandParticles.transform.rotation;
                LandParticles.transform.parent = transform;
                LandParticles.transform.localPosition = tmpPos;
                LandParticles.transform.localRotation = tmpRot;
                LandParticles.SetActive(false);
            }

            if (SwapLanesParticles != null) {
                tmpPos = SwapLanesParticles.transform.position;
                tmpRot = SwapLanesParticles.transform.rotation;
                SwapLanesParticles.transform.parent = transform;
                SwapLanesParticles.transform.localPosition = tmpPos;
                SwapLanesParticles.transform.localRotation = tmpRot;
                SwapLanesParticles.SetActive(false);
            }
            if (SelfIlummLight != null) {
                tmpPos = SelfIlummLight.transform.position;
                tmpRot = SelfIlummLight.transform.rotation;

                SelfIlummLight.transform.parent = transform;
                SelfIlummLight.transform.localPosition = tmpPos;
                SelfIlummLight.transform.localRotation = tmpRot;
                SelfIlummLight.SetActive(false);
            }

            // Punch effects are parented to the character model.
            if (punchParticles != null) {
                foreach (GameObject prtcl in punchParticles) {
                    tmpPos = prtcl.transform.position;
                    tmpRot = prtcl.transform.rotation;
                    prtcl.transform.parent = character.transform;
                    prtcl.transform.localPosition = tmpPos;
                    prtcl.transform.localRotation = tmpRot;
                    prtcl.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// RPC target sent by ToggleParticles in multiplayer; it runs on every peer.
    /// </summary>
    [RPC]
    void ToggleParticlesMP(int type) {
        ToggleParticlesSP(type);
    }

    /// <summary>
    /// Flips the active state, not setting it, so two calls cancel each other; ToggleParticles
    /// calls it only when the current state differs from the wanted one.
    /// </summary>
    void ToggleParticlesSP(int type) {
        switch ((ParticleType)type) {
        case ParticleType.Boost:
            boostParticles.SetActive(!boostParticles.activeSelf);
            break;
        case ParticleType.Collection:
            collectParticles.SetActive(!collectParticles.activeSelf);
            break;
        case ParticleType.Grind:
            grindParticles.SetActive(!grindParticles.activeSelf);
            break;
        case ParticleType.Hit:
            hitParticles.SetActive(!hitParticles.activeSelf);
            break;
        case ParticleType.MidAir:
            for (int i = 0; i < midAirTrickParticles.Length; i++) {
                midAirTrickParticles[i].SetActive(!midAirTrickParticles[i].activeSelf);
            }
            break;
        case ParticleType.PowerGlow:
            for (int i = 0; i < powerGlowParticles.Length; i++) {
                powerGlowParticles[i].SetActive(!powerGlowParticles[i].activeSelf);
            }
            break;
        case ParticleType.Punch:
            for (int i = 0; i < punchParticles.Length; i++) {
                punchParticles[i].SetActive(!punchParticles[i].activeSelf);
            }
            break;
        case ParticleType.GrindCar:
            GrindCarParticles.SetActive(!GrindCarParticles.activeSelf);
            break;

        case ParticleType.SwapLanes:
            SwapLanesParticles.SetActive(!SwapLanesParticles.activeSelf);
            break;

        case ParticleType.Land:
            LandParticles.SetActive(!LandParticles.activeSelf);
            break;
        }
    }

    /// <summary>
    /// Brings one effect group to the wanted state, and does so only when it differs, so the flip
    /// in ToggleParticlesSP lands on the right state. Missing objects leave shouldToggle false,
    /// which makes it safe to call before the effects exist.
    /// </summary>
    void ToggleParticles(ParticleType type, bool state) {
        // Verify for null values just in case
        // Also, dont toggle until prefab is instantiated
        
        if (ParticleEffectsOn != null && !ParticleEffectsOn.Value) return;

        bool shouldToggle = false;

        switch (type) {
        case ParticleType.Boost:
            if (boostParticles != null) {
                shouldToggle = boostParticles.activeSelf == state ? false : true;
            }
            break;
        case ParticleType.Collection:
            if (collectParticles != null) {
                shouldToggle = collectParticles.activeSelf == state ? false : true;
            }
            break;
        case ParticleType.Grind:
            if (grindParticles != null) {
                shouldToggle = grindParticles.activeSelf == state ? false : true;
            }
            break;
        case ParticleType.Hit:
            if (hitParticles != null) {
                shouldToggle = hitParticles.activeSelf == state ? false : true;
            }
            break;
        case ParticleType.MidAir:
            // Array groups are judged by their first element, since the members are always flipped
            // together.
            if (midAirTrickParticles != null && midAirTrickParticles.Length > 0) {
                shouldToggle = midAirTrickParticles[0].activeSelf == state ? false : true;
            }
            break;
        case ParticleType.PowerGlow:
            if (powerGlowParticles != null && powerGlowParticles.Length > 0) {
                shouldToggle = powerGlowParticles[0].activeSelf == state ? false : true;
            }
            break;
        case ParticleType.Punch:
            if (punchParticles != null && punchParticles.Length > 0) {
                shouldToggle = punchParticles[0].activeSelf == state ? false : true;
            }
            break;
        case ParticleType.GrindCar:
            if (GrindCarParticles != null) {
                shouldToggle = GrindCarParticles.activeSelf == state ? false : true;
            }
            break;

        case ParticleType.SwapLanes:
            if (SwapLanesParticles != null) {
                shouldToggle = SwapLanesParticles.activeSelf == state ? false : true;
            }
            break;

        case ParticleType.Land:
            if (LandParticles != null) {
                shouldToggle = LandParticles.activeSelf == state ? false : true;
            }
            break;

        }
        // In multiplayer the buffered RPC flips the effect on every peer, this one included, and
        // late joiners replay the flips in order.
        if(shouldToggle) {
            if (GlobalInformation.SinglePlayer) {
                ToggleParticlesSP((int)type);
            } else {
                networkView.RPC("ToggleParticlesMP", RPCMode.AllBuffered, (int)type);

            }
        }
    }

    #region Animation Functions

    /// <summary>
    /// Fills myAnimations from the clip names in the character's Animation, then from the clips
    /// assigned in the trick lists. Names not listed are ignored and their enum values stay
    /// unmapped. Some enum names differ from their clips, for example "Ollie_Car" becomes
    /// JumpFromSpeedUp and "HeelFlip" becomes JumpFromRun.
    /// </summary>
    void SetUpAnimations () {
        //animations
        foreach (AnimationState state in character.GetComponent<Animation>()) {
            switch (state.name) {

            //Action animations
            case "Run":
                myAnimations[Animations.Run] = state.clip;
                break;
            case "Ramp_Flying_Loop":
                myAnimations[Animations.Flying] = state.clip;
                break;
            case "Turn_Left":
                myAnimations[Animations.TurnLeft] = state.clip;
                break;
            case "Turn_Right":
                myAnimations[Animations.TurnRight] = state.clip;
                break;
            case "Into_SpeedUp":
                myAnimations[Animations.RunIntoSpeedUp] = state.clip;
                break;
            case "Grind_Over_Car":

                myAnimations[Animations.GrindOffCar] = state.clip;
                break;
            case "Land":
                myAnimations[Animations.Land] = state.clip;
                break;
            case "Cover":
                myAnimations[Animations.Crouch] = state.clip;
                break;
            case "SpeedUp":
                myAnimations[Animations.SpeedUp] = state.clip;
                break;
			case "Fight_01":
				myAnimations[Animations.Fight1] = state.clip;
				break;
			case "Fight_02":
				myAnimations[Animations.Fight2] = state.clip;
				break;
            case "Fight_03":
                myAnimations[Animations.Fight3] = state.clip;
                break;
			case "Fight_01_to_Run":
				myAnimations[Animations.Fight1ToRun] = state.clip;
				break;
			case "Fight_02_to_Run":
				myAnimations[Animations.Fight2ToRun] = state.clip;
				break;
			case "Fight_01_Reverse":
				myAnimations[Animations.Fight1Reverse] = state.clip;
				break;
			case "Fight_02_Reverse":
				myAnimations[Animations.Fight2Reverse] = state.clip;
				break;
			case "Fight_03_Reverse":
                myAnimations[Animations.Fight3Reverse] = state.clip;
                break;
			case "Fight_01_Reverse_to_Run":
				myAnimations[Animations.Fight1ReverseToRun] = state.clip;
				break;
			case "Fight_02_Reverse_to_Run":
				myAnimations[Animations.Fight2ReverseToRun] = state.clip;
				break;

            case "Get_Hit_Front":
                myAnimations[Animations.GetHitFront] = state.clip;
                break;

            case "Get_Hit_Back":
                myAnimations[Animations.GetHitBack] = state.clip;
                break;

            case "Fall_Left":
                myAnimations[Animations.FallLeft] = state.clip;
                break;

            case "Fall_Left_Loop":
                myAnimations[Animations.FallLeftLoop] = state.clip;
                break;

            case "Fall_Right":
                myAnimations[Animations.FallRight] = state.clip;
                break;

            case "Fall_Right_Loop":
                myAnimations[Animations.FallRightLoop] = state.clip;
                break;

            case "Fall_Back":
                myAnimations[Animations.FallBack] = state.clip;
                break;
            
            case "Fall_Back_Loop":
                myAnimations[Animations.FallBackLoop] = state.clip;
                break;
            //Generic Animations
            case "Idle_Stand":
				myAnimations[Animations.Idle] = state.clip;
				break;
            case "Into_Run":
                myAnimations[Animations.IdleIntoRun] = state.clip;
                break;
            case "Ollie_Car":
                myAnimations[Animations.JumpFromSpeedUp] = state.clip;
                break;

            case "HeelFlip":
                myAnimations[Animations.JumpFromRun] = state.clip;
                break;

            case "Fall_Left_High":
                myAnimations[Animations.FallLeftHigh] = state.clip;
                break;

            case "Fall_Right_High":
                myAnimations[Animations.FallRightHigh] = state.clip;
                break;
            case "Land_to_SpeedUp":
                myAnimations[Animations.LandIntoSpeedUp] = state.clip;
                break;
            }
        }

        // Grind tricks are matched on the exact clip names, including their spelling, so a renamed
        // clip stops resolving and GetAnimationId returns Idle for it.
        foreach (TrickStats trick in trickGrind) {
            if (trick.clipS != null) {
                switch (trick.clipS.name) {
                case "Ollie_Into":
                    myAnimations[Animations.OllieInto] = trick.clipS;
                    break;
                case "DarkSlide_Into":
                    myAnimations[Animations.DarkslideInto] = trick.clipS;

                    break;

                case "BoadrSlide_Into":
                    myAnimations[Animations.BoardSlideInto] = trick.clipS;
                    break;

                case "50/50_Into":
                    myAnimations[Animations.HalfHalfInto] = trick.clipS;
                    break;

                case "NoseSlide_Into":
                    myAnimations[Animations.NoseSlideInto] = trick.clipS;

                    break;

                default:
                    break;

                }
            }

            // Some air-trick clip names are also accepted in the loop slot of a grind trick.
            if (trick.clipL != null) {
                switch (trick.clipL.name) {
                case "Ollie_(grind)_Loop":
                    myAnimations[Animations.OllieLoop] = trick.clipL;
                    break;

                case "DarkSlide_Loop":
                    myAnimations[Animations.DarkslideLoop] = trick.clipL;
                    break;

                case "BoadrSlide_Loop":
                    myAnimations[Animations.BoardSlideLoop] = trick.clipL;
                    break;

                case "50/50_Loop":
                    myAnimations[Animations.HalfHalfLoop] = trick.clipL;
                    break;

                case "NoseSlide_Loop":
                    myAnimations[Animations.NoseSlideLoop] = trick.clipL;

                    break;
                // Air tricks
                case "PopShoveIt":
                    myAnimations[Animations.Popshoveit] = trick.clipL;
                break;
                case "Manual":
                    myAnimations[Animations.Manual] = trick.clipL;
                    break;

                case "KickFlip":
                    myAnimations[Animations.Kickflip] = trick.clipL;
                    break;
                default:
                    break;
                }
        }

            if (trick.clipE != null) {
                switch (trick.clipE.name) {
                case "Ollie_to_Run":
                    myAnimations[Animations.OllieToRun] = trick.clipE;
                break;

                case "DarkSlide_to_Run":
                    myAnimations[Animations.DarkslideToRun] = trick.clipE;
                    break;

                case "BoadrSlide_to_Run":
                    myAnimations[Animations.BoardSlideToRun] = trick.clipE;

                    break;

                case "50/50_to_Run":
                    myAnimations[Animations.HalfHalfToRun] = trick.clipE;

                    break;

                case "NoseSlide_To_Run":
                    myAnimations[Animations.NoseSlideToRun] = trick.clipE;
                    break;

                default:
                    break;

                }
            }
        }
    
        // Only the start clips of ramp tricks are mapped, since their loop and end clips are never
        // passed to GetAnimationId by name.
        foreach (TrickStats trick in trickFlip) {
            if (trick.clipS != null) {
                switch (trick.clipS.name) {
                case "Ramp_Trick_Axial_900":
                    myAnimations[Animations.RampAxial] = trick.clipS;
                    break;

                case "Ramp_Trick_Moon_720":
                    myAnimations[Animations.RampMoon] = trick.clipS;
                    break;

                case "Ramp_Trick_900_McTwist":
                    myAnimations[Animations.RampMcTwist] = trick.clipS;
                    break;
                }
            }
        }
    }

    #endregion
	#endregion

    /// <summary>
    /// Turns on the body light only in two scenes picked by name.
    /// </summary>
    void CheckSelfIllum() {

        if (SelfIlummLight != null) {
            if (Application.loadedLevelName.Equals("ChinaTown") || Application.loadedLevelName.Equals("TownReverse")) {
                SelfIlummLight.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Carries out one AI action, mostly by posting the same SkateGameManager events a human would
    /// produce, and sets decisionTime to minus the time the action needs. For a blocked lane change
    /// with waitSuccess set, a zero-length Wait is put at the front of the queue instead.
    /// </summary>
    void AIAct(AIActions action, bool waitSuccess = false) {
        switch (action) {
        case AIActions.ChangeLaneLeft:
            // Moves left only when no foe is held on the left; leaving a crouch first also
            // restarts the run clip.
            if (laneSwapEnable && FoeFightArea[0] == null) {
                laneDirection = -1;
                if (crouchMode) {
                    crouchMode = false;
                    PlayAnim(Animations.Run);
                }
                SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_LEFT);
                // Waits for the length of one swap, normally 0.4 s.
                decisionTime = -laneSwapMaxTime;
            } else if (waitSuccess) {
                currentTactic.Insert(0, AIActions.Wait);
                waitTime = 0f;
                decisionTime = 0f;
            }
            break;
        case AIActions.ChangeLaneRight:
            if (laneSwapEnable && FoeFightArea[1] == null) {
                laneDirection = 1;
                if (crouchMode) {
                    crouchMode = false;
                    PlayAnim(Animations.Run);
                }
                SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_RIGHT);
                decisionTime = -laneSwapMaxTime;
            } else if (waitSuccess) {
                currentTactic.Insert(0, AIActions.Wait);
                waitTime = 0f;
                decisionTime = 0f;
            }
            break;
        // A pending wait turns into decisionTime. With no wait left, the action now at the front
        // of the queue is called at once with waitSuccess, without being removed from the queue.
        case AIActions.Wait:
            if (waitTime > 0f) {
                decisionTime = -waitTime;
            } else {
                AIAct(currentTactic[0], true);
            }
            break;
        // Waits as long as one crouch clip; LeaveCrouch waits as long as one run clip.
        case AIActions.Crouch:
            SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_ENTER);
            decisionTime = -GetAnimationLength(Animations.Crouch);
            break;
        case AIActions.LeaveCrouch:
            SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_LEAVE);
            decisionTime = -GetAnimationLength(Animations.Run);
            break;
        // The MOVE_LEFT event becomes a punch in HandleInput when a foe is confirmed on that side.
        // The wait covers the punch plus its recovery clip, for example 0.6 + 0.4 = 1.0 s for the
        // first combo step; the third step has no recovery clip.
        case AIActions.FightLeft:
            laneDirection = -1;
            if (crouchMode) {
                crouchMode = false;
            }
            SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_LEFT);
            switch (nAttack[0]) {
            case 0:
                decisionTime = -(GetAnimationLength(Animations.Fight1Reverse) + GetAnimationLength(Animations.Fight1ReverseToRun));
                break;
            case 1:
                decisionTime = -(GetAnimationLength(Animations.Fight2Reverse) + GetAnimationLength(Animations.Fight2ReverseToRun));
                break;
            case 2:
                decisionTime = -GetAnimationLength(Animations.Fight3Reverse);
                break;
            }
            break;
        case AIActions.FightRight:
            laneDirection = 1;
            if (crouchMode) {
                crouchMode = false;
            }
            SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_RIGHT);
            switch (nAttack[1]) {
            case 0:
                decisionTime = -(GetAnimationLength(Animations.Fight1) + GetAnimationLength(Animations.Fight1ToRun));
                break;
            case 1:
                decisionTime = -(GetAnimationLength(Animations.Fight2) + GetAnimationLength(Animations.Fight2ToRun));
                break;
            case 2:
                decisionTime = -GetAnimationLength(Animations.Fight3);
                break;
            }
            break;
        // With a 1.0 s speed-up jump clip, a queued lane change follows after 0.4 s instead of 1.0
        // s.
        case AIActions.Jump:
            SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_JUMP);
            // A lane change right after the jump only waits for part of it
            if (currentTactic.Count > 0 &&
                (currentTactic[0] == AIActions.ChangeLaneLeft || currentTactic[0] == AIActions.ChangeLaneRight)) {
                decisionTime = -GetAnimationLength(Animations.JumpFromSpeedUp) / 2.5f;
            } else {
                decisionTime = -GetAnimationLength(Animations.JumpFromSpeedUp);
            }
            break;
        }
    }

    /// <summary>
    /// Combats AI, crazy mess, this needs to be better implemented.
    /// </summary>
    protected void AIDecideEasy() {
        // Simpler AI: it probes for obstacles, plans a dodge, follows the player through forks,
        // keeps off the player's lane and punches foes beside it. Queued actions are issued one
        // per call, with no wait on decisionTime.
        if(trickMode) return;

        if(currentTactic.Count >0) {
            AIActions action = currentTactic[0];
            currentTactic.RemoveAt(0);
            AIAct(action);
            return;
        }

        float normTime = spline.ConvertDistanceToNormalizedParameter(position);
        
        Vector3 currentSpinePos;

        // During a swap the near probes start from the target lane, so the dodge check looks where
        // the rider is going.
        if(splineNext != null && splineNext != spline)
            currentSpinePos = splineNext.GetPositionOnSpline(normTime);
        else
            currentSpinePos = spline.GetPositionOnSpline(normTime);

        // The current spline's parameter is applied to all three lanes to find the far-probe
        // origins; on a ramp all three use the ramp's left spline.
        Vector3 nextSpinePosLeft, nextSpinePosCenter, nextSpinePosRight;

        if(!rampMode) {
            nextSpinePosLeft = currentTrack.mainTrackLeft.GetPositionOnSpline(normTime);
            nextSpinePosCenter = currentTrack.mainTrackCenter.GetPositionOnSpline(normTime);
            nextSpinePosRight = currentTrack.mainTrackRight.GetPositionOnSpline(normTime);
        } else {
            nextSpinePosLeft = launchRamp.splineLeft.GetComponent<Spline>().GetPositionOnSpline(normTime);
            nextSpinePosCenter = launchRamp.splineLeft.GetComponent<Spline>().GetPositionOnSpline(normTime);
            nextSpinePosRight = launchRamp.splineLeft.GetComponent<Spline>().GetPositionOnSpline(normTime);
        }

        Vector3 tangent = spline.GetTangentToSpline(normTime);
        tangent.Normalize();

        // Far probes start 0.5 above each lane and run 30 units along the tangent, to tell which
        // lanes are clear to move into.
        Ray frontRayLeft = new Ray(nextSpinePosLeft + new Vector3(0, 0.5f,0), tangent);
        Ray frontRayRight = new Ray(nextSpinePosRight+ new Vector3(0, 0.5f,0), tangent);
        Ray frontRayCenter = new Ray(nextSpinePosCenter+ new Vector3(0, 0.5f,0), tangent);
        

        // Near probes start 0.5 to either side of the rider's lane and run 15 units ahead, to
        // decide whether the rider has to dodge.
        Ray rayLeft = new Ray(currentSpinePos + new Vector3(0, 0.5f,0) + transform.right*0.5f, transform.forward);
        Ray rayRight = new Ray(currentSpinePos+ new Vector3(0, 0.5f,0) - transform.right*0.5f, transform.forward);

        RaycastHit hit;


        bool canGoLeftFront= true;
        bool canGoRightFront= true;

        // Reads the external dodge request and clears it, so it is used only once.
        bool meantEvade= LeaveLane;
        LeaveLane=false;

        bool adversaryLeft= false;
        bool adversaryRight= false;

        float raycastDistance = 15f;

        if(FoeFightArea[0] != null) { 
            adversaryLeft = true;
        }
        if(FoeFightArea[1] != null) {
            adversaryRight = true;
        }
        
        // In the center lane both sides are probed. When the near hit belongs to an obstacle
        // moving on a side lane, that side is also marked blocked.
        if(spline == currentTrack.mainTrackCenter) {

            if(Physics.Raycast(frontRayLeft, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                canGoLeftFront = false;
            }

            if(Physics.Raycast(frontRayRight, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                canGoRightFront = false;
            }

            if(Physics.Raycast(rayLeft,out hit, raycastDistance,(int)aiCollideObstacles) ||
                Physics.Raycast(rayRight,out hit, raycastDistance,(int)aiCollideObstacles)){
                meantEvade = true;

                ObstacleAI obst = hit.collider.gameObject.GetComponent<ObstacleAI>();
                if(obst!=null){
                    if(obst.spline==currentTrack.mainTrackRight) {
                        canGoRightFront = false;
                    } else if(obst.spline==currentTrack.mainTrackLeft) {
                        canGoLeftFront = false;
                    }
                } 
            }

        } else if(spline == currentTrack.mainTrackLeft){
            // From the left lane the rider can move further left only onto a rail on that side.
            if(trickAllowedDirection != -1) {
                canGoLeftFront = false;
            }

            if(Physics.Raycast(frontRayCenter, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                canGoRightFront = false;
            }

            if(Physics.Raycast(rayRight,out hit, raycastDistance,(int)aiCollideObstacles)){
                meantEvade = true;

                ObstacleAI obst = hit.collider.gameObject.GetComponent<ObstacleAI>();
                if(obst!=null){
                    if(obst.spline==currentTrack.mainTrackCenter) {
                        canGoRightFront = false;
                    }
                } 
            }

        } else {
            // From the right lane the rider can move further right only onto a rail on that side.
            if(Physics.Raycast(frontRayCenter, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                canGoLeftFront = false;
            }

            if(trickAllowedDirection != 1)
                canGoRightFront = false;

            if(Physics.Raycast(rayLeft,out hit, raycastDistance,(int)aiCollideObstacles)){
                meantEvade = true;

                ObstacleAI obst = hit.collider.gameObject.GetComponent<ObstacleAI>();
                if(obst!=null) {
                    if(obst.spline==currentTrack.mainTrackCenter) {
                        canGoLeftFront = false;
                    }
                } 
            }

        }

        // Select an available maneuver
        if(meantEvade) {
            decisionTime = 0;
            // Dodge choice: move to a free side with no foe; with a foe on that side, cross to the
            // other side if it is free, crouch if already hit, or else wait and jump. The jump
            // wait grows with speed: at speed 20 it is 20 × 0.9 / 10 = 1.8 s.
            if(canGoLeftFront) {
                if(adversaryLeft) {
                    if(canGoRightFront) {
                        currentTactic.Add(AIActions.ChangeLaneRight);
                    } else if(nHit >0) {
                        currentTactic.Add(AIActions.Crouch);
                    } else {
                        currentTactic.Add(AIActions.Wait);
                        currentTactic.Add(AIActions.Jump);
                        waitTime = speed*0.9f/10;
                    }
                } else 
                    currentTactic.Add(AIActions.ChangeLaneLeft);
            } else if(canGoRightFront) {
                if(adversaryRight) { 
                    if(nHit >0) {
                        currentTactic.Add(AIActions.Crouch);
                    } else { 
                        currentTactic.Add(AIActions.Wait); 
                        currentTactic.Add(AIActions.Jump);
                        waitTime = speed*0.9f/10;
                    }
                } else 
                    currentTactic.Add(AIActions.ChangeLaneRight);
            }
            
            // With no side to move to, the rider waits and jumps.
            if(currentTactic.Count ==0 ) {
                currentTactic.Add(AIActions.Wait); 
                currentTactic.Add(AIActions.Jump);
                waitTime = speed*0.9f/10;
            }

            return;
        }
  
        // Equal to !forkTaken || !forkTake: the rider may start a fork unless it is already
        // mid-fork on a branch.
        if(!forkTaken && forkTake || !forkTake) {
            if(forkAllowedDirection==1 || forkAllowedDirection ==-1) {
                // Follows the player into a fork when both are at the same fork and the player is
                // already on the fork track or taking it.
                if(currentTrack!=forkGameObject.GetComponent<Track>()) {
                    if(thePlayer.forkGameObject == forkGameObject) {
                        if(thePlayer.currentTrack == forkGameObject.GetComponent<Track>()
                            || thePlayer.forkTake) {
                            ForkTake();
                            decisionTime = -forkMaxTime;
                            return;
                        }
                    }
                }
            }
        }

        // Side lanes: cross toward the player's side lane when the way is clear.
        if(spline==currentTrack.mainTrackLeft && thePlayer.spline == currentTrack.mainTrackRight && canGoRightFront) {
            currentTactic.Add(AIActions.ChangeLaneRight);
            return;
        }
        if(spline==currentTrack.mainTrackRight && thePlayer.spline == currentTrack.mainTrackLeft && canGoLeftFront) {
            currentTactic.Add(AIActions.ChangeLaneLeft);
            return;
        }

        // Sharing the player's lane: move off it, trying left first and then right.
        if(spline==thePlayer.spline) {
            if(UnityEngine.Random.Range(0,10) >5) {
                if(canGoLeftFront){
                    currentTactic.Add(AIActions.ChangeLaneLeft);
                    return;
                }
                if(canGoRightFront){ 
                    currentTactic.Add(AIActions.ChangeLaneRight);
                    return;
                }
            } else {
                if(canGoLeftFront){
                    currentTactic.Add(AIActions.ChangeLaneLeft);
                    return;
                }
                if(canGoRightFront) {
                    currentTactic.Add(AIActions.ChangeLaneRight);
                    return;
                }
            }
        } 

        // Foes on both sides: crouch for one second and then stand, instead of punching.
        if(adversaryLeft && adversaryRight) {
            currentTactic.Add(AIActions.Crouch);
            currentTactic.Add(AIActions.Wait);
            currentTactic.Add(AIActions.LeaveCrouch);
            waitTime = 1.0f;
            return;
        }

        if(adversaryRight) {
            currentTactic.Add(AIActions.FightRight);
            return;
        }

        if(adversaryLeft) {
            currentTactic.Add(AIActions.FightLeft);
            return;
        }
    }

    //don't think there is a point on doing this method public.
    //It is notice that the AI functions much better on Medium and harder than easy
    protected void AIDecideMedium () {
        // Fuller AI: obstacle probing and the dodge plan run only when no dodge is already under
        // way, and a new dodge replaces the queue. Queued actions are issued only once
        // decisionTime reaches 0.1, and after the queue empties the routine tries forks, fights,
        // lane positioning against the player and grinds, in that order.
        if(trickMode) return;

        float normTime = spline.ConvertDistanceToNormalizedParameter(position);
        
        Vector3 currentSpinePos;

        if(splineNext!=null && splineNext!= spline)
            currentSpinePos = splineNext.GetPositionOnSpline(normTime);
        else
            currentSpinePos = spline.GetPositionOnSpline(normTime);

        Vector3 nextSpinePosLeft, nextSpinePosCenter, nextSpinePosRight;

        if(!rampMode) {
            nextSpinePosLeft = currentTrack.mainTrackLeft.GetPositionOnSpline(normTime);
            nextSpinePosCenter = currentTrack.mainTrackCenter.GetPositionOnSpline(normTime);
            nextSpinePosRight = currentTrack.mainTrackRight.GetPositionOnSpline(normTime);
        } else {
            nextSpinePosLeft = launchRamp.splineLeft.GetComponent<Spline>().GetPositionOnSpline(normTime);
            nextSpinePosCenter = launchRamp.splineLeft.GetComponent<Spline>().GetPositionOnSpline(normTime);
            nextSpinePosRight = launchRamp.splineLeft.GetComponent<Spline>().GetPositionOnSpline(normTime);
        }

        Vector3 tangent = spline.GetTangentToSpline(normTime);
        tangent.Normalize();

        Ray frontRayLeft = new Ray(nextSpinePosLeft + new Vector3(0, 0.5f,0), tangent);
        Ray frontRayRight = new Ray(nextSpinePosRight+ new Vector3(0, 0.5f,0), tangent);
        Ray frontRayCenter = new Ray(nextSpinePosCenter+ new Vector3(0, 0.5f,0), tangent);
        

        Ray rayLeft = new Ray(currentSpinePos + new Vector3(0, 0.5f,0) + transform.right*0.5f, transform.forward);
        Ray rayRight = new Ray(currentSpinePos+ new Vector3(0, 0.5f,0) - transform.right*0.5f, transform.forward);
        
        RaycastHit hit;

        bool canGoLeftFront= true;
        bool canGoRightFront= true;

        bool meantEvade= LeaveLane;
        bool adversaryLeft= false;
        bool adversaryRight= false;

        float raycastDistance = 15f;

        if(FoeFightArea[0] != null) { 
            adversaryLeft = true;
        }
        if(FoeFightArea[1] != null) {
            adversaryRight = true;
        }

        // While a dodge is under way the probes are skipped, so a dodge is not replanned halfway
        // through.
        if(!dodgingTactic) {
            if(spline == currentTrack.mainTrackCenter) {

                if(Physics.Raycast(frontRayLeft, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                    canGoLeftFront = false;
                }

                if(Physics.Raycast(frontRayRight, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                    canGoRightFront = false;
                }

                if(Physics.Raycast(rayLeft,out hit, raycastDistance,(int)aiCollideObstacles) ||
                    Physics.Raycast(rayRight,out hit, raycastDistance,(int)aiCollideObstacles)){
                    meantEvade = true;

                    ObstacleAI obst = hit.collider.gameObject.GetComponent<ObstacleAI>();
                    if(obst!=null){
                        if(obst.spline==currentTrack.mainTrackRight) {
                            canGoRightFront = false;
                        } else if(obst.spline==currentTrack.mainTrackLeft) {
                            canGoLeftFront = false;
                        }
                    } 
                }
            } else if(spline == currentTrack.mainTrackLeft){
                // Unlike the easy routine, the outer lanes are never left here during a dodge;
                // rails are entered through the grind logic at the end.
                canGoLeftFront = false;

                if(Physics.Raycast(frontRayCenter, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                    canGoRightFront = false;
                }

                if(Physics.Raycast(rayRight,out hit, raycastDistance,(int)aiCollideObstacles)){
                    meantEvade = true;

                    ObstacleAI obst = hit.collider.gameObject.GetComponent<ObstacleAI>();
                    if(obst!=null){
                        if(obst.spline==currentTrack.mainTrackCenter) {
                            canGoRightFront = false;
                        }
                    }
                }
            } else {
                
                if(Physics.Raycast(frontRayCenter, out hit,raycastDistance*2.0f, (int)aiCollideObstacles)){
                    canGoLeftFront = false;
                }


                canGoRightFront = false;

                if(Physics.Raycast(rayLeft,out hit, raycastDistance,(int)aiCollideObstacles)){
                    meantEvade = true;

                    ObstacleAI obst = hit.collider.gameObject.GetComponent<ObstacleAI>();
                    if(obst!=null) {
                        if(obst.spline==currentTrack.mainTrackCenter) {
                            canGoLeftFront = false;
                        }
                    } 
                }
            }

            // A new dodge replaces any planned actions and marks the rider as dodging until the
            // queue empties.
            if(meantEvade) {

                //Cleans possible listed tactics for more complex choice making
                currentTactic.Clear();

                decisionTime = 0;
                if(canGoLeftFront) {
                    if(adversaryLeft) {
                        if(canGoRightFront) {
                            currentTactic.Add(AIActions.ChangeLaneRight);
                        } else if(nHit >0) {
                            currentTactic.Add(AIActions.Crouch);
                        } else {
                            currentTactic.Add(AIActions.Wait);
                            currentTactic.Add(AIActions.Jump);
                            waitTime = speed*0.9f/10;
                        }
                    } else 
                        currentTactic.Add(AIActions.ChangeLaneLeft);
                } else if(canGoRightFront) {
                    if(adversaryRight) { 
                        if(nHit >0) {
                            currentTactic.Add(AIActions.Crouch);
                        } else { 
                            currentTactic.Add(AIActions.Wait); 
                            currentTactic.Add(AIActions.Jump);
                            waitTime = speed*0.9f/10;
                        }
                    } else 
                        currentTactic.Add(AIActions.ChangeLaneRight);
                }
                
                if(currentTactic.Count == 0 ) {
                    currentTactic.Add(AIActions.Wait); 
                    currentTactic.Add(AIActions.Jump);
                    waitTime = speed*0.9f/10;
                }
                dodgingTactic=true;
            }
        }     

        // Dodge planning above runs every call, but actions are issued only after the last one has
        // had its time.
        if(decisionTime <.1f) return;

        if(currentTactic.Count >0) {
            AIActions action = currentTactic[0];
            currentTactic.RemoveAt(0);
            AIAct(action);
            return;
        }
        
        // The queue is empty, so the dodge is over and the next call may probe again.
        dodgingTactic=false;

        // Taking a fork here does not return, so a fight or lane choice below may also be queued
        // in the same call.
        if(!forkTaken && forkTake || !forkTake) {
            if(forkAllowedDirection==1 || forkAllowedDirection ==-1) {
                if(currentTrack!=forkGameObject.GetComponent<Track>()) {
                    if(thePlayer.forkGameObject == forkGameObject) {
                        if(thePlayer.currentTrack == forkGameObject.GetComponent<Track>()
                            || thePlayer.forkTake) {
                            ForkTake();
                            decisionTime = -forkMaxTime;
                        }
                    }
                }
            }
        }

      

        // Foes on both sides: crouch for two seconds and then stand.
        if(adversaryLeft && adversaryRight) {
            currentTactic.Add(AIActions.Crouch);
            currentTactic.Add(AIActions.Wait);
            currentTactic.Add(AIActions.LeaveCrouch);
            waitTime = 2.0f;
            return;
        }

        if(adversaryRight) {
            currentTactic.Add(AIActions.FightRight);
            return;
        }

        if(adversaryLeft) {
            currentTactic.Add(AIActions.FightLeft);
            return;
        }


        if(spline==currentTrack.mainTrackLeft && thePlayer.spline == currentTrack.mainTrackRight && canGoRightFront) {
            currentTactic.Add(AIActions.ChangeLaneRight);
            return;
        }
        if(spline==currentTrack.mainTrackRight && thePlayer.spline == currentTrack.mainTrackLeft && canGoLeftFront) {
            currentTactic.Add(AIActions.ChangeLaneLeft);
            return;
        }

        if(spline==thePlayer.spline) {
            if(UnityEngine.Random.Range(0,10) >5) {
                if(canGoLeftFront){
                    currentTactic.Add(AIActions.ChangeLaneLeft);
                    return;
                }
                if(canGoRightFront){ 
                    currentTactic.Add(AIActions.ChangeLaneRight);
                    return;
                }
            } else {
                if(canGoLeftFront){
                    currentTactic.Add(AIActions.ChangeLaneLeft);
                    return;
                }
                if(canGoRightFront) {
                    currentTactic.Add(AIActions.ChangeLaneRight);
                    return;
                }
            }
        } 

        // At a rail the rider swipes toward it when the player is already on that rail, or on a
        // roll: Random.Range(1,10) gives 1 to 9, so "hard" enters on 4–9 (6 of 9) and other
        // difficulties on 7–9 (3 of 9).
        if(!trickMode) {
            if(trickAllowedDirection==1 || trickAllowedDirection ==-1) {
                if(thePlayer.spline == grindObject.GetComponentInChildren<Spline>() || 
                    UnityEngine.Random.Range(1,10) > (difficulty.Value=="hard"? 3.0f: 6.5f)) {
                    currentTactic.Clear();
                    if(trickAllowedDirection==1) {
                        currentTactic.Add(AIActions.ChangeLaneRight);
                    } else {
                        currentTactic.Add(AIActions.ChangeLaneLeft);
                    }    
                    return;
                }
             }
        }
    }

	/// <summary>
	/// Turns one frame of control into SkateGameManager events: AI riders run a decision routine,
	/// and human riders map the current gesture. Nothing is read while the rider is down, in the
	/// lap cinematic, or after the match.
	/// </summary>
	public void GetInput (float dt)
	{
        if(OnGround() || lapTransitionMode || matchEnded) {
            return;
        }

        // AI riders make no decisions while invincible, and decisionTime does not advance then. A
        // routine name other than "easy" goes to the medium routine.
        if (isAi && !IsInvincible()) {
            decisionTime += dt;
            thinkTime = 0f;
            if(!Hurting()) {
                switch(difficulty.Value) {
                case "easy":
                    AIDecideEasy();
                break;
                default:
                    AIDecideMedium();
                break;
                }
            }else if(currentAnim.ToString().Contains("Fall")) {
                currentTactic.Clear();
            }
        } else {
                        
            InputManager.InputGesture gesture = InputManager.instance.GetGesture();
            
            // Side swipes are ignored during a swap and while the rider is down.
            if (gesture == InputManager.InputGesture.GESTURE_SWIPE_LEFT && !laneSwap && !hitFloor && !laneSwap) {      
                SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_LEFT);
            }
            
            if (gesture == InputManager.InputGesture.GESTURE_SWIPE_RIGHT && !laneSwap && !hitFloor && !laneSwap) {
                SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_RIGHT);
            }
            
            // An upward swipe leaves a crouch if crouching, and otherwise jumps when not on a ramp
            // or a rail.
            if (gesture == InputManager.InputGesture.GESTURE_SWIPE_UP) {
                if (crouchMode && !trickMode && !hitFloor && !laneSwap) {
                    SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_LEAVE);
                }
                
                else if(!rampMode && !trickMode && !hitFloor && !laneSwap){
                    SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_JUMP);
                    
                }
            }
            
            if (gesture == InputManager.InputGesture.GESTURE_SWIPE_DOWN && !rampMode && !trickMode && !hitFloor) {
                SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_ENTER);
            }
            
            // Releasing the touch during a ramp flight asks for a flip trick.
            if (gesture == InputManager.InputGesture.GESTURE_TOUCH_RELEASE && rampMode && !trickMode) {
                SkateGameManager.Instance.AddEvent(playerId, SkateGameManager.SkateAction.ACTION_TRICK_FLIP);
            }
        }
    }

	#region Fork Methods

    /// <summary>
    /// Remembers a fork request made inside a prepare trigger; Step calls ForkTake once a ForkLeft
    /// or ForkRight trigger sets the direction to ±1.
    /// </summary>
    void PreForkTake() {
       preTakeFork = true;
    }

    /// <summary>
    /// Draws a red debug line for 60 seconds between two points at depth z, each passed through the
    /// fork object's inverse transform.
    /// </summary>
    void Test(float z) {

        Debug.DrawLine(forkGameObject.transform.InverseTransformPoint(new Vector3(0, 0, z)), forkGameObject.transform.InverseTransformPoint(new Vector3(3, 0, z)), Color.red, 60f);
    }

	/// <summary>
	/// Starts the arc onto a fork branch. The rider's local z in the fork object's frame picks the
	/// branch lane, and the arc's center gR and the turn clip are set up; Step then runs the arc
	/// for forkMaxTime.
	/// </summary>
	void ForkTake(){

        //Connection to a Track. Will be managed with a spline. 
        forkTrack = forkGameObject.GetComponent<Track>();

		if(forkTrack != null) {

			// A branch track missing any lane cancels the fork.
			if(forkTrack.mainTrackLeft == null) {
				forkTake = false;
				return;
			}
			if(forkTrack.mainTrackCenter == null) {
				forkTake = false;
				return;
			}
			if(forkTrack.mainTrackRight == null) {
				forkTake = false;
				return;
			}

            Vector3 gVect = forkGameObject.transform.InverseTransformPoint(transform.position);

			forkTake = true;
			
			forkDirection = forkAllowedDirection;
			
			if(forkAllowedDirection == -1) {
                //Fork position, you are handled to the correct track, just before the track fork.
				if(gVect.z > 3 ) {
					forkTaken = true;
					SetSplineNext(forkTrack.mainTrackLeft);
                    laneOffset = 0;
				} else if(gVect.z > 1.5f) {
					forkTaken = true;
					SetSplineNext(forkTrack.mainTrackCenter);
                    laneOffset = 1.432671f;
				} else if(gVect.z > 0) {
					forkTaken = true;
					SetSplineNext(forkTrack.mainTrackRight);
                    laneOffset = 2.865342f;
				} else {
                    Debug.LogWarning("Do nothing "+gVect.z);
					forkTake = false;
					return;
				}

                //Fork Splined Curve
                Vector3 gVectR = forkGameObjectRot.transform.InverseTransformPoint(transform.position);
                
                // Arc center in the rotation object's frame, shifted sideways by the lane offset;
                // Step takes |gR.x| minus 1.432671 as the radius.
                gR = new Vector3(gVectR.z+laneOffset,0,gVectR.z);

                curveDeltaCenter = -(vl.z - 6+laneOffset);
                
                PlayAnim(Animations.TurnLeft);
			} else if(forkAllowedDirection == 1) {
				// For a right fork the thresholds are mirrored: below -3 the right lane, below
				// -1.5 the center, below 0 the left.
				if(gVect.z < -3 ) {
					forkTaken = true;
					SetSplineNext(forkTrack.mainTrackRight);
                    laneOffset = 0;
				} else if(gVect.z < -1.5f) {
					forkTaken = true;
					SetSplineNext(forkTrack.mainTrackCenter);
                    laneOffset = 1.432671f;
				} else if(gVect.z < 0) {
					forkTaken = true;
					SetSplineNext(forkTrack.mainTrackLeft);
                    laneOffset = 2.865342f;
				} else {
                    Debug.LogWarning("Do nothing "+gVect.z);
					forkTake = false;
					return;
				}

                //Fork Splined Curve
                Vector3 gVectR = forkGameObjectRot.transform.InverseTransformPoint(transform.position);
                
                gR = new Vector3(-gVectR.z+laneOffset,0,gVectR.z);
                curveDeltaCenter = vl.z + 6 + laneOffset;
                PlayAnim(Animations.TurnRight);

			} else {
                Debug.LogWarning("Do nothing");
            }

            // Without a chosen branch, the center lane is the target.
            if(splineNext==null)
                splineNext = forkTrack.mainTrackCenter;

            float parameter = splineNext.GetClosestPointParam(transform.position,5,0.0f, 1.0f, 0.01f);

			// Clearing the allowed direction stops a second swipe from restarting the arc.
			forkTime = 0f;
			forkAllowedDirection = 0;
            forkTakenAnim = forkTaken;
    
		} else {
			// A fork object with no Track component is ignored.
			forkTake = false;
			forkTaken = false;
            forkTakenAnim = false;
		}
	}

    #endregion

	/// <summary>
	/// Takes a punch. nHit counts hits and comboTimer[2] keeps it alive; both are updated even when
	/// a crouch, fall or invincibility then ignores the hit. Below stats.nHitsToFall a flinch clip
	/// plays; at the limit the rider falls away from the hit side, is down for maxHitTime and
	/// flickers through the following protection.
	/// </summary>
	public void GetStruck(bool onYourLeft) {

		nHit++;
        //Reset timer
        comboTimer[2]=0.0f;

        // dodging or falling states 
         if (currentAnim == Animations.Crouch || currentAnim.ToString().Contains("Fall")
				|| IsInvincible()) {
            return;
        }
        
		// Flinch clips are skipped while airborne, grinding or swapping lanes, but the hit still
		// counts.
		if(nHit < stats.nHitsToFall) {
            //full speed
			if(!InJump() && !trickMode && !laneSwap) {
				if(onYourLeft) {	
                    PlayAnim(Animations.GetHitBack);
				}else {
                    PlayAnim(Animations.GetHitFront);
				}
			}
		}else {
			hitFloor = true;
			boostMode = false;
			turnBoostOn = false;
			boostTime = 0f;
			
			ToggleParticles(ParticleType.Boost, false);

            // A hit from the left knocks the rider over to the right, and the reverse; a hit
            // during a ramp flight also ends the flight.
            if(onYourLeft) {
				if(rampMode) {
					PlayAnim(Animations.FallRight);
					rampMode = false;
				} else {
					PlayAnim(Animations.FallRight);
				}
			} else {
				if(rampMode) {
					PlayAnim(Animations.FallLeft);
					rampMode = false;
				} else {
                    PlayAnim(Animations.FallLeft);
				}
			}

			hitFloorTime=stats.maxHitTime;

        // Flicker lasts for the time down plus the protection after getting up.
        GameObject gFE = new GameObject("flickerEffect");
  			FlickerObject FE = gFE.AddComponent<FlickerObject>();
  			FE.target = gameObject;
  			FE.duration = hitFloorTime+invincibleTime;
  			FE.maxTime = .2f;
            mySounds.PlaySound(Sounds.PunchKO2, false, true);

			// The count restarts after a knockout, so the sound switch below matches no case for
			// the knockout hit itself.
			nHit = 0;
		}

		//Triggers punch/hit particles depending on hit number
        ToggleParticles(ParticleType.Punch, false);

        // Each counted hit gets its own sound. The punch effect was switched off just above, so
        // switching it on here restarts it. With nHitsToFall 3, hits 1 and 2 use Punch1 and
        // Punch2, and case 3 is reached only with a higher limit.
        switch (nHit) {
            case 1:
                mySounds.PlaySound(Sounds.Punch1, false, true);
                ToggleParticles(ParticleType.Punch, true);
                break;

            case 2:
                mySounds.PlaySound(Sounds.Punch2, false, true);
                ToggleParticles(ParticleType.Punch, true);
                break;

            case 3:
                mySounds.PlaySound(Sounds.Punch3, false, true);
                ToggleParticles(ParticleType.Punch, true);
                break;
        }
	}

    /// <summary>
    /// Plays the left punch for the current combo step, unless the foe shares this rider's spline.
    /// Callers check that slot 0 is set. Lane changes stay locked until the punch clip ends and
    /// UpdateCombatState moves the combo on.
    /// </summary>
    public void AttackLeft() {
        
        PlayerMove foe = FoeFightArea[0].transform.parent.GetComponent<PlayerMove>();
        if(foe.spline == spline) return;

        switch(nAttack[0]) {
        case 0:
            PlayAnim(Animations.Fight1Reverse);
            break;
        case 1:
            PlayAnim(Animations.Fight2Reverse);
            break;
        case 2:
            PlayAnim(Animations.Fight3Reverse);
            break;
        }

        laneSwapEnable = false;
    }

    /// <summary>
    /// Right-hand mirror of AttackLeft, using slot 1 and the non-reverse clips.
    /// </summary>
    public void AttackRight() {

        PlayerMove foe = FoeFightArea[1].transform.parent.GetComponent<PlayerMove>();
        if(foe.spline == spline) return;
        
        switch(nAttack[1]) {
        case 0:
            PlayAnim(Animations.Fight1);
            break;
        case 1:
            PlayAnim(Animations.Fight2);
            break;
        case 2:
            PlayAnim(Animations.Fight3);
            break;
        }
        
        laneSwapEnable = false;
    }

    /// <summary>
    /// When a lane change puts a held foe onto the rider's own spline, that foe's slot, combo step
    /// and combo timer trade places with the other side's, so the foe is held on the side it now
    /// occupies.
    /// </summary>
    void CheckLaneChangeFight(bool changingLeft) {

        if (changingLeft) {
            if(FoeFightArea[0] != null && FoeFightArea[0].transform.parent.GetComponent<PlayerMove>().spline == spline) {
           
                GameObject tmpFoeFightArea = FoeFightArea[1];
                int tmpNAttack = nAttack[1];
                float tmpComboTimer = comboTimer[1];
                comboTimer[1] = comboTimer[0];
                FoeFightArea[1] = FoeFightArea[0];
                nAttack[1] = nAttack[0];
                FoeFightArea[0] = tmpFoeFightArea;
                nAttack[0] = tmpNAttack;
                comboTimer[0] = tmpComboTimer;
                
   
            } 
        } else {
            if(FoeFightArea[1] != null && FoeFightArea[1].transform.parent.GetComponent<PlayerMove>().spline == spline) {

                GameObject tmpFoeFightArea = FoeFightArea[0];
                int tmpNAttack = nAttack[0];
                float tmpComboTimer = comboTimer[0];
                comboTimer[0] = comboTimer[1];
                FoeFightArea[0] = FoeFightArea[1];
                nAttack[0] = nAttack[1];
                FoeFightArea[1] = tmpFoeFightArea;
                nAttack[1] = tmpNAttack;
                comboTimer[1] = tmpComboTimer;

  
            }
        }
    }
	/// <summary>
	/// Protected while standing or starting to run, and for invincibleTime seconds after getting up
	/// from a fall.
	/// </summary>
	bool IsInvincible () {
        return currentAnim == Animations.Idle || currentAnim == Animations.IdleIntoRun || invincibleCounter < invincibleTime;
	}

	/// <summary>
	/// Applies one game event: crouch, stand, hit slowdown, left or right move, jump, or flip
	/// trick. A side move can become a punch, a grind entry, a fork, a ramp lane change or a plain
	/// lane swap, depending on the flags set by triggers.
	/// </summary>
	public void HandleInput (SkateGameManager.GameEvent _event)
	{
        if(_event.action == SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_ENTER){
            // Crouching is refused while airborne, punching, down, protected or grinding.
            if(InJump() || Fighting() ||OnGround() || IsInvincible() || trickMode) 
                return;
            
            crouchMode = true;
            // Crouching also lifts a lane-change lock.
            laneSwapEnable=true;
            PlayAnim(Animations.Crouch);
		} else if(_event.action == SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_LEAVE) {

            // Standing up is ignored mid-jump.
            if(InJump())
                return;

			crouchMode = false;
			PlayAnim(Animations.Run);
		} else if (_event.action == SkateGameManager.SkateAction.ACTION_HIT) {
			// Starts the hit slowdown that Step applies for stats.maxHitTime.
			hitMode = true;
			hitTime = 0f;
		} else if (_event.action == SkateGameManager.SkateAction.ACTION_MOVE_LEFT) {
            // A confirmed foe on the left turns the move into a punch, which locks lane changes so
            // the lane logic below does nothing. An unconfirmed foe lifts the lock and the move
            // goes on as a lane change.
            if(!trickMode && FoeFightArea[0] != null) {
                if(CheckForSureOnFightArea(0)) {
                    if(InJump() || crouchMode || IsInvincible() || (Fighting() && !Hurting())) {
                        return;
                    }
                    AttackLeft();   
                } else {
                    laneSwapEnable= true;
                }
            }
            // During a ramp flight a side move switches to the neighboring ramp spline and changes
            // the landing lane to match.
            if(rampMode && launchRamp!=null && CanSwitchLanes()) {
				if(!forkTaken && forkTake || !forkTake) {
					
					if(currentTrack.mainTrackCenter == rampSplineOut && launchRamp.splineLeft.GetComponent<Spline>() != null) {
						
                        SetSplineNext(launchRamp.splineLeft.GetComponent<Spline>());
						rampSplineOut = currentTrack.mainTrackLeft;
						laneDirection = -1;
						return;
					} else if(currentTrack.mainTrackRight == rampSplineOut && launchRamp.splineLeft.GetComponent<Spline>() != null) {
						
                        SetSplineNext(launchRamp.spineMiddle.GetComponent<Spline>());
						rampSplineOut = currentTrack.mainTrackCenter;
						laneDirection = -1;
						return;
					}
				}
			}
            // While grinding a rail on the right, near the right lane, a left swipe asks for an
            // early exit; AI riders never exit this way.
            if(trickMode && currentTrack.GetClosestSplineToPos(transform.position) == currentTrack.mainTrackRight) {
                if(trickAllowedDirection == 1 && !isAi)
                    trickExit = true;

            } else if(CanSwitchLanes()) {
				if(!forkTaken && forkTake || !forkTake) {
					

                    // From the left lane a left move enters a rail on that side, else takes a left
                    // fork, else stores a request made in a prepare zone.
                    if(currentTrack.mainTrackLeft == spline) {
                        if(trickAllowedDirection == -1 && !hitFloor && !crouchMode) {
                            
                            trickSplineIn = grindObject.GetComponentInChildren<Spline>();
							// The return lane is the current spline, replaced by the pending one
							// when a swap was under way, and by the rail's own
							// TrackGrind.splineToGoBackTo when the rail has one.
							trickSplineOut = spline;

                            if(splineNext!=null) {
								trickSplineOut = splineNext;
							}

                            if(grindObject.GetComponent<TrackGrind>() != null) {
                                trickSplineOut = grindObject.GetComponent<TrackGrind>().splineToGoBackTo;
                            }


                            trickMode = true;
							crouchMode = false;
                            ToggleParticles(ParticleType.Grind, true);

                            // Setting the rail as splineNext makes Step run the move onto it as a
                            // lane swap timed to the start clip.
                            SetSplineNext(trickSplineIn);
                            mySounds.PlaySound(Sounds.GrindingEnter, false, true);

                            // A random grind trick; the start clip plays now, and its loop and end
                            // follow through UpdateAnimations.
                            trickCurr = trickGrind[UnityEngine.Random.Range(0,trickGrind.Count)];
                            PlayAnim(GetAnimationId(trickCurr.clipS));

                            // For example a modifier of 0.8 at speed 10 gives 8; with
                            // grindSpeedMin 9 the grind runs at 9 or more.
                            grindSpeed= stats.grindSpeedModifier*speed;

                            if(grindSpeed<stats.grindSpeedMin) 
                                grindSpeed=stats.grindSpeedMin;
                                
						} else if(forkAllowedDirection == -1) {
							ForkTake();
						}else if(forkAllowedDirection == -2){
                            PreForkTake();    
                        }
					} else if(currentTrack.mainTrackCenter == spline) {
						
						// From the center or right lane a left move just goes one lane over.
						SetSplineNext(currentTrack.mainTrackLeft);
						laneDirection = -1;
					} else if(currentTrack.mainTrackRight == spline) {
						SetSplineNext(currentTrack.mainTrackCenter);
						laneDirection = -1;
					}
				}
            }
		} else if (_event.action == SkateGameManager.SkateAction.ACTION_MOVE_RIGHT) {
            // Right-hand mirror of the left move, using slot 1 and the ramp's right spline.
            if(!trickMode && FoeFightArea[1] != null ) {
               if(CheckForSureOnFightArea(1)) {
                    if(InJump() || crouchMode || IsInvincible() || (Fighting() && !Hurting())) {
                        return;
                    }
                    AttackRight();   
                } else {
                    laneSwapEnable=true;
                }
            }
            if(rampMode && launchRamp!=null && CanSwitchLanes()) {
				if(!forkTaken && forkTake || !forkTake) {

					if(currentTrack.mainTrackCenter == rampSplineOut && launchRamp.splineRight.GetComponent<Spline>() != null) {
                        SetSplineNext(launchRamp.splineRight.GetComponent<Spline>());
                        rampSplineOut = currentTrack.mainTrackRight;
                        laneDirection = 1;
                        return;
                    } else if(currentTrack.mainTrackLeft == rampSplineOut && launchRamp.spineMiddle.GetComponent<Spline>() != null) {
                        SetSplineNext(launchRamp.spineMiddle.GetComponent<Spline>());
						rampSplineOut = currentTrack.mainTrackCenter;
						laneDirection = 1;
                        return;
                    }
                }
            }
			// While grinding a rail on the left, near the left lane, a right swipe asks for an
			// early exit.
			if(trickMode && currentTrack.GetClosestSplineToPos(transform.position) == currentTrack.mainTrackLeft) {
                if(trickAllowedDirection == -1 && !isAi)
                    trickExit = true;
            } else if(CanSwitchLanes()) {
                if(!forkTaken && forkTake || !forkTake) {
                    if(currentTrack.mainTrackLeft == spline) {
					    SetSplineNext(currentTrack.mainTrackCenter);
					    laneDirection = 1;
				    } else if(currentTrack.mainTrackCenter == spline) {
					    SetSplineNext(currentTrack.mainTrackRight);
					    laneDirection = 1;
				    } else if(currentTrack.mainTrackRight == spline) {
						// From the right lane a fork is checked before a rail, the reverse of the
						// left-lane order.
						if(forkAllowedDirection == 1) {
							ForkTake();
                        } else if(forkAllowedDirection == 2){
                             PreForkTake();
						} else if(trickAllowedDirection == 1 && !hitFloor && !crouchMode) {

                            trickSplineIn = grindObject.GetComponentInChildren<Spline>();
							trickSplineOut = spline;

                            if(splineNext!=null) {
								trickSplineOut = splineNext;
							}

                            if(grindObject.GetComponent<TrackGrind>() != null) {
                                trickSplineOut = grindObject.GetComponent<TrackGrind>().splineToGoBackTo;
                            }


                            trickMode = true;
							crouchMode = false;
                            ToggleParticles(ParticleType.Grind, true);

                            SetSplineNext(trickSplineIn);
                            mySounds.PlaySound(Sounds.GrindingEnter, false, true);

                            trickCurr = trickGrind[UnityEngine.Random.Range(0,trickGrind.Count)];
                            PlayAnim(GetAnimationId(trickCurr.clipS));

                            grindSpeed= stats.grindSpeedModifier*speed;

                            if(grindSpeed<stats.grindSpeedMin) 
                                grindSpeed=stats.grindSpeedMin;
						}
					}
                }
            }
        } else if (_event.action == SkateGameManager.SkateAction.ACTION_MOVE_JUMP) {
            // && binds tighter than ||, so this reads: refuse when in a jump without a second jump
            // available, or when punching, down or protected.
            if(InJump() && !canJump || (Fighting() || OnGround() || IsInvincible())) return;

            // A second jump rewinds the clip and asks for it again. PlayAnim accepts a repeat only
            // for Idle and JumpFromSpeedUp, so only the speed-up jump actually restarts; for other
            // clips the rewind is the only effect.
            if(InJump()) {
                character.Rewind();
                PlayAnim(currentAnim);
            }else if(currentAnim == Animations.SpeedUp) {
			    PlayAnim(Animations.JumpFromSpeedUp);
            } else {
			    PlayAnim(Animations.JumpFromRun);
            }

            canJump = false;
			mySounds.PlaySound(Sounds.Jump, false, true);

			// Jumping turns off the boost and lane-swap trail effects.
			ToggleParticles(ParticleType.Boost, false);
            ToggleParticles(ParticleType.SwapLanes, false);
		} else if (_event.action== SkateGameManager.SkateAction.ACTION_TRICK_FLIP) {
			// Only one flip trick per ramp flight, since trickCurr stays set until landing.
			if(rampMode && trickCurr == null) {
                trickCurr = trickFlip[UnityEngine.Random.Range(0,trickFlip.Count)];
                PlayAnim(GetAnimationId(trickCurr.clipS));
                 ToggleParticles(ParticleType.MidAir, true);
            }
        }
    }

    /// <summary>
    /// The start and end clips of the current trick count as airborne, so grind entry and exit
    /// block crouching and flinching as a jump does.
    /// </summary>
    public bool InJump() {
        return currentAnim == Animations.JumpFromRun || currentAnim == Animations.JumpFromSpeedUp || currentAnim == Animations.GrindOffCar ||
        ((trickCurr !=null && (currentAnim == GetAnimationId(trickCurr.clipS) || currentAnim == GetAnimationId(trickCurr.clipE))));
    }

    /// <summary>
    /// Punch clips only; the recovery clips end in "ToRun" and so do not count.
    /// </summary>
    public bool Fighting() {
        return currentAnim.ToString().Contains("Fight") && !currentAnim.ToString().Contains("Run");
    }

    /// <summary>
    /// Any clip with "Land" in its name, LandIntoSpeedUp included.
    /// </summary>
    public bool Landing() {
        return currentAnim.ToString().Contains("Land");
    }

    public bool Hurting() {
        return currentAnim == Animations.GetHitBack || currentAnim == Animations.GetHitFront;
    }

    /// <summary>
    /// Any fall clip, its lying loop included, counts as down.
    /// </summary>
    public bool OnGround() {
        return currentAnim.ToString().Contains("Fall");
    }

	#region Animations and else

	/// <summary>
    /// Trick mode class handling, 
    /// </summary>
	public void GrindFail () {
        
		trickMode = false;
        trickCurr=null;
        counterToBoostGrind = 0f;
		boostMode = false;
        trickExit = false;
        
		ToggleParticles(ParticleType.Grind, false);

		hitFloor = true;
        PlayAnim(Animations.FallBack);

		mySounds.PlaySound(Sounds.PunchKO1, false, true);

		// Distance at the very end of the rail spline.
		float posMidSpline = spline.ConvertNormalizedParameterToDistance(1);
		hitFloorTime = (posMidSpline - position) / grindSpeed;

        if(hitFloorTime > stats.maxGrindFallTime) {
            hitFloorTime = stats.maxGrindFallTime;
        }
        
        ToggleParticles(ParticleType.Hit, true);

		speed = 0f;
	}

    /// <summary>
    /// Tells the game manager this rider finished; matchEnded then stops input and further end
    /// checks.
    /// </summary>
    public void EndMatch() {
        if(!isAi)
            endGame.Value = true;

        SkateGameManager.Instance.CharEndedRace(this);
        SkateGameManager.Instance.NotifyEndMatch(this);
        matchEnded = true;
    }

	/// <summary>
	/// Computes the values for my position on the spline
	/// be measured the normalized value of the position
	/// calculated to convert the value to a position and rotation
	/// on the spline. 
	/// if there is no spline has no movement
	/// </summary>
	public void Step (float dt) {
		// One simulation tick. In order: the lap cinematic takes over if active; timers,
		// acceleration and pending forks update; then exactly one of recovery, fork arc, lane swap
		// or normal motion moves the rider; finally tilt, animations, measured speed and
		// end-of-spline handling run.
		if(SkateGameManager.Instance.IsPaused()) return;

        // The position before this tick, used for movSpeed and distanceTravelled.
        Vector3 oldPos = transform.position;

		if(spline == null) {
			return;
		}

        #region Manage cinematic for the lap transition
        // Lap-start cinematic in four phases: pitch away at the finish, jump to behind and above
        // the start, pitch back onto the start, then snap to the spline. Each phase waits for the
        // rotation to reach its target.
        if (lapTransitionMode) {
            //Timer used to interpolate cinematics
            transitionCount += dt;
            if (rotationTarget == transform.rotation) {

                // Phase 0 ends once the pitch slerp has arrived and half the phase time has
                // passed; it records the horizontal distance and height gap to the spline's end
                // point.
                if (transitionPhase == 0
                   && transitionCount > (transitionPhaseDuration / 2)) {
                    transitionPhase++;

                    Vector3 vect = spline.GetPositionOnSpline(1.0f);
                    bufferDistance =
                        Vector2.Distance
                        (new Vector2(transform.position.x, transform.position.z),
                         new Vector2(vect.x, vect.z));

                    bufferHeight = transform.position.y - vect.y;
                }
                // Phase 1 places the rider at the start, backed off by that distance and raised by
                // that height, and pitched 90° so the camera sees it coming back in; the camera
                // gets its own transition step.
                if (transitionPhase == 1) {
                    transform.position = spline.GetPositionOnSpline(0.0f);
                    Vector3 dir = spline.GetTangentToSpline(0.0f);
                    dir.Normalize();
                    transform.rotation = Quaternion.LookRotation(dir);

                    transform.Translate(Vector3.forward * -bufferDistance);

                    bufferDistance = 0.0f;

                    transform.Translate(Vector3.up * bufferHeight);

                    transform.Rotate(Vector3.right, 90);
                    transitionPhase++;
                    transitionCount = 0.0f;
                    // Start and target are made equal, so no slerp runs while phase 2 waits.
                    rotationStart = rotationTarget = transform.rotation;

                    //Change the camera orientation
                    if (!isAi) {
                        Camera.main.GetComponent<SkateCamera>().transitionStep();
                    }
                }
                // Phase 2 waits a quarter of the phase time, then aims the slerp at the start
                // tangent.
                if (transitionPhase == 2
                   && transitionCount > transitionPhaseDuration / 4) {
                    rotationStart = transform.rotation;
                    Vector3 dir = spline.GetTangentToSpline(0.0f);
                    dir.Normalize();
                    rotationTarget = Quaternion.LookRotation(dir);

                    transitionPhase++;
                    transitionCount = 0.0f;
                    return;
                } else if (transitionPhase == 3) {
                    transform.position = spline.GetPositionOnSpline(0.0f);
                    lapTransitionMode = false;

                    if (!isAi) {
                        
                        foreach(HalfPipe h in FindObjectsOfType<HalfPipe>()){
                            // The human rider's lap also changes the half-pipe textures while lap
                            // - 1 is below the lap count.
                            if(lap-1< SkateGameManager.Instance.nLaps) {
                                h.ChangeTextures();
                            }
                        }
                    }

                    return;
                }

            }
            
            // Rotation reaches its target after a quarter of the phase time, 0.75 s with 3.0; the
            // rider keeps moving forward at its speed throughout.
            float lerpValue = transitionCount / (transitionPhaseDuration / 4);
            transform.rotation = Quaternion.Slerp(rotationStart, rotationTarget, lerpValue);
            transform.Translate(Vector3.forward * speed * dt);

            return;

        } 
        #endregion

        // Increase invincibility counter
        if (invincibleCounter < invincibleTime) {
            // Counts up after a recovery; IsInvincible stays true until it reaches invincibleTime.
            invincibleCounter += dt;
        }

        //Control acceleration form animations
        if (currentAnim == Animations.Idle) {
            // No push while standing, half push while starting to run.
            accel = 0;
        } else if(currentAnim == Animations.IdleIntoRun) {
            accel = stats.acceleration/2;
        } else {
            accel = stats.acceleration;
        }

        // Tick timers
        if(comboTimer[0] < comboMaxTimer){
            // Each side's combo and the hit count reset once their timer reaches comboMaxTimer
            // with nothing new.
            comboTimer[0] += dt;
        } else {
            nAttack[0] = 0;
        }
        if(comboTimer[1] < comboMaxTimer) {
            comboTimer[1] += dt;
        } else {
            nAttack[1] = 0;
        }

        if(comboTimer[2] < comboMaxTimer) {
            comboTimer[2] += dt;
        } else {
            nHit = 0;
        }
        
        // A fork request made in the prepare zone fires once the rider is inside the fork trigger
        // itself.
        if (preTakeFork && forkAllowedDirection == 1) {
            preTakeFork = false;
            ForkTake();
        }

        if (preTakeFork && forkAllowedDirection == -1) {
            preTakeFork = false;
            ForkTake();
        }
        // Decrease boost time if boost is activated
        if (boostTime > 0) {
            // A boost ends when its time runs out or when a slow is active.
            boostTime -= dt;
            if (boostTime < 0 || slowMode) {
                boostMode = false;
                boostTime = 0;
            }
        }

        // Decrease slow time if slow is activated
        if (slowTime > 0) {
            // Slow ends when its time runs out.
            slowTime -= dt;
            if (slowTime < 0) {
                slowMode = false;
                slowTime = 0;
            }
        }

        // Down: no movement until hitFloorTime runs out.
        if (hitFloor) {
            hitFloorTime -= dt;
            speed = 0;
            
            // Getting up clears all effects and locks, drops the top speed and the coin and trick
            // counts back to base, and returns the rider from any rail or ramp.
            if (hitFloorTime < 0) {
				LeaveLane=false;
                hitFloor = false;

				ToggleParticles(ParticleType.Hit, false);
                ToggleParticles(ParticleType.SwapLanes, false);
                ToggleParticles(ParticleType.GrindCar, false);
                laneSwapEnable = true;

                laneSwap = false;
            
                topSpeed = stats.maxSpeed;
                crouchTopSpeed = stats.maxCrouchSpeed;

                NTopSpeedIncreased=0;
                NCoinsCollected = 0;

                // From a rail, the rider lands on the return lane at the point closest to the
                // rail's end.
                if(trickSplineOut!=null) {
                    Vector3 posOnSplineStack = trickSplineIn.GetPositionOnSpline(1);

                    float parameterStack = trickSplineOut.GetClosestPointParam(posOnSplineStack,8,0.0f, 1.0f, 0.01f);

                    position = trickSplineOut.ConvertNormalizedParameterToDistance(parameterStack);
                    float normTimeInStack = trickSplineOut.ConvertDistanceToNormalizedParameter(position);
                    
                    ForceSpline(trickSplineOut);

                    trickSplineOut = null;
                    trickSplineIn = null;

                    transform.position = spline.GetPositionOnSpline(normTimeInStack);
                }
                
                // From a ramp, the rider lands on the landing lane at the point closest to the
                // flight spline's end.
                if(rampSplineOut!=null) {
                    Vector3 posOnSplineStack = rampSplineIn.GetPositionOnSpline(1);
                    float parameterStack = rampSplineOut.GetClosestPointParam(posOnSplineStack,8,0.0f, 1.0f, 0.01f);

                    position = rampSplineOut.ConvertNormalizedParameterToDistance(parameterStack);
                    float normTimeInStack = rampSplineOut.ConvertDistanceToNormalizedParameter(position);
                    
                    ForceSpline(rampSplineOut);

                    rampSplineOut = null;
                    rampSplineIn = null;
                    
                    trickCurr = null;
                    transform.position = spline.GetPositionOnSpline(normTimeInStack);
                }

				// Idle plus a zero counter gives a protected start, shown by a flicker lasting
				// invincibleTime.
				PlayAnim(Animations.Idle);
                
                invincibleCounter = 0;
				GameObject gFE = new GameObject("flickerEffect");
				FlickerObject FE = gFE.AddComponent<FlickerObject>();
				FE.target = gameObject;
				FE.duration = invincibleTime;
				FE.maxTime = .5f;
            }
            
        } else if(forkTake) {

            #region FORK MODE
			// The arc sweeps a quarter turn over forkMaxTime: from -π/2 to -π for a left fork, and
			// from -π/2 to 0 for a right fork.
			if(forkDirection == -1) {
				angleR = -Mathf.PI / 2 - Mathf.PI / 2 * forkTime / forkMaxTime;
			} else {
				angleR = -Mathf.PI / 2 + Mathf.PI / 2 * forkTime / forkMaxTime;
			}

			float radiusF = 1.432671f;
            // Arc radius: for example gR.x = 5 gives about 3.57.
            float radiusCorrectedTemp = Mathf.Abs(gR.x)-radiusF;

			// Point on the arc, lifted 0.34 above the fork object's plane, and the direction of
			// travel along it, both in the fork object's frame.
			Vector3 vL = new Vector3(Mathf.Sin(angleR)*radiusCorrectedTemp,0.34f, Mathf.Cos(angleR)*radiusCorrectedTemp);
			Vector3 vD = new Vector3(-Mathf.Cos(angleR), 0,Mathf.Sin(angleR));
            
            Vector3 realRv = vL+gR;
			transform.position = forkGameObjectRot.transform.TransformPoint(realRv);
			vD = forkGameObjectRot.transform.TransformDirection(vD);
			
			// The tangent formula faces the left-turn way, so a right fork reverses it.
			if(forkDirection == 1) {
				vD = -vD;
			}

			transform.rotation = Quaternion.LookRotation(vD);

			// After the arc the rider is placed on the branch lane at the closest point, with Idle
			// set directly so speed picks the next clip.
			if(forkTime > forkMaxTime) {
				ForceSpline(splineNext);
                forkTake = false;

                float parameter = splineNext.GetClosestPointParam(transform.position,5,0.0f, 1.0f, 0.01f);

                position=splineNext.ConvertNormalizedParameterToDistance(parameter);
                currentAnim = Animations.Idle;

                UpdatePositionOrientationOnSpline();
			}
			forkTime += dt;
            #endregion
        } else if(splineNext!=null && splineNext!=spline) {
			// Sets up a new swap: the landing point is laneSwapDistance ahead of the closest point
			// on the target spline, and position and rotation are interpolated toward it.
			if(!laneSwap) {
				laneSwapTime = 0f;
                laneSwapMaxTime = 0.4f;

   
                // If us in a fork and trick falling we have to reduce the laneswap movement
                laneSwapDistance = speed * laneSwapMaxTime;

                // Moving onto a rail uses a shorter distance (speed / 2.5) and lasts as long as
                // the current clip, which is the trick's start clip.
                if(trickMode) {
                    laneSwapDistance = speed/2.5f;
                    laneSwapMaxTime = GetAnimationLength(currentAnim);
                    if(trickCurr == null)
                        trickMode = false;
                }


				float parameter = splineNext.GetClosestPointParam(transform.position,5,0.0f, 1.0f, 0.01f);

				float distToPoint = splineNext.ConvertNormalizedParameterToDistance(parameter);

				distToPoint += laneSwapDistance;

				// A landing point past the end of the target spline cancels the swap and any
				// grind; during a ramp flight the landing lane becomes whichever lane is closest.
				if(distToPoint < splineNext.Length){
					distToPoint = WrapValue(distToPoint, 0f, splineNext.Length, WrapMode.Loop);

					distanceTargetSpline = distToPoint;

					distToPoint = splineNext.ConvertDistanceToNormalizedParameter(distToPoint);

					positionStart = transform.position;
                    positionTarget = splineNext.GetPositionOnSpline(distToPoint);

                    rotationStart = transform.rotation;
                    rotationTarget = rotationStart;
                    Vector3 dir = splineNext.GetTangentToSpline(distToPoint);
                    dir.Normalize();
                    if (dir.magnitude >  float.Epsilon ) {
                        rotationTarget = Quaternion.LookRotation(dir);
                    }
                    
					laneSwap = true;

                    ToggleParticles(ParticleType.SwapLanes, true);
				} else {
					SetSplineNext(spline);
					laneSwap = false;
					trickMode = false;
                    trickCurr = null;
					trickSplineIn = null;
					trickSplineOut = null;
					counterToBoostGrind = 0f;
					boostMode = false;
					
					ToggleParticles(ParticleType.Grind, false);
                    
                    if(rampMode)
                        rampSplineOut = currentTrack.GetClosestSplineToPos(transform.position);
                }
			}
			
			// When time is up the rider snaps to the target and takes over the new spline at the
			// landing distance, clearing any dodge request.
			if(laneSwap) {
				laneSwapTime += dt;
				if(laneSwapTime >= laneSwapMaxTime) {
                    transform.position = positionTarget;
                    transform.rotation = rotationTarget;
					ForceSpline(splineNext);
					position = distanceTargetSpline;
					laneSwap = false;
					laneSwapTime = 0f;
					LeaveLane = false;

                    ToggleParticles(ParticleType.SwapLanes, false);
				}else{
                    transform.position = Vector3.Lerp(positionStart, positionTarget, laneSwapTime / laneSwapMaxTime);
                    transform.rotation = Quaternion.Slerp(rotationStart, rotationTarget, laneSwapTime / laneSwapMaxTime);
                    
		            // Adds a roll that peaks halfway: at 0.1 s of 0.4 s, modif is 0.25 and the
		            // roll is 7.5°; at 0.2 s it is 15°; at 0.3 s it is 7.5° again. A right move
		            // (laneDirection 1) rolls by a negative angle.
		            float modif = laneSwapTime/laneSwapMaxTime;
		            if(modif > 0.5f)       		
			            modif = 1-modif;
		            
		            transform.rotation *= Quaternion.Euler(new Vector3(0,0,-laneDirection*modif*30.0f));            
                }
            }
            // Case of change lane in a ramp
            if(splineNext == rampSplineIn && !rampMode) {
                // A swap whose target is the ramp's entry spline while not yet in ramp mode
                // switches straight onto it at distance 0 and starts the flying clip.
                laneSwap = false;
                rampMode = true;
                crouchMode = false;
                ForceSpline(splineNext);
                position = 0;
                mySounds.StopSound();
				PlayAnim(Animations.Flying);
            }
		}else {
			// increase speed acording to acceleration and topspeed
			// update position on the spline
			// save current speed

			float currSpeed = speed;

			// change each frame ?
			if(!hitMode) {
				// During a grind the speed keeps rising and never drops below grindSpeed.
				if(trickMode) {
					speed += stats.grindAcceleration * dt;
					// for the skippers

					if(speed < grindSpeed) {
						speed = grindSpeed;
					} 
				} else {
					// Normal riding: accelerate, clamp to the current cap (lowered by slowSpeed
					// while slowed), then add the boost on top.
					speed += accel * dt;

					// To reset the max speed reached by skipper if finishQuake is used
					float currentSpeedModifier = slowMode? topSpeed - slowSpeed : topSpeed;
					if(!crouchMode) { 
						if(Mathf.Abs(speed) > currentSpeedModifier) {
							speed = Mathf.Sign(speed) * currentSpeedModifier;
						}
					} else {
                        currentSpeedModifier = slowMode? crouchTopSpeed - slowSpeed : crouchTopSpeed;
						if(Mathf.Abs(speed) > currentSpeedModifier) {
							speed = Mathf.Sign(speed) * currentSpeedModifier;
						}
					}
					// boost or decelerate
					if(boostMode) {
						// The boost is added after the clamp, so it holds speed above the cap
						// without building up: topSpeed 10 and boostSpeed 4 give 14 every frame.
						speed += crouchMode ? boostSpeed/2 : boostSpeed;
                        if (boostParticles != null) {
                            ToggleParticles(ParticleType.Boost, true);
                        }
					}
                    else if (boostParticles != null) {
						ToggleParticles(ParticleType.Boost, false);
					}
					
				}
			} else { 
				// During the hit slowdown speed changes by accelerationHit each second, never
				// below 0, for maxHitTime.
				hitTime += dt;
				speed += stats.accelerationHit * dt;

				if(speed <= 0) {
					speed = 0;
				}
				if(hitTime > stats.maxHitTime) {
					hitMode = false;
				}
			}

			// Final hard cap over every boost.
			if(speed > maximumSpeedPermitted) {
				speed = maximumSpeedPermitted;
			}

			// Check if action happend with the grid
			if(trickExit) {
                // Early grind exit: the rider swaps back to the return lane and plays the trick's
                // end clip.
                SetSplineNext(trickSplineOut);
				trickExit = false;
				trickMode = false;
				counterToBoostGrind = 0f;
				boostMode = false;
				
				ToggleParticles(ParticleType.Grind, false);
				mySounds.PlaySound(Sounds.GrindingExit, false, true);

                //This lthing make it more flexible to multiple endings in the future
                PlayAnim(GetAnimationId(trickCurr.clipE));
			} else if(forkExit) {
				// After a ForkExit, reaching the end of the spline moves the rider onto the
				// closest lane of forkTrack.
				if(position >= spline.Length) {
					Spline track = forkTrack.GetClosestSplineToPos(transform.position);
					if(track != null) {
						forkTaken = false;

                        float parameter = track.GetClosestPointParam(transform.position,5,0.0f, 1.0f, 0.01f);

			            position = track.ConvertNormalizedParameterToDistance(parameter);
						ForceSpline(track);
					}
				}
			} else if(trickMode) {
			    mySounds.PlaySound(Sounds.GrindingLoop, true, false);
			    // boost grind membrana
				counterToBoostGrind += dt;
				// Grinding longer than grindToBoostGrind seconds turns on one boost.
				if(counterToBoostGrind > stats.grindToBoostGrind && !boostMode) {
					boostMode = true;
					boostTime = stats.boostDecay;
                    mySounds.PlaySound(Sounds.Boost, false, true);
				}
			    // endTimeOfGrind
			    if(position >= spline.Length) {

                    // Reaching the rail's end sends the rider back to the return lane with the end
                    // clip. turnBoostOn grants a boost when that clip finishes; the human rider
                    // scores 10, and the AI waits one swap length.
                    SetSplineNext(trickSplineOut);
				
				    ToggleParticles(ParticleType.Grind, false);
                    mySounds.PlaySound(Sounds.GrindingExit, false, false);

                    if (trickCurr != null)
				        PlayAnim(GetAnimationId(trickCurr.clipE));

				    trickMode = false;
				    trickExit = false;
				    turnBoostOn = true;
				
                	
                    counterToBoostGrind = 0f;
				    if(!isAi) {
					    GlobalInformation.Score += 10;
				    } else {
                        decisionTime = -laneSwapMaxTime;

                    }
			    }
			} else if(rampMode && position >= spline.Length) {
				// Ramp landing: the rider is on the landing lane at the closest point, and near
				// top speed lands straight into the speed-up clip.
				SetSplineNext(rampSplineOut);
                ForceSpline(rampSplineOut);

                float parameter = splineNext.GetClosestPointParam(transform.position,5,0.0f, 1.0f, 0.01f);

			    position = rampSplineOut.ConvertNormalizedParameterToDistance(parameter);

                if(getSpeedQuoficcient()<0.95f) {
                    PlayAnim(Animations.Land);
                } else {
                    PlayAnim(Animations.LandIntoSpeedUp);
                }

                mySounds.PlaySound(Sounds.Land, false, true);
                ToggleParticles(ParticleType.Land, true);
				rampMode = false;
				laneSwap = false;
				rampSplineIn = null;
				rampSplineOut = null;
				ToggleParticles(ParticleType.MidAir, false);
                trickCurr = null;

            }

            // Catch-up logic for computer riders. It is skipped while the player is in the lap
            // cinematic, while this rider is invincible, while it is falling, and while it is a lap
            // ahead: then it keeps racing, but just doesn't follow the player.
            if(isAi && !thePlayer.TransitioningToLapStart() && !IsInvincible()
                && !currentAnim.ToString().Contains("Fall") && lap <= thePlayer.lap) {
                if(thePlayer.lap!= lap) {
                    // When the player has started a new lap and is more than 30 units in, the AI
                    // rider is moved near it and its lap count is synced.
                    if(thePlayer.position > 30.0f) {
                        TeleportCharacterNearPlayer();
                        lap = thePlayer.lap;
                    }
                }
                
                // Distance on this rider's spline that is closest to the player, used to measure
                // the gap.
                float parameterMe = spline.GetClosestPointParam(thePlayer.transform.position,5,0.0f, 1.0f, 0.01f);
                float positionClosestOnSpline = spline.ConvertNormalizedParameterToDistance(parameterMe);
                
                // On different tracks the AI rider jumps to the player only when the player is
                // well inside its spline, more than 70 from the start and 50 from the end, and the
                // AI is not in the middle of an action.
                if(currentTrack != thePlayer.currentTrack && decisionTime >= 0 ) {
                    //If player and charactor are closed enough to each other in different splines, 
                    //they're likely to be on the same spline except, that one on the begining of the spline
                    if(thePlayer.position > 70.0f && thePlayer.spline.Length - thePlayer.position > 50.0f) {
                        TeleportCharacterNearPlayer();
                    }
                }  else if(currentTrack.DoesTrackContainSpline(spline)){

                    float diff = Mathf.Abs(positionClosestOnSpline-position);
                        
                    // Side by side with the player: match its speed unless the player is down,
                    // crouching or protected. Boost, slow and crouch are then cleared so both ride
                    // level.
                    if((FoeFightArea[0] != null && FoeFightArea[0].transform.parent.GetComponent<PlayerMove>()==thePlayer) ||
                            (FoeFightArea[1] != null && FoeFightArea[1].transform.parent.GetComponent<PlayerMove>()==thePlayer)) {
                        
                        if(!thePlayer.currentAnim.ToString().Contains("Fall") && !thePlayer.crouchMode && !thePlayer.IsInvincible()) {
                            if(crouchMode) {
                                if(counterToCatchUp > 0) {
                                    // A crouching AI rider matches speed only on the first frame
                                    // back in range, while the counter still holds the time spent
                                    // apart.
                                    speed= thePlayer.speed;
                                }
                            } else {
                                speed = thePlayer.speed;
                            }
                        }
                           
                        //Boost Is a concern while sharing a group of particles
                        boostMode = false;
                        slowMode = false;
                        ToggleParticles(ParticleType.Boost, false);

                        counterToCatchUp=0;

                        crouchMode = false;
                    } else {
                        counterToCatchUp+=dt;
                        
                        if(currentTrack==thePlayer.currentTrack){
                            if(positionClosestOnSpline > position) {

                                // The wait before catching up scales with difficulty:
                                // TimeToCatchUp × 4 on easy, × 2 on medium, unchanged otherwise.
                                float timeModifier = TimeToCatchUp;
                                if(difficulty.Value == "easy") {
                                    timeModifier*=4;
                                } else if(difficulty.Value == "medium") {
                                    timeModifier*=2;
                                }

                                if(counterToCatchUp >=timeModifier ) {
                                    ToggleParticles(ParticleType.Boost, true);

                                    // Catch-up speed is 1.5 times the smaller of the hard cap and
                                    // the player's top speed: with a cap of 30 and a player top
                                    // speed of 12 it is 18. More than 40 units behind, with 50 or
                                    // more left on the spline, the rider is moved.
                                    speed=(maximumSpeedPermitted>thePlayer.topSpeed? thePlayer.topSpeed : maximumSpeedPermitted)*1.5f;
                                    if(diff > 40.0f && spline.Length - positionClosestOnSpline > 50.0f) {
                                        TeleportCharacterNearPlayer();
                                    }
                                }
                            
                            } else {
                                // When ahead of the player, after TimeToCatchUp the rider crouches
                                // at half that speed, 6 in the same example.
                                if(counterToCatchUp >= TimeToCatchUp) {
                                    speed=(maximumSpeedPermitted>thePlayer.topSpeed? thePlayer.topSpeed : maximumSpeedPermitted)/2.0f;
                                    crouchMode=true;
                                }
                            }
                        }

                    }
                }
            }

            // Trapezoidal step from the old and new speed: 8 → 10 over 0.1 s moves 0.9 units.
            position += ((speed + currSpeed) / 2) * dt;

			// Clamped to the spline's length, so reaching the end stops here and the end-of-spline
			// checks below take over.
			position = WrapValue(position, 0f, spline.Length, WrapMode.Once);
			UpdatePositionOrientationOnSpline();

		}

        UpdateTilt ();

        if (character != null) {
            UpdateAnimations();
        }
        
        // Measured from world positions, so lane swaps and teleports are included.
        movSpeed = Vector3.Distance(transform.position,oldPos)/dt;
        distanceTravelled += Vector3.Distance(transform.position,oldPos);

        // update run/end of the run
        if (position >= spline.Length) {
            // The end of a startup-track lane counts as a lap; the match ends on the crossing that
            // raises lap above the lap count, the fourth one after a reset when there are 3 laps.
            if(SkateGameManager.Instance.startupTrack.DoesTrackContainSpline(spline)) {
                TransitionLap();

                if (lap > SkateGameManager.Instance.nLaps && !matchEnded) {
                    EndMatch();	
                }
            } else if(trickSplineOut == null){
                // At the end of a rail spline with nothing pending, the rider is put back on the
                // rail's return spline at the point closest to the rail's end.
                if(spline==splineNext || splineNext == null)  {
                    if(spline.transform.parent.tag.Contains("Trick")) {
                        Spline tmp = spline.transform.parent.GetComponent<TrackGrind>().splineToGoBackTo;

                        Vector3 posOnSplineStack = spline.GetPositionOnSpline(1);

                        float parameterStack = tmp.GetClosestPointParam(posOnSplineStack,8,0.0f, 1.0f, 0.01f);

                        position = tmp.ConvertNormalizedParameterToDistance(parameterStack);
                        float normTimeInStack = tmp.ConvertDistanceToNormalizedParameter(position);
                        
                        ForceSpline(tmp);

                        trickSplineOut = null;
                        trickSplineIn = null;

                        transform.position = spline.GetPositionOnSpline(normTimeInStack);

                        trickCurr = null;
                    }
                }
            }
        }
    
	}

    /// <summary>
    /// Give a catchup, also meant reseting the match, don't know why this happens only to ai's. It's too late to think.
    /// </summary>
    void TeleportCharacterNearPlayer() {

        // Used only for AI riders: it drops any trick, ramp or fork state, puts the rider on a
        // side lane of the player's track, 10 to 19 units behind the player's distance, and clears
        // its plan.
        trickCurr = null;
        trickMode = false;
        rampMode = false;
        rampSplineIn = null; rampSplineOut = null;
        trickSplineIn = null; trickSplineOut = null;
        currentTrack = thePlayer.currentTrack;

        // Random.Range(0,10) gives 0 to 9, so values 6–9 (4 in 10) pick the left lane.
        if(UnityEngine.Random.Range(0,10) > 5) {
            spline = currentTrack.mainTrackLeft;
        } else {
            spline = currentTrack.mainTrackRight;        
        }
        
        splineNext = spline;

        position = thePlayer.position - UnityEngine.Random.Range(10,20);

        currentTactic.Clear();
        decisionTime = 0.0f;
    }

    /// <summary>
    /// Starts the lap cinematic: the lap count goes up, the rider restarts at distance 0 at base
    /// speed, and the pitch target is found by rotating −90° about local x and then restoring the
    /// rotation.
    /// </summary>
    void TransitionLap () {
        ++lap;

        position = 0.0f;
        speed = stats.maxSpeed;
        
        PlayAnim(Animations.SpeedUp);
        lapTransitionMode = true;
        transitionCount = 0.0f;
        rotationStart = transform.rotation;
        //Set the target rotation to be off in the X by 90 degrees
        transform.Rotate(Vector3.right, -90);
        rotationTarget = transform.rotation;
        transform.rotation = rotationStart;
        transitionPhase = 0;
        laneSwap = false;
        laneSwapEnable = true;

    }
    #region Boarding Stats and Cinematic Functions

    /// <summary>
    /// Speed as a fraction of base speed: 9.5 against maxSpeed 10 gives 0.95, the threshold for the
    /// speed-up clips.
    /// </summary>
    float getSpeedQuoficcient() {
        return (speed/stats.maxSpeed);
    }

    /// <summary>
    /// Base speed plus one boost plus five top-speed raises: maxSpeed 10, boostModifier 0.4 and
    /// topSpeedModifier 0.1 give 10 + 4 + 5 = 19.
    /// </summary>
    public float getMaximumSpeedPossible() {
        return (stats.maxSpeed+stats.maxSpeed*stats.boostModifier+stats.maxSpeed*5*stats.topSpeedModifier);
    }
    #endregion

    /// <summary>
    /// Called when a punch clip ends: moves that side's combo to the next step (0, 1, 2, then back
    /// to 0), restarts its timer and lifts the lane lock.
    /// </summary>
    void UpdateCombatState() {
        if ( currentAnim == Animations.Fight1Reverse || currentAnim == Animations.Fight2Reverse || currentAnim == Animations.Fight3Reverse) {
            nAttack[0] = nAttack[0]+1;
            comboTimer[0] = 0f;
            if(nAttack[0] >=3){
                nAttack[0] = 0;
             }
            laneSwapEnable = true;

        } else if (currentAnim == Animations.Fight1 || currentAnim == Animations.Fight2 || currentAnim == Animations.Fight3) {
            nAttack[1] = nAttack[1]+1;
            comboTimer[1] = 0f;
            if(nAttack[1] >=3){
                nAttack[1] = 0;
             }
            laneSwapEnable = true;
         }   
    }
    
    /// <summary>
    /// Picks and times clips. When free (not grinding, hurt, down, airborne, crouched or flying)
    /// the clip follows speed. Otherwise, once no timed clip is running, it keeps the flying or
    /// crouch clip going. A timed clip that runs out triggers the trick loop swap, the pending
    /// trick boost, the combat update and the next clip.
    /// </summary>
    void UpdateAnimations () {
        if (character == null) {
            return;
        }

        //Check current speed: Idle -> Don't move; SpeedUp -> speedUpLoop, then slowdown; Run-> run or in flow
        float speedQuoficcient = getSpeedQuoficcient();

        // Speed ratio to clip: 0 or below Idle, up to 0.1 IdleIntoRun, 0.1 to 0.95 Run, above 0.95
        // SpeedUp (or LandIntoSpeedUp after a landing). Exactly 0.1 or 0.95 matches no branch and
        // leaves the clip as it is.
        if(!trickMode && !Hurting() && !OnGround() && !InJump() && !crouchMode && animDuration <=0 && !rampMode) {
            if(speedQuoficcient <= 0) {
                PlayAnim(Animations.Idle);
            } else { 
                if(speedQuoficcient < 0.1f && speedQuoficcient > 0) {
                    PlayAnim(Animations.IdleIntoRun);
                    return;
                } else if (speedQuoficcient < 0.95f && speedQuoficcient > 0.1f && currentAnim != Animations.IdleIntoRun) {
					PlayAnim(Animations.Run);
                    return;
                } else if(speedQuoficcient > 0.95f) {
                    if(currentAnim== Animations.Run || currentAnim == Animations.Idle) {
                        PlayAnim(Animations.SpeedUp);
                        return;
                    } else if(currentAnim == Animations.Land) {
                        PlayAnim(Animations.LandIntoSpeedUp);
                        return;
                    }
                }   
          }
        } else if (animDuration <= 0) {
            // With no timed clip, flying keeps its loop and standing up from a crouch goes back to
            // Run.
            if(rampMode) {
				PlayAnim(Animations.Flying);
           
			}
			if(crouchMode) {
				PlayAnim(Animations.Crouch);
            } else if(currentAnim == Animations.Crouch){
                PlayAnim(Animations.Run);
			}
            // A grind left in Idle with no return lane is closed.
            if(trickSplineOut == null && trickMode == true && currentAnim == Animations.Idle ) {
                trickMode = false;
                trickCurr =null;
            }
        }

		// With no timed clip, a stopped character reads as Idle, and lane changes are allowed
		// again.
		if (animDuration <= 0) {
            if (!character.isPlaying && !OnGround()) {
				//Idle
                
                currentAnim = Animations.Idle;
			}
			laneSwapEnable = true;
			return;
		}

		// Timed with Time.deltaTime rather than Step's dt.
		animCounter += Time.deltaTime;
		if (animCounter >= animDuration) {	
			animDuration = 0f;
			animCounter = -1f;
            
            // The end of a jump clip clears any dodge request.
            if(InJump())
                LeaveLane = false;
            
            //First condition is to swap trick
            if(trickCurr!=null && currentAnim == GetAnimationId(trickCurr.clipL)) {
                // This picks a different trick for the next cycle: it removes the current one,
                // picks among the rest, then appends the current one at the end of the list.
                if(trickGrind.Count>1) {
                    // Swapping the trick keeps the list the same length, and at least one other
                    // trick is available whenever there are two or more.
                    TrickStats b = trickCurr;
                    trickGrind.Remove(trickCurr);

                    trickCurr = trickGrind[UnityEngine.Random.Range(0,trickGrind.Count)];

                    trickGrind.Add(b);
                }

                PlayAnim(GetAnimationId(trickCurr.clipS));
            } 

            //Second condition is trick done without falling, so boost
            if(turnBoostOn && !rampMode) {
				// A clean trick: boost for boostDecay seconds and a top-speed raise of maxSpeed ×
				// topSpeedModifier, 1.0 for maxSpeed 10 and a modifier of 0.1.
				boostMode = true;
				turnBoostOn = false;
				boostTime = stats.boostDecay;
				NTopSpeedIncreased += 1;
                topSpeed += stats.maxSpeed*stats.topSpeedModifier;
                crouchTopSpeed += stats.maxSpeed*stats.topSpeedModifier;
                trickSplineOut = null;
                trickSplineIn = null;
                trickCurr = null;
                mySounds.PlaySound(Sounds.Boost, false, true);
            }

            //Check combat animation
            if(Fighting() || Hurting()) {
				UpdateCombatState();
			}



            //If not end of sequential animation, run next animation
            if(animDuration == 0) {
                // Only when nothing above started a new timed clip.
                RunNextAnimation();
            }
            
        }

    }

    /// <summary>
    /// RPC target of PlayAnim in multiplayer; it crossfades by name on each peer.
    /// </summary>
    [RPC]
    public void PlayAnimMP(string animName) {
        PlayAnim(animName);
    }

    /// <summary>
    /// Crossfades in 0.3 s by default, in 0.5 s from Run into SpeedUp, and cuts at once from a high
    /// fall into Idle.
    /// </summary>
    public void PlayAnim(string animName) {
        float fadeLength = .3f;        // Default

        if (animName == GetAnimationName(Animations.SpeedUp) 
            && currentAnim == Animations.Run) {
            fadeLength = .5f;
        }

        if (animName == GetAnimationName(Animations.Idle)) {
            if (currentAnim == Animations.FallLeftHigh ||
                currentAnim == Animations.FallRightHigh) {
                fadeLength = 0f;
            }
        }
        character.CrossFade(animName, fadeLength);
    }

	#endregion


	/// <summary>
	/// Editor view of a swap: start red, target green, and the fork arc center white.
	/// </summary>
	void OnDrawGizmosSelected () {
        if(laneSwap){
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f);
            Gizmos.DrawSphere (positionStart, 1.5f);
			Gizmos.color = new Color(0.0f, 1.0f, 0f);
            Gizmos.DrawSphere (positionTarget, 1.5f);
			Gizmos.color = new Color(1f, 1f, 1f);
            Gizmos.DrawSphere (gR, 1f);
        }
            
    }

	// Wrap values depending of the mode
	private float WrapValue (float v, float start, float end, WrapMode wMode) {
		// Once and ClampForever clamp, e.g. 105 in [0, 100] gives 100; Default and Loop wrap,
		// giving 5; PingPong reflects, giving 95. Any other mode returns the value unchanged.
		switch (wMode) {
        case WrapMode.Once:
        case WrapMode.ClampForever:
			return Mathf.Clamp(v,start,end);
        case WrapMode.Default:
        case WrapMode.Loop:
			return (Mathf.Repeat(v, end-start) + start);
        case WrapMode.PingPong:
			return (Mathf.PingPong(v, end-start) + start);
		}
		return v;
	}

	#region triggers
	/// <summary>
	/// Handle the collision between the main character and any object 
	/// that cointains a trigger, adding: Boosts, Walls, Slow areas(CancelBoost), Ramps, ColectableItems, Forks.
	/// each one of this class individually handles it consequences on the main character
	/// </summary>
	
	void OnTriggerEnter (Collider other) {
        
		// Each tag sets state for later steps: rails, boosts, slows, ramps, forks, coins,
		// obstacles and fight areas. A ramp trigger returns early and skips the later checks,
		// including the human rider's turn prompt.
		if(verboseLevel >= 3)
			Debug.Log ("OnTriggerEnter "+gameObject.name+" vs "+other.name);

		// Easy AI riders ignore rails entirely.
		if(other.tag == "TrickLeft") {

            if(isAi && difficulty.Value=="easy")
                return;

            trickAllowedDirection = -1;
            grindObject = other.gameObject;
        }
		if(other.tag == "TrickRight") {

            if(isAi && difficulty.Value=="easy")
                return;

			trickAllowedDirection = 1;
			grindObject = other.gameObject;
		}

		// Only boost pads with a TrackBoost component count; below top speed the rider also plays
		// the speed-up clip.
		if(other.tag == "Boost") {
			if(other.gameObject.GetComponent<TrackBoost>() != null) {
				boostMode = true;
				boostTime = stats.boostDecay;
                mySounds.PlaySound(Sounds.Boost, false, false);
                if (getSpeedQuoficcient() < 0.95f) {
                    PlayAnim(Animations.RunIntoSpeedUp);
                }
			}
		}
		// A slow area cancels any boost and tells the area it was hit.
		if(other.tag == "Slow") {
			slowMode = true;
			slowTime = stats.slowDecay;
			boostMode = false;
			turnBoostOn = false;
			boostTime = 0f;
			ToggleParticles(ParticleType.Boost, false);
			other.SendMessage("Hit", SendMessageOptions.DontRequireReceiver);
		}
		if(other.tag == "Ramp") {
            
			// Entering a ramp outside a flight picks the flight spline matching the current lane
			// and remembers the current lane as the landing lane; setting it as splineNext lets
			// Step carry the rider onto it.
			if(!rampMode) {
                launchRamp = other.gameObject.GetComponent<Ramp>();

				if(launchRamp != null && launchRamp.splineLeft != null && launchRamp.splineRight != null && launchRamp.spineMiddle != null) {
					if(spline == currentTrack.mainTrackLeft) {
						rampSplineIn = launchRamp.splineLeft.GetComponent<Spline>();
					} else if(spline == currentTrack.mainTrackCenter) {
						rampSplineIn = launchRamp.spineMiddle.GetComponent<Spline>();
					} else {
						rampSplineIn = launchRamp.splineRight.GetComponent<Spline>();
					}

                    if(rampSplineIn == null)
                        return;

                    rampSplineOut = spline;

					if(verboseLevel >= 3)
						Debug.LogWarning("a "+other.gameObject.name.ToString()+" "+rampSplineOut);

					if(verboseLevel >= 3)
						Debug.LogWarning("b "+other.gameObject.name.ToString()+" "+rampSplineOut);

					
					SetSplineNext(rampSplineIn);
					
                    rampMode = true;
                    laneSwap = false;
				}
			}
            return;
		}

		// Fork triggers store the object and the allowed side; prepare triggers store ±2 so a
		// swipe there is kept as a pending request.
		if(other.tag == "ForkLeft") {
			forkGameObject = other.gameObject;
			forkGameObjectRot = forkGameObject;
			forkExit = false;
			forkAllowedDirection = -1;
        }

		if(other.tag == "ForkRight") {
			forkGameObject = other.gameObject;
			forkGameObjectRot = forkGameObject;
			forkExit = false;
			forkAllowedDirection = 1;
        }
        
		if(other.tag == "ForkPrepareLeft") {
            forkAllowedDirection = -2;
            
        }
        
		if(other.tag == "ForkPrepareRight") {
			forkAllowedDirection = 2;
		}
        


		// Reaching a fork exit while off the startup track marks the fork as taken; the exit then
		// hands the rider to the closest lane of the child Track when its spline ends.
		if(other.tag == "ForkExit") { 
			forkGameObject = other.gameObject;
			if(currentTrack.mainTrackCenter != SkateGameManager.Instance.startupTrack.mainTrackCenter) {
				forkTaken = true;
			}
			
			if(forkTaken) {
				forkAllowedDirection= 0;
				forkExit= true;
				forkTrack = forkGameObject.GetComponentInChildren<Track>();
			}
		}

		// Every coin counts toward the trail effect and obstacle activation. AI riders gain top
		// speed by difficulty: none on easy, half a step on medium (0.5 for maxSpeed 10 and a
		// modifier of 0.1), a full step on hard.
		if(other.tag == "Collectable") {
			Collectable collectable = other.GetComponent<Collectable>();
			collectable.Collect(transform);
            NCoinsCollected++;
            NTopSpeedIncreased += 1;
            if (isAi) { 
                switch (difficulty.Value)
                {
                    case "easy":
                        if (NCoinsCollected % 10 == 0)
                        {
                            SkateGameManager.Instance.ActivateManualObstacles(this);
                        }
                        break;
                    case "medium":
                        if (NCoinsCollected % 8 == 0)
                        {
                            SkateGameManager.Instance.ActivateManualObstacles(this);
                        }
                        topSpeed += stats.maxSpeed * stats.topSpeedModifier / 2;
                        crouchTopSpeed += stats.maxSpeed * stats.topSpeedModifier / 2;
                        break;
                    case "hard":
                        if (NCoinsCollected % 5 == 0)
                        {
                            SkateGameManager.Instance.ActivateManualObstacles(this);
                        }
                        topSpeed += stats.maxSpeed * stats.topSpeedModifier;
                        crouchTopSpeed += stats.maxSpeed * stats.topSpeedModifier;
                        break;
                }
            } else {
                topSpeed += stats.maxSpeed * stats.topSpeedModifier;
                crouchTopSpeed += stats.maxSpeed * stats.topSpeedModifier;
                // For the human rider every fifth coin activates obstacles; the first two coins
                // score 2 and later ones 3.
                if (NCoinsCollected % 5 == 0) {
                    SkateGameManager.Instance.ActivateManualObstacles(this);
                }
                if (NCoinsCollected < 3)
                {
                    GlobalInformation.Score += 2;
                }
                else
                {
                    GlobalInformation.Score += 3;
                }
            }
			StartCoroutine("triggerCollectParticles");
		}

		// Obstacles are ignored while protected. When airborne with the skate more than 0.6 above
		// the obstacle's origin, the rider grinds over it instead of crashing.
		if(other.tag == "Obstacle") {
		    if(IsInvincible()) return;


			if(InJump()) {
			    if(other.transform.position.y + 0.6f < mySkate.transform.position.y) {
			    	PlayAnim(Animations.GrindOffCar);
				    ToggleParticles(ParticleType.GrindCar, true);

                    return;
				}
			}			

			// A crash is down for maxHitTime, with a sound picked by the obstacle's name; it
			// cancels boost and any grind.
			crouchMode = false;
			hitFloor = true;
			hitFloorTime = stats.maxHitTime;

            if (other.gameObject.name.Contains("Pack"))
            {
                mySounds.PlaySound(Sounds.CollideBox, false, true);
            } else {
                mySounds.PlaySound(Sounds.CollideCar, false, true);
            }
            PlayAnim(Animations.FallBack);

            boostMode = false;
            turnBoostOn = false;
            boostTime = 0f;
            
            ToggleParticles(ParticleType.Boost, false);

            if (trickSplineOut != null) {
                laneSwap = false;
                trickMode = false;
                trickExit = false;
                trickCurr = null;
                counterToBoostGrind = 0f;
                ToggleParticles(ParticleType.Grind, false);
            }

            // A crash during a ramp flight stays down at least as long as finishing the flight
            // would take at the current speed.
            if (rampSplineOut != null) {
                rampMode = false;
                ToggleParticles(ParticleType.MidAir, false);
                PlayAnim(Animations.FallBack);

				float posMidSpline = rampSplineIn.ConvertNormalizedParameterToDistance(1);
				float distMid = (posMidSpline - position) / speed;

				if(hitFloorTime <distMid) {
					hitFloorTime = distMid;
				} 
			}

            speed = 0f;
			
			GameObject gFE = new GameObject("flickerEffect");
  			FlickerObject FE = gFE.AddComponent<FlickerObject>();
  			FE.target = gameObject;
  			FE.duration = hitFloorTime+invincibleTime;
  			FE.maxTime = .2f;

			//Triggers hit particles
            ToggleParticles(ParticleType.Hit, true);

			// obstacle
			if(other.GetComponent<ObstacleAI>() || other.GetComponent<SimpleObstacleAI>()) {
				// Moving obstacles get a Hit message; any other obstacle flickers and is
				// destroyed, with its collider off at once so it cannot trigger again.
				other.SendMessage("Hit", SendMessageOptions.DontRequireReceiver);
			} else {
				// destroy it
				gFE = new GameObject("flickerEffect");
  				FE = gFE.AddComponent<FlickerObject>();
  				FE.target = other.gameObject;
				FE.destroy = true;
				other.collider.enabled = false;
			}
		}

        // A foe's fight area is held on the side it lies on, using the same cross-product test as
        // CheckForSureOnFightArea.
        if(other.tag.Equals("FightArea")) {
            Vector3 AB = Vector3.Cross(transform.forward, other.transform.parent.position - transform.position);
            float dot = Vector3.Dot(AB, Vector3.up);
            
            if(dot>0) {
                Debug.Log(gameObject.name + " with " + other.transform.parent.name +" at my right");
                FoeFightArea[1] = other.gameObject;
                
            } else {
                Debug.Log(gameObject.name + " with " + other.transform.parent.name +" at my left");
                FoeFightArea[0] = other.gameObject;
            }
        }

        // The human rider's turn prompt shows the current fork direction after each trigger.
        if(!isAi) {
			SkateGameManager.Instance.ShowTurn(forkAllowedDirection);
        }


		if(verboseLevel >= 2)
			Debug.Log ("OnTriggerEnter "+other.tag+" "+forkAllowedDirection);
	}

    /// <summary>
    /// Shows the coin effect for half a second.
    /// </summary>
    IEnumerator triggerCollectParticles()
    {
        ToggleParticles(ParticleType.Collection, true);
        yield return new WaitForSeconds(0.5f);

        ToggleParticles(ParticleType.Collection, false);

    }

	/// <summary>
	/// Leaving a trigger clears the state it set; leaving a fork exit also lifts any lane lock, and
	/// the human rider's turn prompt is hidden.
	/// </summary>
	void OnTriggerExit (Collider other)
	{             // Side check

        if(other.tag == "TrickLeft" || other.tag == "TrickRight") {
			trickAllowedDirection = 0;
		}
		if(other.tag == "ForkLeft" || other.tag == "ForkRight") {
			forkAllowedDirection = 0;
		}
		if(other.tag == "ForkExit") {
			forkGameObject = null;
			forkAllowedDirection = 0;
			forkExit = false;
            laneSwapEnable = true;
		}

        if(other.tag == "FightArea") {

            Vector3 AB = Vector3.Cross(transform.forward, other.transform.parent.position - transform.position);
            float dot = Vector3.Dot(AB, Vector3.up);
                
            if(dot>=0) {
                Debug.Log(gameObject.name + "Gotta take out " + other.transform.parent.name +" on my right");
                FoeFightArea[1] = null;
                
            } else {
                Debug.Log(gameObject.name + "Gotta take out " + other.transform.parent.name +" on my left");
                FoeFightArea[0] = null;
            }
        }
		if(verboseLevel >= 2)
			Debug.Log ("OnTriggerExit "+forkAllowedDirection);

		if(!isAi)
			SkateGameManager.Instance.ShowTurn(0);
	}
	#endregion

    // Debug area
    
    public bool debug;
    public GUIStyle debugStyle;

    /// <summary>
    /// Draggable debug window for the human rider, with sliders writing straight into
    /// stats.maxSpeed (0–20) and stats.acceleration (0–10).
    /// </summary>
    Rect windowRect = new Rect(150, 120, 100, 100);
    // Make the contents of the window
    void DoMyWindow(int windowID) {
        GUILayout.BeginVertical();
    
        GUILayout.Label("maxSpeed");
        stats.maxSpeed = GUILayout.HorizontalSlider(stats.maxSpeed, 0, 20);

        GUILayout.Space(20);
        GUILayout.Label("acceleration");
        stats.acceleration = GUILayout.HorizontalSlider(stats.acceleration, 0, 10);

        GUILayout.EndVertical();

        GUI.DragWindow();
    }

    /// <summary>
    /// With debug on, each rider prints its spline, ramp, fork and trick state in its own 300-pixel
    /// column, placed by playerId.
    /// </summary>
    void OnGUI() {
        if(!debug)
            return;

        GUILayout.BeginArea(new Rect(300*playerId,0,300,Screen.height));

        GUILayout.Label("spline "+(spline==null? "<null>":spline.name),debugStyle);
        GUILayout.Label("splineNext "+(splineNext==null? "<null>":splineNext.name),debugStyle);
        GUILayout.Label("rampSplineOut "+(rampSplineOut==null? "<null>":rampSplineOut.name),debugStyle);
        GUILayout.Label("forkGameObj "+(forkGameObject==null? "<null>":forkGameObject.name),debugStyle);
        GUILayout.Label("trickMode "+trickMode,debugStyle);
        GUILayout.Label("trickCurr "+(trickCurr == null? "<null>":trickCurr.ToString()),debugStyle);


        GUILayout.Label("forkTrack "+(forkTrack==null? "<null>":forkTrack.ToString()),debugStyle);

        GUILayout.EndArea();

        if(!isAi) {
            windowRect = GUILayout.Window (1, windowRect, DoMyWindow, "Skater");
        }
    }
}
