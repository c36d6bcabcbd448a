/*
 * Stores the clicked entry's character index, then loads the chosen level in single player or the
 * network scene otherwise.
 */
using UnityEngine;

public class ClickToSelectCharacter : MonoBehaviour {

	public int selectedCharacter;
	
	void OnMouseDown()
	{
		GlobalInformation.SelectedCharacter = selectedCharacter;
        if (GlobalInformation.SinglePlayer)
            Application.LoadLevel(GlobalInformation.SelectedLevel);
        else
        {
            Application.LoadLevel("NetworkTest");
        }
	}
}
