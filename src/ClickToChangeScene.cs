using UnityEngine;

public class ClickToChangeScene : MonoBehaviour {
	
	public string levelname;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Remembers the chosen level, then moves on to character selection, which loads it.
	/// </summary>
	void OnMouseDown()
	{
		GlobalInformation.SelectedLevel = levelname;
		Application.LoadLevel("CharacterSelection");
		
	}
	
	void OnMouseEnter()
	{
		// Yellow while hovered, white again on exit.
		this.GetComponent<GUIText>().color = new Color(1,1,0,1);
	}
	
	void OnMouseExit()
	{
		this.GetComponent<GUIText>().color = new Color(1,1,1,1);
	}
}
