/*
 * Menu callback that stores the character selection manager's current pointer as the globally
 * selected character, ignoring sender and name.
 */
using UnityEngine;


public class GUICallbackCharacterSelection : GUICallbackBase, IDescriptable
{
	public string Description
	{
		get { return "Change Selected Character"; }
	}
	
	void ChangeCharacter()
	{
				GlobalInformation.SelectedCharacter = CharacterSelectionManager.instance.pointer;
	}

	public override void OnCallback(Component sender, string name)
	{
		ChangeCharacter();
	}
}
