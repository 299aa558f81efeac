using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Promo action sold for real money: its items, the bonus extra items, the store price and a
/// countdown that closes the window. While it is open a newer promo replaces its content in place.
/// </summary>
[IAP]
public class PromoWindow : SaleCountdownWindow
{
    public UILabel titleLabel;
    public UILabel timeLabel;
    public UILabel buyButtonLabel;
    public GameObject promoItemPrefab;

    /// <summary>
    /// True while the window is open, so a newer promo can be shown in it.
    /// </summary>
    [HideInInspector]
    public bool canOpenScale;

    /// <summary>
    /// Item objects of the shown promo; they appear with a scale tween.
    /// </summary>
    [HideInInspector]
    public List<GameObject> tempSales = new List<GameObject>();

    private PromoWindowIAP _iap;
    private string saleId;
    private string actType;

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        actType = contentParams["actionType"] as string;
        UpdateWindow(contentParams["saleId"] as string);
        canOpenScale = true;
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", .3f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        canOpenScale = false;
        ClearObjects();
        tempSales.Clear();
        base.CloseWindow(CascadeClose);
        // Restores full scale in case the window closes mid ScaleFrom tween.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Shows the given promo; the price comes from its "Android" entry.
    /// </summary>
    public void UpdateWindow(string saleId)
    {
        this.saleId = saleId;
        GameDataModel.ActionData saleData = SalesManager.Instance.GetPromo(saleId);

        _iap = new PromoWindowIAP();
        _iap.UpdateData(saleData.socialPlatformPrice["Android"].ToString(), saleData.ID);
        buyButtonLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(_iap.GetIapType().IapName);
        titleLabel.text = Lang.localeDictionary[saleData.Title];
        timeLabel.text = Lang.localeDictionary["flash:1480445283203"];

        ClearObjects();
        tempSales.Clear();
        AddItems(saleData.items, false);
        AddItems(saleData.extra, true);
        grid.GetComponent<UIGrid>().Reposition();

        // Seconds left = offer start + duration hours in seconds - now.
        StartCountdown(SalesManager.Instance._offers[saleId + "_" + actType].startTime
                       + TimeExtensions.TimeExtensions.HoursToSeconds((int) saleData.duration)
                       - UnixTime.instance.GetNowTime());
    }

    private void AddItems(DictInt_Int items, bool isBonus)
    {
        if (items == null)
        {
            return;
        }

        foreach (int sid in items.Keys)
        {
            GameObject itemObj = NGUITools.AddChild(grid, promoItemPrefab);
            itemObj.GetComponent<UIPromoItem>().Initialize(sid, items[sid], isBonus);
            objectsToClear.Add(itemObj);
            tempSales.Add(itemObj);
            iTween.ScaleFrom(itemObj, iTween.Hash("scale", Vector3.zero, "time", .3f));
        }
    }


    public void BuyAction()
    {
        _iap.BuyIapWithReward();
    }
}
