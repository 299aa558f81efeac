/*
 * Shows the remaining growth time of a picked field tile and offers fertilizer sid 259 in three
 * ways: buying a pack for material 3, locating it with Search, or showing a feeding hand.
 * OpenWindow passes start and finish times to Initialization. Initialization sets the button,
 * progress bar, plant icon, stock count and labels, and starts a one-second Tick that closes the
 * window at zero. Stock updates refresh the fertilizer count and server time syncs recompute the
 * left time. CloseWindow removes both handlers.
 */
using System.Collections;
using UnityEngine;

public class SpeedWindowField : Window
{
    public GameObject buyButton;
    public UILabel craftName;
    public UILabel leftTimeLabel;
    public UILabel buyPriceLabel;
    public UILabel buyLabel;
    public UILabel storageLabel;
    public UILabel fertilizeOnStockCount;
    public UILabel fertilizeLabel;
    public UISprite fertilizeBackground;

    public BoxCollider fertilizeButtonCollider; 
    public UIButton fertilizeButton;

    public UISprite progressBar;
    public UI2DSprite plantIcon; 
    /// <summary>
    /// Drag threshold as fractions of the screen; Start turns it into pixels.
    /// </summary>
    public Vector2 delta;

    private int startTime;
    private int finishTime;
    private int leftTime;
    private float allTime;
    private FieldTile pickedUnit;
    private int pickedUnitSid;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Price in material 3 for one pack; inOnePackCount is the number of sid 259 units in a pack.
    /// </summary>
    private readonly int buyFertilizePrice = 5;
    private readonly int inOnePackCount = 10;
    /// <summary>
    /// Set to true when a purchase goes ahead in ClickBuy; nothing in this class reads or clears
    /// it.
    /// </summary>
    public bool IsClickedBuy { get; set; }

    void Initialization(int startTime, int finishTime)
    {
        // The as cast gives null when the picked unit is not a FieldTile.
        pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>() as FieldTile;
        pickedUnitSid = pickedUnit.sid;

        this.startTime = startTime;
        this.finishTime = finishTime;

        // The crafted item's title is set only while the tile has work time.
        if (pickedUnit.workTime > 0)
        {
            craftName.text = Lang.GetTitle(pickedUnit.outSid);
        }

        RefreshFertilizeButton();
        // SetProgressBar must run before SetLocales, which prints the leftTime that SetProgressBar
        // computes.
        SetProgressBar();
        SetPlantIcon();
        RefreshFertilizeCount();
        SetLocales();

        StartCoroutine("Tick");
    }

    private void RefreshFertilizeButton()
    {
        // The button turns yellow when CheckMaterial(259) passes and grey otherwise; YELLOW_BUTTON
        // and GRAY_BUTTON come from the base class.
        if (Stock.instance.CheckMaterial(259))
        {
            fertilizeBackground.spriteName = YELLOW_BUTTON;
            fertilizeButton.normalSprite = YELLOW_BUTTON;
        }
        else
        {
            fertilizeBackground.spriteName = GRAY_BUTTON;
            fertilizeButton.normalSprite = GRAY_BUTTON;
        }
    }

    private void SetProgressBar()
    {
        allTime = finishTime - startTime;
        int now = UnixTime.instance.GetNowTime();
        leftTime = finishTime - now;
        // Start 0, finish 1200 and now 900 give leftTime 300 and a fill of 0.75.
        progressBar.fillAmount = 1 - (leftTime / allTime);
    }

    private void RefreshFertilizeCount()
    {
        // Called on each stock update. The shown count comes from Stock.MANURE while the check
        // uses 259; a failed check shows a red 0.
        if (Stock.instance.CheckMaterial(259))
        {
            fertilizeOnStockCount.color = Color.white;
            fertilizeOnStockCount.text = Stock.instance.GetMaterialCount(Stock.MANURE).ToString();
        }
        else
        {
            fertilizeOnStockCount.color = Color.red;
            fertilizeOnStockCount.text = "0";
        }
    }

    private void SetPlantIcon()
    {
        // The first formulaId entry is parsed as a sprite id; int.Parse throws FormatException on
        // non-numeric text.
        plantIcon.sprite2D = SpriteManager.instance.GetSprite(int.Parse(pickedUnit.formulaId[0]));
        SpriteManager.MakeSpritePerfect(plantIcon, 94, 94);
    }

    private void SetLocales()
    {
        // With a pack of 10, the label ends in " +10".
        buyLabel.text = Lang.localeDictionary["flash:1382952379751"] + " +" + inOnePackCount;
        buyPriceLabel.text = buyFertilizePrice.ToString();
        fertilizeLabel.text = Lang.localeDictionary["flash:1480444982650"];
        leftTimeLabel.text = TimeConverter.timeToString(leftTime);
        storageLabel.text = Lang.localeDictionary["flash:1507732533541"];
    }

