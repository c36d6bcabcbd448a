/*
 * Lobby screen for a networked race. While connected, the server sees a carousel of three level
 * buttons with arrows to scroll it, plus a start button once a client has joined. Picking a level
 * records it and notifies through NetworkManager. Clients instead see the chosen map's icon and
 * name, which ChangeImage updates. Everyone connected gets an exit button and status text, and
 * with no connection only the connecting text is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkSceneController : MonoBehaviour {
	public static NetworkSceneController instance;
	
	Texture selectedImage;
	public string[] levelNames;
	public Texture[] levelIcons;
	Dictionary<string, Texture> levels;
	Texture selectedIcon;
	
	public GUIElement_Button exitButton;
	public GUIElement_Text mapText;
	public GUIElement_Text chooseLevelText;
	public GUIElement_Image mapImage;
	public GUIElement_Button startButton;
	public GUIElement_Text connectionStatusText;
	public GUIElement_Text connectingText;
	
	public GUIElement_Button[] levelButtons;
	GUIElement_Button[] usedLevelButtons;
	
	public GUIElement_Button leftArrowButton;
	public GUIElement_Button rightArrowButton;
	
	int pointer;
	
	public float offsetX;
	
	void Start () {
		instance = this;
		
		//Create dictionary
		levels = new Dictionary<string,Texture>();
		// levelIcons must have at least as many entries as levelNames, and a duplicate name makes
		// Add throw.
		for(int i = 0; i < levelNames.Length; i++)
		{
			//Add level records
			levels.Add(levelNames[i], levelIcons[i]);
		}
		
		
		pointer=0;
		for(int i=0;i<levelButtons.Length;i++){
			levelButtons[i].Init();
		}
		
		mapText.Init();
		chooseLevelText.Init();
		exitButton.Init();
		mapImage.Init();
		startButton.Init();
		connectionStatusText.Init();
		connectingText.Init();
		leftArrowButton.Init();
		rightArrowButton.Init();
		SetupUsedStuff();
	}

	void OnGUI(){
		if(Network.isClient || Network.isServer){
			if(exitButton.Draw()){
				NetworkManager.instance.Disconnect();
			}
						
			connectionStatusText.Draw();
			if(Network.isClient){
				if(mapImage.Draw())
				{
					Debug.Log ("Buttons Work");
				}
				mapText.Draw();
			}
			if(Network.isServer){
				chooseLevelText.Draw();
				// The connection count is checked first, so the start button isn't drawn until a
				// client is connected.
				if(Network.connections.Length>0 && startButton.Draw()){
					NetworkManager.instance.checkBuffer = true;
				}
				for(int i=0;i<usedLevelButtons.Length;i++){
					if(usedLevelButtons[i].Draw()){
						GlobalInformation.SelectedLevel = usedLevelButtons[i].gamedata;
						// SetText leaves text unchanged, so repeated picks show the original label
						// plus only the latest level name.
						chooseLevelText.SetText(chooseLevelText.text + usedLevelButtons[i].gamedata);
						NetworkManager.instance.NotifyLevel();
					}
				}
				
				if(leftArrowButton.Draw()){
					// The left arrow moves the window forward with wrap-around; with 5 buttons,
					// pointer 4 becomes 0.
					pointer = pointer+1 >= levelButtons.Length? 0 : pointer+1;
					SetupUsedStuff();
				}
				if(rightArrowButton.Draw()){
					// The right arrow steps back with wrap-around; with 5 buttons, pointer 0
					// becomes 4.
					pointer = pointer-1 < 0? levelButtons.Length-1 : pointer-1;
					SetupUsedStuff();
				}
			}
			
		}else if((!Network.isClient && !Network.isServer)){
			connectingText.Draw();
		}
		
	}
	
	public void ChangeImage(string level){
		// Acts only on a change, so repeated notifications don't redo the update; a new lobby shows
		// no map yet, so its first notification always does.
		if(selectedImage == null || GlobalInformation.SelectedLevel != level){
			// An unknown level leaves selectedImage null, which hides the map image.
			levels.TryGetValue (level, out selectedImage);
	        mapImage.SetImage(selectedImage);
	        mapText.SetText(mapText.text + level);
	        GlobalInformation.SelectedLevel = level;
		}
	}
	
	public void SetPosition(GUIElement_Button button, int position, float offsetX){
		// Offsets are taken from originalPosition, so repeated calls don't accumulate; slot 1 sits
		// one offsetX to the right of it.
		button.image.position.x = button.image.originalPosition.x + offsetX*position;
		button.text.position.x = button.text.originalPosition.x + offsetX*position;
		button.Init();
	}
	
	/// <summary>
	/// Fills three slots from pointer onward and wraps to the start of levelButtons. Example: with
	/// 5 buttons and pointer 4, the slots get buttons 4, 0 and 1.
	/// </summary>
	public void SetupUsedStuff(){
		usedLevelButtons = new GUIElement_Button[3];
		int wrapIndex=0;
		for(int i=0;i<3;i++){
			if(pointer+i < levelButtons.Length){
				SetPosition(levelButtons[pointer+i],i+1,offsetX);
				usedLevelButtons[i] = levelButtons[pointer+i];
			}
			else if(pointer+i >= levelButtons.Length)
			{
				SetPosition(levelButtons[wrapIndex], i+1, offsetX);
				usedLevelButtons[i] = levelButtons[wrapIndex];
				wrapIndex++;
			}
		}
	}
}
