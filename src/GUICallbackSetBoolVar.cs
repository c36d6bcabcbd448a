using UnityEngine;

/// <summary>
/// This class is for setting the values of bool GUI Variables.
/// It is preferred to use this class instead of GUICallbackSetVar directly because it works with the MenuBuilder
/// </summary>
public class GUICallbackSetBoolVar : GUICallbackSetVar<bool, GUIVariableBool>
{
}
