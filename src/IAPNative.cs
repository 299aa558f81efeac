/*
 * Wraps the Unity IAP store in a lazily created singleton that shares three pieces of state: the
 * store controller, the order in progress and the item being bought. Initialize registers the
 * fixed coin, gem and set products plus the promo products and hands itself to UnityPurchasing,
 * which later calls OnInitialized to store the controller. TryBuy then records the order and
 * starts the purchase. The store answers through ProcessPurchase, which gives the reward and
 * reports success, or OnPurchaseFailed, which reports failure; each clears the order so the next
 * purchase can start.
 */
using System.Collections.Generic;
using IAPSystem;
using IAPSystem.IapTypes;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Real-money purchases through the store. One order runs at a time; only when the store reports
/// it paid are the item's rewards added to stock and the order sent to statistics.
/// </summary>
public class IAPNative : IStoreListener
{
    private static IAPNative _instance;

    private IStoreController controller;
    private IAPBridge.OrderData currentOrder;
    private IIapItem currentItem;

    private IAPNative()
    {
    }

    public static IAPNative Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created on first use; the constructor is private, so this is the only instance.
                _instance = new IAPNative();
            }
            return _instance;
        }
    }

    private static IEnumerable<IapType> Products
    {
        get
        {
            return new[]
            {
                IapCoinsTypes.Coins2, IapCoinsTypes.Coins6, IapCoinsTypes.Coins9,
                IapCoinsTypes.Coins20, IapCoinsTypes.Coins49, IapCoinsTypes.Coins101,
                IapGemsTypes.Gems3, IapGemsTypes.Gems5, IapGemsTypes.Gems10,
                IapGemsTypes.Gems20, IapGemsTypes.Gems50, IapGemsTypes.Gems100,
                IapSetsTypes.Set130, IapSetsTypes.Set135
            };
        }
    }

    /// <summary>
    /// Connects to the store once; the products are consumable.
    /// </summary>
    public void Initialize()
    {
        // controller is set only in OnInitialized, so this returns once the store has connected.
        if (controller != null)
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IapType product in Products)
        {
            builder.AddProduct(product.IapName, ProductType.Consumable);
        }
        // The promos are sold by their price: one product for each price of the actions.
        var promos = new HashSet<string>();
        JsonData actions = SalesManager.Instance.ActionsJsonData["actions"];
        foreach (string id in actions.Keys)
        {
            // Actions without a price, or without an Android price, have no product and are
            // skipped.
            if (!actions[id].Keys.Contains("price") || !actions[id]["price"].Keys.Contains("Android"))
                continue;
            var iap = new PromoWindowIAP();
            iap.UpdateData(actions[id]["price"]["Android"].ToString(), id);
            // The set holds the ids already added, so actions that map to the same product id
            // register it only once.
            if (promos.Add(iap.GetIapType().IapName))
                builder.AddProduct(iap.GetIapType().IapName, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// The store's price text, or an empty string while the store or the product is unavailable.
    /// </summary>
    public string GetProductLocalizedPriceString(string iapName)
    {
        if (controller == null)
        {
            return string.Empty;
        }

        // WithID yields null for an id that was not registered in Initialize.
        Product product = controller.products.WithID(iapName);
        if (product == null || !product.availableToPurchase)
        {
            return string.Empty;
        }
        return product.metadata.localizedPriceString;
    }

    public void TryBuy(string iapName, IIapItem item)
    {
        if (controller == null)
        {
            Debug.LogWarning("Store is not initialized, " + iapName + " is not bought");
            return;
        }
        // Only one order runs at a time: a second call while one is running is refused, and the
        // first order stays in place.
        if (currentOrder != null)
        {
            Debug.LogWarning("Purchase of " + currentOrder.type + " is still running");
            return;
        }

        Product product = controller.products.WithID(iapName);
        if (product == null || !product.availableToPurchase)
        {
            Debug.LogWarning("Product " + iapName + " is not available");
            return;
        }

        // The bonus flag is fixed here, when the purchase starts; ProcessPurchase reads it from
        // the order, so a bonus level that ends before payment still adds the extra.
        var bonusItem = item as IIapBonus;
        currentItem = item;
        currentOrder = new IAPBridge.OrderData
        {
            type = iapName,
            pos = item.GetSid(),
            bonus = (bonusItem != null && bonusItem.IsBonusLvlNow()) ? "1" : "0"
        };
        // The result comes later, through ProcessPurchase or OnPurchaseFailed.
        controller.InitiatePurchase(product);
    }

    /// <summary>
    /// The order in progress, or null.
    /// </summary>
    public object GetSaveData()
    {
        return currentOrder;
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Returning Complete tells the store the purchase is finished, even when there is no item
        // to reward.
        if (currentItem == null)
        {
            Debug.LogError("Paid product " + e.purchasedProduct.definition.storeSpecificId + " has no order");
            return PurchaseProcessingResult.Complete;
        }

        GiveReward(currentItem, currentOrder.bonus == "1");
        if (currentItem is PromoWindowIAP)
            SalesManager.Instance.BuyAction(currentItem.GetSid());
        StatisticsCollector.instance.SendOrderStatistics(e, currentOrder, true);
        // Clearing both lets the next TryBuy start.
        currentOrder = null;
        currentItem = null;
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogWarning("Purchase of " + product.definition.storeSpecificId + " failed: " + reason);
        if (currentOrder != null)
            StatisticsCollector.instance.SendOrderStatistics(new PurchaseEventArgs(product), currentOrder, false);
        currentOrder = null;
        currentItem = null;
    }

    /// <summary>
    /// Adds the items at the item's reward path; with the bonus on, the item's "extra" amount is
    /// added to the first of them.
    /// </summary>
    private static void GiveReward(IIapItem item, bool withBonus)
    {
        JsonData rewardData = IAPSystem.UnitTest.App.GetTokenData(GameData.instance.jsonData, item.GetPath());
        var reward = new Dictionary<int, int>();
        foreach (string sid in rewardData.Keys)
        {
            reward.Add(int.Parse(sid), int.Parse(rewardData[sid].ToString()));
        }

        if (withBonus && reward.Count > 0)
        {
            JsonData itemData = IAPSystem.UnitTest.App.GetTokenData(GameData.instance.jsonData, item.GetSidPath());
            if (itemData.Keys.Contains("extra"))
            {
                // The extra goes to the first key the dictionary yields; with rewards {5: 100, 7:
                // 2} and an extra of 20, sid 5 gets 120 if it comes first.
                var first = new List<int>(reward.Keys)[0];
                reward[first] += int.Parse(itemData["extra"].ToString());
            }
        }

        // The top panel is refreshed after Stock changes so it shows the new amounts.
        Stock.instance.AddAll(reward);
        TopPanelBridge.UIPanel.Refresh();
    }
}
