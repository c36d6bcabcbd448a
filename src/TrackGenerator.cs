using UnityEngine;
using System.Collections.Generic;
using System;

public class TrackGenerator : MonoBehaviour {

    /// <summary>
    /// Serializable lets the Inspector show and save list entries. This nested TrackPiece is
    /// separate from the TrackPiece component.
    /// </summary>
    [Serializable]
    public class TrackPiece
    {
        public GameObject trackPiece;
        public Spline trackSplineCenter;
    }
    
    //entire track
    public GameObject totalTrack;
    
    public List<TrackPiece> trackPieces = new List<TrackPiece>();
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
