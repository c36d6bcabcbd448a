/*
 * Holds one board's state as public fields hidden from the Inspector: speed, ground contact,
 * steering, trick flags and angles, grind, ramp and fall flags, score, race time and per-trick
 * counters. Other components read and write these fields directly, and the class has no logic
 * beyond the reset in Start.
 */
using UnityEngine;

/// <summary>
/// Used to pass the game status from BoardSimulator to BoardAnimator
/// </summary>
public class BoardStatus : MonoBehaviour {

    [HideInInspector]
    public bool isPlayer;
    [HideInInspector]
    public float speedPlayer;
    [HideInInspector]
    public float groundDistance;
    [HideInInspector]
    public bool isGrounded, prevUp = true, isUp = true, brake, trick1 , trick2 , trick3 ;
    [HideInInspector]
    public float steer ;
    [HideInInspector]
    public float trickAngle;
    [HideInInspector]
    public float trickRotationDir = 1;
    [HideInInspector]
    public float loopAngle;
    [HideInInspector]
    public bool grind , inRamp, fall, fallEnded;
    [HideInInspector]
    public bool posChanged;
    [HideInInspector]
    public bool reverse;
    [HideInInspector]
    public int score;
    [HideInInspector]
    public float raceTime;
    [HideInInspector]
    public bool trick1Done;
    [HideInInspector]
    public bool trick2Done;
    [HideInInspector]
    public bool trick3Done;

    [HideInInspector]
    public int countTrick1;
    [HideInInspector]
    public int countTrick2;
    [HideInInspector]
    public int countTrick3;
    
    /// <summary>
    /// Returns the fields to their starting values. isPlayer, reverse and the three trickNDone
    /// flags are not set here, so they keep their serialized or earlier values.
    /// </summary>
    void Start(){
        speedPlayer = 0;
        groundDistance = 0;
        isGrounded = true;
        brake = false;
        steer = 0;
        prevUp = true;
        isUp = true;
        trick1 = false;
        trick2 = false;
        trick3 = false;
        trickAngle = 0;
        trickRotationDir = 1;
        loopAngle = 0;
        grind = false;
        inRamp = false;
        fall = false;
        fallEnded = false;
        posChanged = false;
        score = 0;
        raceTime = 0;
        countTrick1 = 0;
        countTrick2 = 0;
        countTrick3 = 0;
    }
    
}
