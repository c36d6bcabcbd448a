/*
 * Menu callback that moves the character selection by step through the selection manager
 * singleton, ignoring sender and name; its description shows the step.
 */
using UnityEngine;


public class GUICallbackCharacterIncrementPointer : GUICallbackBase, IDescriptable
{
	/// <summary>
	/// The amount to increment by
	/// </summary>
	public int step;
	

	public string Description
	{
		get { return "Increment character pointer by " + step; }
	}

	public override void OnCallback(Component sender, string name)
	{
		CharacterSelectionManager.instance.UpdateImages(step);
	}
}
