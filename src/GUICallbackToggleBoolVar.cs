using System;
using UnityEngine;

/// <summary>
/// This class inverts the bool value contained in var
/// </summary>
public class GUICallbackToggleBoolVar : GUICallbackBase, IDescriptable
{
	/// <summary>
	/// The bool GUIVariable to toggle
	/// </summary>
	public GUIVariableBool var;
	
	/// <summary>
	/// Returns a string describing the operation this callback will perform.
	/// Used mostly for debugging and viewing in the inspector
	/// </summary>
	public string Description
	{
		get
		{
			if (var == null)
				return String.Empty;

			// Shows the value the next click would produce, read at the moment the description is
			// requested.
			return "Toggling " + var.FullName + " to " + !var.Value;
		}
	}
	
	/// <summary>
	/// toggle the value contained in var
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="name"></param>
	public override void OnCallback(Component sender, string name)
	{
		var.Value = !var.Value;
	}
}
