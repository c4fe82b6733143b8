/// <summary>
/// Names the two directions, vertical or horizontal, that a scroll list may use.
/// </summary>
public enum ScrollListAxis
{
    Vertical,
    Horizontal
}
