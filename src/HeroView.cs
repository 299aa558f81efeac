public enum HeroView
{
    Default = 0,
	Male   = 11,
	Female = 12
}
