/// <summary>
/// Stock sids used by name. ToString gives the sid, which is also the key of a material in a
/// save's stock.
/// </summary>
public static class MaterialsID
{
    public const int MONEY = Stock.COINS;
    public const int CRYSTAL = Stock.GEMS;
    public const int BUILD = Stock.Worker;
    public const int GROWTH_UPTIMIZATER = Stock.MANURE;
}
