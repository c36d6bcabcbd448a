using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// This class toggles true or false on bool values specified by classname and varname
/// </summary>
public class GUICallbackToggleBool : GUICallbackBase, IDescriptable
{
	/// <summary>
	/// The full name of the class containing the boolean to toggle
	/// </summary>
	public string classname;
	/// <summary>
	/// The string name of the boolean field that is being toggled
	/// </summary>
	public string varname;
	
	/// <summary>
	/// Returns a string describing the operation this callback will perform.
	/// Used mostly for debugging and viewing in the inspector
	/// </summary>
	public string Description
	{
		get { return "Toggles " + classname + "." + varname; }
	}
	
	/// <summary>
	/// In charge of calling toggle bool
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="name"></param>
	public override void OnCallback(Component sender, string name)
	{
		ToggleBool();
	}
	
	/// <summary>
	/// Toggles the static bool field varname of the class classname
	/// </summary>
	void ToggleBool()
	{
		// classname must include the namespace. An unresolved name makes Type.GetType return null
		// and the next line throw.
		Type type = Type.GetType(classname);
		FieldInfo field = type.GetField(varname);

        // A null target means the field must be static. The cast throws unless the field holds a
        // bool.
        field.SetValue(null, !(bool)field.GetValue(null));

	}
}
