/*
 * Shows a cross-promotion fetched from SalesManager by the "promoId" parameter, with its reward,
 * picture and countdown. Initialization loads the promo, collects its reward items, starts a
 * per-tick countdown and sets texts and a sprite loaded from Resources. Pressing the button opens
 * the promo's link, grants the rewards, records the purchase, closes the window and plays a
 * fly-out animation. Closing releases the sprite and unsubscribes from the timer.
 */
using System.Collections;
using System.Collections.Generic;
using TimeExtensions;
using UnityEngine;

public class CrossSaleWindow :Window
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UILabel timerTitleLabel;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UILabel buttonLabel;
    [SerializeField]
    private UI2DSprite saleSprite;
    [SerializeField]
    private UI2DSprite rewardSprite;
    [SerializeField]
    private UILabel rewardCountLabel;

    private string id;
    private int materialSid;
    private Sprite loadedSprite;
    private int leftTime;
    private string picture;
    private Dictionary<int,int> crossSaleRewardItems;
    private GameDataModel.ActionData crossSaleData;

    public void Initialization(string id)
    {
        this.id = id;
        crossSaleData = SalesManager.Instance.GetPromo(id);
        crossSaleRewardItems = new Dictionary<int, int>();
        // All items go into the reward map, but the sprite, count label and materialSid end up
        // showing only the last item.
        foreach (var item in crossSaleData.items)
        {
            materialSid = item.Key;
            crossSaleRewardItems.Add(item.Key,item.Value);
            rewardSprite.sprite2D = SpriteManager.instance.GetSprite(item.Key);
            rewardCountLabel.text = "x" + item.Value.ToString();
        }
        SetTimer();
        SetLocales();
        SetSprite();
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary[crossSaleData.Title];
        timerTitleLabel.text = Lang.localeDictionary["flash:1505140319223"];
        descriptionLabel.text = Lang.localeDictionary["flash:1514197381999"];
        buttonLabel.text = Lang.localeDictionary["flash:1495621369151"];
    }

    private void SetSprite()
    {
        picture = crossSaleData.Image;
        loadedSprite = Resources.Load<Sprite>("BigSprites/Actions/" + picture);
        saleSprite.sprite2D = loadedSprite;
    }

    private void SetTimer()
    {
        var duration = (int) crossSaleData.duration;
        // Seconds left until the promo ends, taken once from the clock and then counted down by
        // ticks.
        leftTime = crossSaleData.startTime + duration.HoursToSeconds() - UnixTime.instance.GetNowTime();
        Timer.OnTick += Timer_OnTick;
    }

    private void Timer_OnTick()
    {
        // Counts down locally each tick, so 90 seconds left shows 89, 88 and so on rather than
        // re-reading the clock.
        if (leftTime > 0)
        {
            leftTime--;
            timeLabel.text = TimeConverter.timeToDays(leftTime);
        }
        else
        {
            // At zero it shows the expired text, stops listening and closes the window.
            timeLabel.text = Lang.localeDictionary["flash:1482152354746"];
            Timer.OnTick -= Timer_OnTick;
            CloseWindow();
        }
    }

    public void MoveButton()
    {
        Application.OpenURL(crossSaleData.Reference);
        // Rewards are granted as soon as the link is opened.
        Stock.instance.AddAll(crossSaleRewardItems);
        SalesManager.Instance.BuyAction(crossSaleData.ID);
        CloseWindow();
        // Runs after CloseWindow; the fly object lives under OverDepthItems, not under this
        // window.
        MakeFly();
    }

    private void MakeFly()
    {
        var scale = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        GameObject flyObject = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
        flyObject.transform.position = transform.parent.position;
        flyObject.transform.localScale = scale;
        int poleSign = 0;
        // The direction sign depends on which side of x = -100 the window sits.
        if (flyObject.transform.position.x < -100)
            poleSign = 1;
        else
            poleSign = -1;
        flyObject.GetComponent<CollectedItem>().sid = materialSid;
        flyObject.GetComponent<CollectedItem>().achievement = true;
        NGUITools.SetActive(flyObject.GetComponent<CollectedItem>().shine, true);
        CollectedItem flyItem = flyObject.GetComponent<CollectedItem>();
        // The coroutine runs on the spawned item, so it does not stop when this window closes.
        flyItem.StartCoroutine(flyItem.boom(true, Vector3.zero, 1.5f, poleSign));
        OverDepthItems.instance.LastObjectSpawned(flyObject);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        Initialization(contentParams["promoId"] as string);    
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        saleSprite.sprite2D = null;
        // Unloads the sprite loaded in SetSprite; the reference is cleared first so the label no
        // longer shows it.
        Resources.UnloadAsset(loadedSprite);
        Timer.OnTick -= Timer_OnTick;
    }
}
