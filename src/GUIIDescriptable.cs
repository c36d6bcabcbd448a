/// <summary>
/// Anything that can describe itself in one line, e.g. a control or the callback behind it.
/// </summary>
public interface GUIIDescriptable
{
    string Description { get; }
}
