/// <summary>
/// Axes a random move may use: none, a plane, or all three.
/// </summary>
public enum RandomMoveCoordinates
{
    None,
    XY,
    XZ,
    YZ,
    XYZ
}
