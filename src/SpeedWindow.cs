/*
 * Shows the remaining time of a picked unit's work and lets the player finish it for a material
 * price or shorten it by watching a rewarded ad. OpenWindow passes start and finish times to
 * Initialization. Initialization fixes the price, the total and left time, and starts the
 * one-second Tick countdown, which closes the window at zero. Server time syncs call RefreshTime
 * to recompute the left time from the clock. A paid speed-up goes through SpeedUp, then
 * ConfirmedSpeedUp. The ad path goes through SpeedUpByPercent, which either shortens the work by a
 * percentage or finishes it.
 */
using UnityEngine;
using System.Collections;

public class SpeedWindow : Window
{
    public UILabel speedUnitName;
    public UILabel leftTimeLabel;
    public UILabel speedPrice;
    public UILabel speedLabel;
    public UILabel adSpeedLabel;
    public UILabel descriptionLabel;
    public UI2DSprite objectSprite;
    public UISprite progressBar;
    /// <summary>
    /// Drag threshold given as fractions of the screen; Start turns it into pixels.
    /// </summary>
    public Vector2 delta;
    [SerializeField] private UILabel leftTimeDescriptionLabel;
    private int startTime;
    private int finishTime;
    private int leftTime;
    private int speedPriceCount;
    private float allTime;
    private Unit pickedUnit;
    private int pickedUnitSid;
    /// <summary>
    /// Percent of the unit's total time removed by one watched ad.
    /// </summary>
    private const int BoostTimePercent = 30;

    private void Initialization(int startTime, int finishTime, string description)
    {
        pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();

        this.startTime = startTime;
        this.finishTime = finishTime;
        pickedUnitSid = pickedUnit.sid;

        // Work of up to 3600 seconds costs 1 and longer work costs 2; start 1000 with finish 4600
        // costs 1, with finish 4601 costs 2.
        speedPriceCount = (finishTime - startTime <= 3600) ? 1 : 2;

        int itemId = pickedUnitSid;
        objectSprite.sprite2D = SpriteManager.instance.GetSprite(itemId);
        SpriteManager.MakeSpritePerfect(objectSprite, 150, 150);
        objectSprite.GetComponent<ClickTipOnCollider>().Initialization(gameObject, itemId, false, false);

        // A Zoner measures progress against its UnitInfo.Time; other units use the span between
        // start and finish.
        Zoner z = pickedUnit as Zoner;
        if (z != null)
            allTime = z.UnitInfo.Time;
        else
            allTime = finishTime - startTime;

        int now = UnixTime.instance.GetNowTime();
        leftTime = finishTime - now;
        // allTime is a float, so this is real division: allTime 600 and leftTime 150 fill the bar
        // to 0.75.
        progressBar.fillAmount = 1 - (leftTime / allTime);
        descriptionLabel.text = description;

        StartCoroutine("Tick");
        SetLocales();
    }

    private void SetLocales()
    {
        speedLabel.text = Lang.localeDictionary["flash:1382952380104"];
        adSpeedLabel.text = Lang.localeDictionary["flash:1382952380104"];
        leftTimeDescriptionLabel.text = Lang.localeDictionary["flash:1480445283203"];
        speedPrice.text = speedPriceCount.ToString();
        speedUnitName.text = Lang.GetTitle(pickedUnitSid);
        leftTimeLabel.text = TimeConverter.timeToString(leftTime);
    }

    private IEnumerator Tick()
    {
        // Raising the left time to 1 makes the loop run at least once, so work that has already
        // finished closes the window after one second.
        if (leftTime < 1)
            leftTime = 1;

        while (leftTime > 0)
        {
            yield return new WaitForSeconds(1);
            leftTime--;
            if (leftTime < 0)
                leftTime = 0;

            progressBar.fillAmount = 1 - (leftTime / allTime);
            leftTimeLabel.text = TimeConverter.timeToString(leftTime);
        }
        CloseWindow();
    }

    void Start()
    {
        // Start runs once for the component, so the fractions are scaled only once; 0.1 on a
        // 1920-pixel-wide screen becomes 192 pixels.
        delta.x *= Screen.width;
        delta.y *= Screen.height;
    }

    void OnDrag(Vector2 delta)
    { 
        // The parameter hides the field, hence this.delta. The window closes once the touch's
        // total drag on either axis reaches its threshold.
        Vector2 deltaMovement = new Vector2(Mathf.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Mathf.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y); 
        if (deltaMovement.x >= 0 || deltaMovement.y >= 0) { 
            CloseWindow(); 
        } 
    }

