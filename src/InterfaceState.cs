/// <summary>
/// Which interface parts are shown, from Full down to None.
/// </summary>
public enum InterfaceState
{
    Full,
    AllTop,
    TopLeftOnly,
    TopLeftAndRight,
    None
}
