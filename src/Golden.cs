/*
 * Runs a repeating reward unit. When a timed production ends, Product generates a treasure from
 * UnitInfo.Shake into refBonus and hangs a BonusItem child above the sprite. A click then pays
 * refBonus into Stock and restarts the timer at now plus UnitInfo.Time. Tick counts productTime
 * down and RefreshTime resyncs it to server time. Unless InfiniteCapacity is set, each collect
 * spends one capacity, and a spent unit gives nothing more and may delete itself.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GameDataModel;

using System.Linq;

public class Golden : Unit, EventDrivenCore.IProduct
{
    public bool needAdditional;

    /// <summary>
    /// Treasure generated by Product and paid out by the next Collect, which then clears it.
    /// </summary>
    private Dictionary<int, int> refBonus = new Dictionary<int, int>();

    /// <summary>
    /// Seconds left until Product; StartWork and RefreshTime set it from crafted minus server time.
    /// </summary>
    private int productTime;

    private int startTime;
    private int finishTime;

    private GoldenData unitInfo;

    public GoldenData UnitInfo
    { get { return unitInfo; } private set { unitInfo = value; } }

    public override void Start()
    {
        base.Start();
        UnitInfo = GameData.GetModel<GoldenDataModel>().GetGolden(sid);
        _unitDataObj = UnitInfo;
        // Capacity 0 is read as unset and filled from the data, which is why spent units store -1
        // instead of 0.
        if (!unitInfo.InfiniteCapacity)
        {
            if (capacity == 0)
            {
                capacity = unitInfo.Capacity;
            }
        }
        // A friend's world only gets the guest bonus. Own units loaded from a save resume their
        // timer from the stored crafted.
        if (WorldManager.instance.IsFriendWorld)
        {
            CreateFriendBonus(UnitInfo.Shake);
        }
        else if (!replace.fromShop)
        { StartWork(0, crafted, "0"); }
    }
    
    /// <summary>
    /// Start unit work, start timer.
    /// </summary>
    /// <param name="upgrade">Upgrade.</param>
    /// <param name="crafted">Crafted.</param>
    /// <param name="fId">F identifier.</param>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        unitState = UnitState.Product;
        Push(EventDrivenCore.PushTriggers.StartProduct);

        int now = UnixTime.instance.GetNowTime();
        int tempProductTime = 0;
        finishTime = crafted;
        // Overdue finish times are clamped to 1 s so the bonus still arrives through Tick.
        // Example: crafted 990 at now 1000 gives -10, stored as 1, and Product runs on the second
        // tick.
        tempProductTime = crafted - now;
        tempProductTime = (tempProductTime <= 0) ? 1 : tempProductTime;

        int productionTime = UnitInfo.Time;
        // startTime and finishTime bound the speed-up window opened by OpenWindow.
        startTime = finishTime - productionTime;
        cantClick = true;

        productTime = tempProductTime;

        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;
    }

    void Tick()
    {
        if (productTime > 0)
        {
            --productTime;
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            Product();
        }
    }

    protected override void Product()
    {
        base.Product();
        unitState = UnitState.NeedCollect;
        Push(EventDrivenCore.PushTriggers.FinishProduct);        

        // The state and trigger are set first. An existing BonusItem child means a reward is
        // already waiting, so no second treasure or item is made.
        if (GetComponentInChildren<BonusItem>() != null) return;
        formulaId[0] = "1";
        string bonusTreasure = UnitInfo.Shake;
        Treasures.instance.Generate(bonusTreasure, needAdditional, ref refBonus, Treasures.TreasureType.SIMPLE);
        GameObject newBonus = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
        newBonus.transform.parent = transform;
        // Item height follows the sprite height and is doubled below 1 unit: 150 px gives 1.5,
        // while 80 px gives 0.8, raised to 1.6.
        float f = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f;

        if (f < 1)
        {
            f = f * 2;
        }

        newBonus.transform.localPosition = new Vector3(0f, f, 0f);
        newBonus.transform.localEulerAngles = Vector3.zero;
        SpriteRenderer[] sr = newBonus.GetComponentsInChildren<SpriteRenderer>();
        // Renderers other than clouds move to the unit's sorting layer and are drawn above it, at
        // the unit's order plus their own plus 3.
        for (int i = 0; i < sr.Length; i++)
        {
            if (!Cloud.CheckCloud(sr[i]))
            {
                sr[i].sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                sr[i].sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + sr[i].sortingOrder + 3;
            }
        }

        // The icon shows material 2 when the treasure holds it, otherwise the first material
        // generated. A material belonging to a collection shows the collection's sprite instead.
        int materialId = 2;
        if (!refBonus.Keys.Contains(2))
        {
            materialId = refBonus.Keys.First();
        }

        int collection = GameData.GetModel<MaterialsDataModel>().GetMaterial(materialId).Collection;
        if (collection != 0)
        {
            newBonus.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection);
        }
        else
        {
            newBonus.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(materialId);
        }
        BonusItem script = newBonus.GetComponent<BonusItem>();
        if (script != null)
        {
            script.SetPos(gameObject);
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    ///  Speeds up current process by given seconds.
    /// </summary>
    /// <param name="boostTime">Boost time.</param>
    public void ConfirmedSpeedUpByPercent(int boostTime)
    {
        // Moves the finish time, stored time and countdown earlier by the same seconds, leaving
        // startTime unchanged, then shows the saved seconds as floating text.
        finishTime -= boostTime;
        crafted -= boostTime;
        productTime -= boostTime;
        upgrade = crafted;
        GenerateHudText(boostTime);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private void GenerateHudText(int boostTime)
    {
        Color textColor = Color.green;
        Vector3 mousePos = InputController.InputPosition;
        // A z of 10 gives ScreenToWorldPoint a depth from the camera; the created text is then
        // moved to the unit's own position.
        mousePos.z = 10;
        var relativeDistance = Camera.main.ScreenToWorldPoint(mousePos) - transform.position;
        Vector3 resultTextPos = relativeDistance;
        GameObject hudText = HUDText.CreateTextUnparent("- " + TimeConverter.timeToCuts(boostTime), GetComponent<SpriteRenderer>().sortingOrder, resultTextPos, transform);
        hudText.transform.position = transform.position;
        HUDText.SetTextParams(hudText, textColor);
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked(UnitInfo.Shake);
            return;
        }
        if (unitState == UnitState.NeedCollect)
        { Collect(false); }
        else 
        { base.Clicked(); }
    }

    public override void AfterPurchase()
    {
        // A bought unit gets its first bonus one second after purchase, without waiting a
        // production cycle.
        InvokeProxy.Invoke(this, Product, 1f);
    }

    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            // Spent limited units open no window. The first such click turns capacity 0 into -1
            // and saves it, so Start will not refill it.
            if (!unitInfo.InfiniteCapacity && capacity <= 0)
            {
                if (capacity == 0)
                {
                    --capacity;
                    WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
                }
                return;
            }
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, finishTime);
        }
    }

    public override void Collect(bool isConstruct)
    {
        // Example: capacity 1 is spent to 0, stored as -1 and saved; with Disappear set, the unit
        // is deleted after 2 s. This last collect still pays out.
        if (!unitInfo.InfiniteCapacity)
        {
            // Capacity at or below zero means the unit is spent: no reward is given and work is not
            // restarted.
            if (capacity > 0)
            {
                --capacity;
                if (capacity == 0) capacity = -1;
                WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
                if (capacity <= 0 && UnitInfo.Disappear)
                {
                    StartCoroutine(DestroyIt());
                }
            }
            else
                return;
        }

        // Pays refBonus into Stock, clears it for the next Product and restarts a full cycle from
        // now.
        GetComponentInChildren<BonusItem>().MakeBonus(refBonus);
        Stock.instance.AddAll(refBonus);
        refBonus.Clear();
        needCollect = false;
        formulaId[0] = "0";
        int now = UnixTime.instance.GetNowTime();
        crafted = now + UnitInfo.Time;
        StartWork(0, crafted, "0");
    }

    void OnDestroy()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

    private IEnumerator DestroyIt()
    {
        yield return new WaitForSeconds(2f);
        replace.FreeAfterDelete();
        replace.DeleteUnit();
    }

    public override void FinishWork()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        Product();
        // Finishing early still makes the bonus, then marks the work as ending now.
        int now = UnixTime.instance.GetNowTime();
        productTime = 0;
        crafted = now;
    }

    protected override void RefreshTime()
    {
        if (WorldManager.instance.IsFriendWorld)
        { return; }
        int now = UnixTime.instance.GetNowTime();
        productTime = crafted - now;
    }

    /// <summary>
    /// These explicit IProduct members push the same triggers that StartWork and Product push.
    /// </summary>
    void EventDrivenCore.IProduct.StartProduct()
    {
        Push(EventDrivenCore.PushTriggers.StartProduct);
    }

    void EventDrivenCore.IProduct.FinishProduct()
    {
        Push(EventDrivenCore.PushTriggers.FinishProduct);
    }

    public override UnitCratedType GetCraftedType()
    {
        return UnitCratedType.Single;
    }
}
