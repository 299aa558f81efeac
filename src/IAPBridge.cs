/// <summary>
/// Link between the purchase flow and the statistics that report orders.
/// </summary>
public static class IAPBridge
{
    /// <summary>
    /// A purchase in progress: the product bought, the sid of the item sold and whether its bonus
    /// was on.
    /// </summary>
    public class OrderData
    {
        public string type;
        public string pos;
        public string bonus;
    }
}
