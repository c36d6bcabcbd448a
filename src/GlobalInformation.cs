/*
 * Static fields shared across scenes: menus write the chosen level, character and mode here, and
 * game code reads them after each scene load.
 */
using UnityEngine;

public static class GlobalInformation {
	
	public static int LastRacePosition = 0;
	public static int SelectedCharacter = -1;
	public static string SelectedLevel = string.Empty;
	public static float screenWidth = 0.0f;
	public static float screenHeight = 0.0f;
	/// <summary>
	/// Computed once, when the class is first initialised, so it does not follow later screen size
	/// changes.
	/// </summary>
	public static float RefDim = Screen.width / 1024f;
	public static int Score = 0;
	public static int nPlayers = 1;
    public static bool SinglePlayer = true;
    public static bool ReadyToStartRace = true;
    public static int posID = 0;
    public static PlayerMove[] positionInTrack = new PlayerMove[3];
}