    IEnumerator Tick()
    {
        // Raised to 1 so the loop runs at least once and a tile that has already finished closes
        // the window after one second.
        if(leftTime < 1)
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
        delta.x *= Screen.width;
        delta.y *= Screen.height;
    }

    void OnDrag(Vector2 delta)
    {
        // The parameter hides the field, hence this.delta; a total drag that reaches the threshold
        // on either axis closes the window.
        Vector2 deltaMovement = new Vector2(Mathf.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Mathf.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);
        if (deltaMovement.x >= 0 || deltaMovement.y >= 0)
        {
            CloseWindow();
        }
    }

    void OnClick()
    {
        CloseWindow();
    }

    public void PunchButton()
    {
        iTween.PunchScale(buyButton, iTween.Hash("y", 0.2f, "x", 0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
    }

    public void ClickBuy()
    {
        // Without 5 of material 3, the window closes and the purchase window for material 3 opens.
        if (Stock.instance.GetMaterialCount(3) < buyFertilizePrice)
        {
            CloseWindow();
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else
        {
            IsClickedBuy = true;
            if (buyFertilizePrice > 1000)
            {
                WindowManager.instance.helper.OpenConfirmWindow(3, buyFertilizePrice, ConfirmedBuy);
            }
            else
            {
                ConfirmedBuy();
            }
        }
        // Runs on both branches, so after a purchase the fertilizer button reflects the new stock.
        RefreshFertilizeButton();
    }

    void ConfirmedBuy()
    {
        var data = new StatData()
        {
            StatType = StatisticType.objects,
            Controller = pickedUnit.type,
            Action = "speedUp",
            Sid = pickedUnit.sid.ToString()
        };

        // Takes 5 of material 3 and shows the spend as -5, then AddToStock adds a pack of 10 of
        // sid 259 with a flying icon.
        Stock.instance.Take(3, buyFertilizePrice, data);
        PurchaseTip.InitHint(buyButton.transform, buyFertilizePrice * -1);
        AddToStock();
    }

    void AddToStock()
    {
        Stock.instance.Add(259, inOnePackCount);
        MakeFly(259, buyButton.transform);
    }

    void MakeFly(int rewardId, Transform parentTrans)
    {
        var count = 1;
        Vector3 scal = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        for (int i = 0; i < count; i++)
        {
            GameObject clone = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
            clone.transform.position = parentTrans.position;
            clone.transform.localScale = scal;
            // Random.Range with ints excludes the upper bound, so it yields -1, 0 or 1; mapping 0
            // to 1 makes 1 twice as likely as -1.
            int dir = Random.Range(-1, 2);
            if (dir == 0)
                dir = 1;
            clone.GetComponent<CollectedItem>().sid = rewardId;
            clone.GetComponent<CollectedItem>().achievement = true;
            NGUITools.SetActive(clone.GetComponent<CollectedItem>().shine, true);
            // The coroutine runs on the clone's CollectedItem, so it belongs to the clone rather
            // than to this window.
            clone.GetComponent<CollectedItem>().StartCoroutine(clone.GetComponent<CollectedItem>().boom(true, Vector3.zero, 2.5f, dir));
            OverDepthItems.instance.LastObjectSpawned(clone);
        }
    }       

    public void CreateHand()
    {
        // Shows a feeding hand on this tile for sid 259.
        pickedUnit.CreateHand(pickedUnit, 259, Hand.HandStates.Feed);
    }

    public override void RefreshTime()
    {
        allTime = finishTime - startTime;
        leftTime = finishTime - UnixTime.instance.GetNowTime();
        // A left time at or below zero becomes 1, so the running Tick closes the window on its
        // next step.
        if (leftTime <= 0)
            leftTime = 1;
        leftTimeLabel.text = TimeConverter.timeToString(leftTime);
        progressBar.fillAmount = 1 - (leftTime / allTime);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        Initialization((int)contentParams["startTime"], (int)contentParams["finishTime"]);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
        // CloseWindow removes both handlers, so each opening must be matched by a close.
        Stock.OnStockUpdate += RefreshFertilizeCount;
        UnixTime.OnServerTimeSync += RefreshTime;
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // Resets a scale left partial by an interrupted opening tween, so the next ScaleFrom grows
        // to full size.
        if (transform.localScale.x < 1)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        Stock.OnStockUpdate -= RefreshFertilizeCount;
        UnixTime.OnServerTimeSync -= RefreshTime;
    }

    public void Search()
    {
        SoundManager.Instance.PlaySingle("Click");
        Others.FindUtil.Find(259);
    }
}
