namespace IAPSystem.IapTypes
{
    /// <summary>
    /// Coin packs; the number is the store price tier.
    /// </summary>
    public static class IapCoinsTypes
    {
        public static readonly IapType Coins2 = new IapType("coins2");
        public static readonly IapType Coins6 = new IapType("coins6");
        public static readonly IapType Coins9 = new IapType("coins9");
        public static readonly IapType Coins20 = new IapType("coins20");
        public static readonly IapType Coins49 = new IapType("coins49");
        public static readonly IapType Coins101 = new IapType("coins101");
    }
}
