/// <summary>
/// How a button list places its entries: at their own sprites (None), in a row or in a column.
/// </summary>
public enum guiArrange_t
{
    None,
    Horizontally,
    Vertically
}
