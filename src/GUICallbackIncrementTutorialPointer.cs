/*
 * Menu callback that turns the tutorial by step pages through the tutorial controller singleton;
 * sender and name are ignored.
 */
using UnityEngine;


public class GUICallbackIncrementTutorialPointer : GUICallbackBase, IDescriptable
{
	/// <summary>
	/// The amount to increment by
	/// </summary>
	public int step;
	

	public string Description
	{
		get { return "Increment tutorial pointer by " + step; }
	}

	public override void OnCallback(Component sender, string name)
	{
		TutorialController.instance.UpdateTutorialPage(step);
	}
}
