using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Timed offer of a building for real money, queued by OpenActionWindow for the actions that
/// SalesManager lists as building sales: the building's title and description, the store price and
/// a countdown that closes the window.
/// </summary>
[IAP]
public class BuildingSaleWindow : SaleCountdownWindow
{
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel buyButtonLabel;
    public UI2DSprite buildingSprite;

    private PromoWindowIAP _iap;

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        string saleId = contentParams["saleId"] as string;
        GameDataModel.ActionData saleData = SalesManager.Instance.GetPromo(saleId);

        _iap = new PromoWindowIAP();
        _iap.UpdateData(saleData.socialPlatformPrice["Android"].ToString(), saleId);
        buyButtonLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(_iap.GetIapType().IapName);

        int buildingSid = saleData.items.Keys.First();
        titleLabel.text = Lang.GetTitle(buildingSid);
        descriptionLabel.text = Lang.GetDescription(buildingSid);
        buildingSprite.sprite2D = SpriteManager.instance.GetSprite(buildingSid);

        StartCountdown(SalesManager.Instance._offers[saleId + "_" + SalesManager.Instance._actionsArchive[saleId].type].startTime
                       + TimeExtensions.TimeExtensions.HoursToSeconds((int)saleData.duration)
                       - UnixTime.instance.GetNowTime());
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", .3f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
    }

    public void BuyAction()
    {
        _iap.BuyIapWithReward();
    }
}
