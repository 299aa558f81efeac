namespace IAPSystem.IapTypes
{
    /// <summary>
    /// Item sets sold in the bank and in promo offers; the number is the price in the app data.
    /// </summary>
    public static class IapSetsTypes
    {
        public static readonly IapType Set130 = new IapType("set130");
        public static readonly IapType Set135 = new IapType("set135");
    }
}
