/*
 * Menu callback that moves the server screen's selection by step; its description uses the same
 * wording as the level pointer callback.
 */
using UnityEngine;


public class GUICallbackIncrementVSPointer : GUICallbackBase, IDescriptable
{
	/// <summary>
	/// The amount to increment by
	/// </summary>
	public int step;
	
	public string Description
	{
		get { return "Increment level pointer by " + step; }
	}

	public override void OnCallback(Component sender, string name)
	{
		ServerScreenManager.instance.UpdateImages(step);
	}
}
