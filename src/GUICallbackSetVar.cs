using UnityEngine;


/// <summary>
/// This class is used to set the values of Bool, float, int and string GUIVariables
/// 
/// NOTE: this class is not intended to be used by itself. See the Non Generic derived classes
/// for a type safe implementation of this class. This class is Generic in order to provide
/// type safety for the GUIVariable and the val it sets
/// 
/// </summary>
/// <typeparam name="Y">The value of the GUIVariable to be set</typeparam>
/// <typeparam name="T">The type of GUIVariable you are setting</typeparam>
public class GUICallbackSetVar<T, Y> : GUICallbackBase, IDescriptable where Y : GUIVariableBase<T>
{
	/// <summary>
	/// The GUI Variable being modified
	/// </summary>
	public Y var;
	/// <summary>
	/// The value being set
	/// </summary>
	public T val;

	/// <summary>
	/// Returns a string describing the operation this callback will perform.
	/// Used mostly for debugging and viewing in the inspector
	/// </summary>
	public string Description
	{
		get
		{
			// For value types such as bool, val is never null, so only a missing var blanks the
			// description.
			if (var == null || val == null)
				return string.Empty;

			return "Set " + var.FullName + " to " + val;
		}
	}

	/// <summary>
	/// Sets the value of var to val
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="name"></param>
	public override void OnCallback(Component sender, string name)
	{
		// Overwrites var's value with val each time, so repeated clicks leave the same result.
		var.Value = val;
	}

}
