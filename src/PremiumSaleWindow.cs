/*
 * Time-limited in-app purchase offer that shows a sale's picture, main item, extra items, price
 * and countdown. OpenWindow reads "promoId" and "type" and passes them to Initialize, which loads
 * the sale, computes the seconds left, prepares the purchase helper and starts the Check
 * coroutine. Check lowers leftTime once per second and closes the window at zero. Server time
 * syncs recompute leftTime through RefreshTime. CloseWindow unloads the picture and clears the
 * extra items.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[IAP]
public class PremiumSaleWindow : Window
{

    public UILabel leftTimeLabel;

    public UILabel           titleDecorLabel;
    public UILabel           descriptionDecorLabel;
    public UILabel           timeLabel;
    public UILabel           buyButtonLabel;
    public PremiumAdditionalItem premiumItem;
    public UI2DSprite        persSrite;
    private Sprite           loadedSprite;
    public GameObject        timerObject;
    
    
    /// <summary>
    /// Copy of the sale's items keyed by sid.
    /// </summary>
    private Dictionary<int, int> items;

    /// <summary>
    /// Purchase helper rebuilt on each Initialize; BuyAction buys through it.
    /// </summary>
    private PromoWindowIAP _iap;

    private string _price;

    private string saleId;

    /// <summary>
    /// Seconds until the offer ends; Check counts it down and RefreshTime resets it.
    /// </summary>
    private int    leftTime;


    private GameDataModel.ActionData saleData;
    private string                   actType;
    public UISprite buttonSprite;
    
    public void Initialize(string saleId, string type)
    {
        _iap = new PromoWindowIAP();
        actType = type;
        this.saleId = saleId;
        saleData = SalesManager.Instance.GetPromo(saleId);
        // Stops any countdown left from an earlier open so only one Check runs.
        StopCoroutine("Check");
        var startTime = (int) saleData.duration;
        // The offer's start time plus the sale duration passed through HoursToSeconds, minus the
        // current time. The offer is looked up by the key saleId + "_" + type.
        leftTime = SalesManager.Instance._offers[saleId + "_" + actType].startTime
                   + TimeExtensions.TimeExtensions.HoursToSeconds(startTime)
                   - UnixTime.instance.GetNowTime();
        leftTimeLabel.text = TimeConverter.timeToDays(leftTime);
        timeLabel.text = Lang.localeDictionary["flash:1480445283203"];
        
        // The listed price used to pick the in-app product is the sale's "Android" entry.
        _price = saleData.socialPlatformPrice["Android"].ToString();
        
        _iap.UpdateData(_price, saleId);
        // The button shows the store's localized price for the chosen product.
        buyButtonLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(_iap.GetIapType().IapName);

        items = new Dictionary<int, int>();
        var decorId = 0;
        foreach (var item in saleData.items)
        {
            var key   = item.Key;
            var value = item.Value;
            items.Add(key, value);
            // After the loop decorId holds the last key in enumeration order, which supplies the
            // title and description; with no items it stays 0.
            decorId = key;
            
        }

        titleDecorLabel.text       = Lang.GetTitle(decorId);
        descriptionDecorLabel.text = Lang.GetDescription(decorId);
        StartCoroutine("Check");
        
        SetCharacterSprite();
        GenerateAdditionalItems();
        
        CheckTimer();
    }


    void CheckTimer()
    {
        // The countdown display is hidden only for sale id "3" and shown for every other id.
        if (saleId == "3")
        {
            NGUITools.SetActive(timerObject, false);
        }
        else
        {
            NGUITools.SetActive(timerObject, true);
        }
    }

    private void SetCharacterSprite()
    {

        var picture = saleData.picture;

        Debug.Log("PremiumSaleWindow\nset picture: " + picture);

        // The picture is loaded by name from the Actions folder and unloaded again in CloseWindow.
        loadedSprite         = Resources.Load<Sprite>("BigSprites/Actions/" + picture);
        persSrite.sprite2D = loadedSprite;
        ResizeSprite();
    }


    /// <summary>
    /// Fits the picture into 300x400. It starts from pixel-perfect size, caps the height and then
    /// the width, with the other side following the aspect ratio. For example, 1200x800 becomes
    /// 600x400 after the height cap and then 300x200 after the width cap.
    /// </summary>
    private void ResizeSprite()
    {
        persSrite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        persSrite.MakePixelPerfect();
        if (persSrite.height > 400)
        {
            persSrite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            persSrite.SetDimensions(10, 400);
        }

        if (persSrite.width > 300)
        {
            persSrite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            persSrite.SetDimensions(300, 10);
        }
    }

    private void GenerateAdditionalItems()
    {

        // One entry is made per extra reward, showing its count, title and sprite fitted to
        // 110x90.
        foreach (var item in saleData.extra)
        {
            GameObject itemObj = NGUITools.AddChild(grid, premiumItem.gameObject);
            // Added to objectsToClear so ClearObjects in CloseWindow removes it.
            objectsToClear.Add(itemObj);
            var        itemAddit = itemObj.GetComponent<PremiumAdditionalItem>();
            itemAddit.count.text  = item.Value.ToString();
            itemAddit.title.text  = Lang.GetTitle(item.Key);
            itemAddit.sprite.sprite2D = SpriteManager.instance.GetSprite(item.Key);
            SpriteManager.MakeSpritePerfect(itemAddit.sprite, 110, 90);
        }

        grid.GetComponent<UIGrid>().Reposition();
    }

    private IEnumerator Check()
    {
        // The label updates once per second; when leftTime reaches zero the window closes by
        // itself.
        while (leftTime > 0)
        {
            leftTime--;
            leftTimeLabel.text = TimeConverter.timeToDays(leftTime);
            yield return new WaitForSeconds(1);
        }

        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        Initialize(contentParams["promoId"] as string, contentParams["type"] as string);
        // The window grows from zero scale over 0.3 seconds.
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", .3f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        persSrite.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);

        ClearObjects();
        base.CloseWindow(CascadeClose);
        // A close during the opening tween can leave the scale below 1; it is restored so the next
        // ScaleFrom ends at full size.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
    }


    public void BuyAction()
	{
		_iap.BuyIapWithReward();
	}
    
    /// <summary>
    /// Recomputes leftTime with the same formula as Initialize; a running Check continues from the
    /// corrected value.
    /// </summary>
    private void RefreshTime()
    { 
        var becon = SalesManager.Instance.GetPromo(saleId);
        var startTime = (int) becon.duration;
        leftTime = SalesManager.Instance._offers[saleId + "_" + actType].startTime
                   + TimeExtensions.TimeExtensions.HoursToSeconds(startTime)
                   - UnixTime.instance.GetNowTime();
    }

    /// <summary>
    /// Subscription is paired with OnDisable so a disabled window does not recompute its time.
    /// </summary>
    private void OnEnable()
    {
        UnixTime.OnServerTimeSync += RefreshTime;
    }

    private void OnDisable()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
    }
}