    void OnClick()
    {
        CloseWindow();
    }

    public void ClickOnWatchAddButton()
    {
        SoundManager.Instance.PlaySingle("Click");
        // SpeedUpByPercent is the ad callback and does nothing unless the ad reports success.
        UnityAds.AdsManager.Instance.ShowAds("rewardedVideo", SpeedUpByPercent);
    }

    private void SpeedUpByPercent(bool success)
    {
        if (!success)
            return;

        var zoner = pickedUnit as Zoner;

        if (zoner != null)
        {
            StatisticsCollector.AddToAdsStatistic(pickedUnitSid, 1, AdsActionType.SpeedUp);
            // A UnitInfo.Time of 1000 gives 300. With leftTime 500, the left time drops to 200 and
            // finishTime moves 300 earlier. A leftTime of 300 or less finishes the work instead.
            // The float is truncated when applied, so 300.3 removes 300.
            var timeToDeduct = BoostTimePercent * 0.01f * zoner.UnitInfo.Time;
            if (leftTime > timeToDeduct)
            {
                leftTime -= (int)timeToDeduct;
                finishTime -= (int)timeToDeduct;
                zoner.ConfirmedSpeedUpByPercent((int)timeToDeduct);
            }
            else
            {
                ConfirmedSpeedUpByAds();
                CloseWindow();
            }
        }
        else
        {
            Debug.LogError("Picked unit is not a zoner");
        }
    }

    public override void Click()
    {
        SoundManager.Instance.PlaySingle("Click");
        SpeedUp();
    }

    private void SpeedUp()
    {
        // Material 3 pays for the speed-up; without enough, the window closes and the purchase
        // window for material 3 opens.
        if (Stock.instance.GetMaterialCount(3) < speedPriceCount)
        {
            CloseWindow();
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else
        {
			if (speedPriceCount > 1000)
			{
			    WindowManager.instance.helper.OpenConfirmWindow(3, speedPriceCount, ConfirmedSpeedUp);
			} else
			{
			    ConfirmedSpeedUp();
			}
        }
    }

    public void ConfirmedSpeedUp()
    {
        var data = new StatData()
        {
            StatType = StatisticType.objects,
            Controller = pickedUnit.type,
            Action = "speedUp",
            Sid = pickedUnit.sid.ToString()
        };
        // The hint shows the price as a negative change, then the material is taken and the work
        // finished.
        PurchaseTip.InitHint(speedPrice.transform.parent, speedPriceCount * -1);
        Stock.instance.Take(3, speedPriceCount, data);
        pickedUnit.FinishWork();
        // Closing waits half a second, then re-enables the collider on the price label's parent.
        StartCoroutine(DelayedClose());
    }

    public void ConfirmedSpeedUpByAds()
    {
        PurchaseTip.InitHint(speedPrice.transform.parent, speedPriceCount * -1);
        pickedUnit.FinishWork();
        StartCoroutine(DelayedClose());
    }


    IEnumerator DelayedClose()
    {
        yield return new WaitForSeconds(0.5f);
        speedPrice.transform.parent.GetComponent<BoxCollider>().enabled = true;
        CloseWindow();
    }


    public override void RefreshTime()
    {
        // A left time at or below zero is raised to 1, so the running Tick can still close the
        // window on its next step.
        allTime = finishTime - startTime;
        leftTime = finishTime - UnixTime.instance.GetNowTime();
        if (leftTime <= 0)
            leftTime = 1;
        leftTimeLabel.text = TimeConverter.timeToString(leftTime);
        progressBar.fillAmount = 1 - (leftTime / allTime);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);

        Initialization((int)contentParams["startTime"], (int)contentParams["finishTime"],
            (string)contentParams["unitDescription"]);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
        // Paired with the removal in CloseWindow; a handler left on the static event would keep
        // calling a closed window.
        UnixTime.OnServerTimeSync += RefreshTime;
    }

        public override void CloseWindow(bool CascadeClose = false) { 
            base.CloseWindow(CascadeClose); 
            // If the window closes while the opening tween is still scaling it up, the scale is
            // reset to one so the next ScaleFrom grows it to full size.
            if (transform.localScale.x < 1) { 
                transform.localScale = new Vector3(1, 1, 1);
            }
            UnixTime.OnServerTimeSync -= RefreshTime; 
        } 
    }
