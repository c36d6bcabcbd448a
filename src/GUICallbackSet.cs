using System;
using System.Reflection;
using UnityEngine;


/// <summary>
/// This class handles callbacks that use reflection and need a lot of serialization
/// </summary>
public class GUICallbackSet : GUICallbackBase, IDescriptable
{
	/// <summary>
	/// The type of variable we are changing
	/// </summary>
	public HandledSetTypes type;
	/// <summary>
	/// The full classname of the class to change. This must be Type.GetType(classname) (the namespace must be specified)
	/// </summary>
	public string classname;
	/// <summary>
	/// The name of the variable being set
	/// </summary>
	public string varname;
	/// <summary>
	/// the string for the data. This should be the tostring representation of the data to set
	/// </summary>
	public string data;


	Type genericType;
	FieldInfo field;

	/// <summary>
	/// Returns a string describing the operation this callback will perform.
	/// Used mostly for debugging and viewing in the inspector
	/// </summary>
	public string Description
	{
		get
		{
			if (classname == String.Empty || varname == String.Empty || data == String.Empty)
				return String.Empty;

			return "Setting " + classname + "." + varname + " to " + data;
		}
	}

	/// <summary>
	/// In charge of calling the appropriate function to set a variable
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="name"></param>
	public override void OnCallback(Component sender, string name)
	{		
		// Any other type value does nothing.
		switch (type)
		{
			case HandledSetTypes.Bools:
				SetBool();
				break;
			
			case HandledSetTypes.Floats:
				SetFloat();
				break;
			
			case HandledSetTypes.Ints:
				SetInt();
				break;
			
			case HandledSetTypes.Strings:
				SetString();
				break;
			
			default:
				break;
		}
	}

	/// <summary>
	/// Parses the value in data to a bool and sets varname in classname
	/// </summary>
	public void SetBool()
	{
		// bool.Parse throws FormatException unless data reads "true" or "false", ignoring case.
		bool val = bool.Parse(data);
		
		// classname must include the namespace. Type.GetType returns null for a name it cannot
		// resolve, and the next line then throws.
		genericType = Type.GetType(classname);
		field = genericType.GetField(varname);
		
		// The target argument is ignored for static fields, so only static fields can be set this
		// way.
		field.SetValue(genericType, val);
	}

	/// <summary>
	/// Parses the value in data to a float and sets varname in classname
	/// </summary>
	public void SetFloat()
	{
		// float.Parse uses the current culture, so the decimal separator in data must match it.
		float val = float.Parse(data);
		
		genericType = Type.GetType(classname);
		field = genericType.GetField(varname);
		
		field.SetValue(genericType, val);
	}

	/// <summary>
	/// Parses the value in data to an int and sets varname in classname
	/// </summary>
	public void SetInt()
	{
		// int.Parse throws on non-integer text or values outside the int range.
		int val = int.Parse(data);
		
		genericType = Type.GetType(classname);
		field = genericType.GetField(varname);
		
		field.SetValue(genericType, val);
	}

	/// <summary>
	/// Sets varname in classname to the string in the data variable
	/// </summary>
	public void SetString()
	{
		genericType = Type.GetType(classname);
		field = genericType.GetField(varname);
		
		// data is stored as is, without parsing.
		field.SetValue(genericType, data);
	}
}
