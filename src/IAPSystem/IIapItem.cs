namespace IAPSystem
{
    /// <summary>
    /// Something sold for real money. The paths point into the app data: GetPath at the rewarded
    /// items (sid to count), GetSidPath at the item's own entry.
    /// </summary>
    public interface IIapItem
    {
        string GetPath();

        string GetSid();

        string GetSidPath();

        void BuyIapWithReward();
    }
}
