namespace IAPSystem.IapTypes
{
    /// <summary>
    /// Gem packs; the number is the store price tier.
    /// </summary>
    public static class IapGemsTypes
    {
        public static readonly IapType Gems3 = new IapType("gems3");
        public static readonly IapType Gems5 = new IapType("gems5");
        public static readonly IapType Gems10 = new IapType("gems10");
        public static readonly IapType Gems20 = new IapType("gems20");
        public static readonly IapType Gems50 = new IapType("gems50");
        public static readonly IapType Gems100 = new IapType("gems100");
    }
}
