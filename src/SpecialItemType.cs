/// <summary>
/// Stock sids of the three values shown for every save: experience, coins and gems.
/// </summary>
public enum SpecialItemType
{
    Exp = Stock.EXP,
    Coins = Stock.COINS,
    Gems = Stock.GEMS
}
