using IAPSystem;
using IAPSystem.IapTypes;

/// <summary>
/// In-app purchase of a promo action: the product follows the action's price and the reward is the
/// action's items.
/// </summary>
public class PromoWindowIAP : IIapItem
{
    private string _price;
    private string _actionId;

    public void UpdateData(string price, string actionId)
    {
        _price = price;
        _actionId = actionId;
    }

    /// <summary>
    /// Prices of the bank sets share their products; any other price has its own promo product.
    /// </summary>
    public IapType GetIapType()
    {
        switch (_price)
        {
            case "130":
                return IapSetsTypes.Set130;
            case "135":
                return IapSetsTypes.Set135;
            default:
                return new IapType("promo" + _price);
        }
    }

    public string GetPath()
    {
        return "actions/" + _actionId + "/items";
    }

    public string GetSid()
    {
        return _actionId;
    }

    public string GetSidPath()
    {
        return "actions/" + _actionId;
    }

    public void BuyIapWithReward()
    {
        SoundManager.Instance.PlaySingle("Click");
        IAPNative.Instance.TryBuy(GetIapType().IapName, this);
    }
}
