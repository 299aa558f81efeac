/// <summary>
/// Window look: normal or pink style.
/// </summary>
public enum WindowStyle
{
    NormalStyle,
    PinkStyle
}
