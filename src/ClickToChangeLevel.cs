/*
 * Menu label that stores its scene name as the selected level on click and, when running as
 * server, has NetworkManager announce it. It turns yellow while hovered.
 */
using UnityEngine;

public class ClickToChangeLevel : MonoBehaviour
{
	public string SceneToChangeTo;
	
	void OnMouseDown ()
	{
		GlobalInformation.SelectedLevel = SceneToChangeTo;
		
		//Send level name to listener
		if (Network.isServer)
		{
			NetworkManager.instance.NotifyLevel();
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
