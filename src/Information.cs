/// <summary>
/// Sids of the values the top panels show and fly rewards to.
/// </summary>
public static class Information
{
    public const int ExperienceSid = Stock.EXP;
    public const int MoneySid = Stock.COINS;
    public const int GemsSid = Stock.GEMS;
    public const int EnergySid = Stock.ENERGY;
    public const int Prestige = Stock.ADDITIONAL_PRESTIGE;
    /// <summary>
    /// Bought guest actions; the free daily ones have their own sid.
    /// </summary>
    public const int GIFT_ACTION_SID_WHITE = Stock.GUEST_ACTIONS;
    public const int GIFT_ACTION_SID = Stock.GUEST_ACTIONS_FREE;
}
