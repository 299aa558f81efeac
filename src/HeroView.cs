/// <summary>
/// Hero appearance: None is -1, Default 0, Male 11, Female 12.
/// </summary>
public enum HeroView
{
    None = -1,
    Default = 0,
	Male   = 11,
	Female = 12
}
