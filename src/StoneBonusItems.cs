/// <summary>
/// Bonus item sids, not in numeric order, ranging from 210 to 2721.
/// </summary>
public enum StoneBonusItems
{
    Astrolabe  = 2719,
	Backpack   = 218,
	Compass    = 219,
	Diary      = 212,
	Gearwheels = 2718,
    Screwdriver= 2720,
	Torch      = 217,
    Map        = 210,
    TubeLense  = 2721
}
