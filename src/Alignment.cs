/// <summary>
/// Which point of a GUIElement's rect sits at its position: top-left, centre or bottom-right.
/// </summary>
public enum Alignment
{
    LeftAlign,
    Center,
    RightAlign
}
