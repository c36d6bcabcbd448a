/// <summary>
/// A control made of several entries that can each describe themselves.
/// </summary>
public interface GUIIDescriptableList
{
    GUIIDescriptable GetDescriptable(int index);
}
