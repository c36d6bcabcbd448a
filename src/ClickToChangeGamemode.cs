/*
 * Menu label that, on click, stores single- or multiplayer mode in GlobalInformation and loads
 * level selection or character selection. It turns yellow under the mouse and white again on exit.
 */
using UnityEngine;

public class ClickToChangeGamemode : MonoBehaviour
{
	public string SceneToChangeTo;
	public bool singleplayer;
	
	void OnMouseDown ()
	{
		GlobalInformation.SinglePlayer = singleplayer;
		GlobalInformation.ReadyToStartRace = singleplayer;
		
		if(singleplayer){
			Application.LoadLevel ("LevelSelection");
		}else{
			Application.LoadLevel("CharacterSelection");
		}
	}
	
	void OnMouseEnter ()
	{
		this.GetComponent<GUIText>().color = new Color(1, 1, 0, 1);
	}
	
	void OnMouseExit ()
	{
		this.GetComponent<GUIText>().color = new Color(1, 1, 1, 1);
	}
}
