/// <summary>
/// Implemented by the GUICallback classes. It is GUIIDescriptable under a second name, so a
/// control that asks its callback "as GUIIDescriptable" gets the callback's description.
/// </summary>
public interface IDescriptable : GUIIDescriptable
{
}
