/// <summary>
/// Kinds of static field that GUICallbackSet can set.
/// </summary>
public enum HandledSetTypes
{
    Bools,
    Floats,
    Ints,
    Strings
}
