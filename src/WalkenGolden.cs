/*
 * Runs a unit that repeatedly produces a random bonus on a timer, can be collected a limited
 * number of times, and may wander through its Walk component. StartWork sets the deadline from the
 * crafted timestamp and subscribes Tick and RefreshTime. Tick counts down once per timer tick and
 * calls Product at zero, which spawns a BonusItem child holding the rolled treasure. Collect pays
 * out that treasure, restarts work for another UnitInfo.Time and spends one capacity, deleting the
 * unit after the last collect unless the configured capacity is zero. In a friend's world no
 * production runs, and clicks go to the guest handler.
 */
using System.Collections;
using System.Collections.Generic;
using EventDrivenCore;
using GameDataModel;
using UnityEngine;
using Random = UnityEngine.Random;

public class WalkenGolden : Unit, IProduct
{
    /// <summary>
    /// Remaining ticks until production ends. RefreshTime keeps it in step with crafted minus the
    /// current time.
    /// </summary>
    private int productTime;
    private int startTime;
    private int finishTime;

    private Walk walk;
    public bool canWalk;

    /// <summary>
    /// True when the configured capacity is zero; in that case Collect never decrements capacity or
    /// deletes the unit.
    /// </summary>
    private bool capacityZero;

    /// <summary>
    /// Treasure rolled by Product and paid out by Collect; its keys are used as material ids.
    /// </summary>
    private Dictionary<int, int> refBonus = new Dictionary<int, int>();

    private WalkGoldenData unitInfo;

    public WalkGoldenData UnitInfo
    {
        get { return unitInfo; }
        private set { unitInfo = value; }
    }

    public override void Start()
    {
        base.Start();
        walk = GetComponent<Walk>();
        if (walk != null)
        {
            // Wandering is centred on the cell where the unit was placed.
            walk.walkCenter = replace.positionInGrid;
        }

        UnitInfo = GameData.GetModel<WalkGoldenDataModel>().GetWalkGolden(sid);
        _unitDataObj = UnitInfo;

        // In the owner's world, a unit that does not come from the shop resumes production from
        // its saved crafted time.
        if (!WorldManager.instance.IsFriendWorld)
        {
            if (!replace.fromShop)
            {
                StartWork(0, crafted, "0");
            }
        }
        else
        {
            CreateFriendBonus(UnitInfo.Shake);
        }

        if (canWalk)
        {
            StartCoroutine(StartWalk());
        }

        if (replace.fromShop)
        {
            capacity = UnitInfo.Capacity;
        }
        
        capacityZero = UnitInfo.Capacity == 0;
    }

    /// <summary>
    /// The countdown ends on the tick where productTime is already 0, so production fires one tick
    /// after reaching zero. Both handlers are then unsubscribed.
    /// </summary>
    private void Tick()
    {
        if (productTime > 0) productTime--;
        else
        {
            Product();
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
        }
    }

    public override bool OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
        return true;
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked(UnitInfo.Shake);
            return;
        }

        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        else
        {
            base.Clicked();
        }
    }

    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, finishTime);
        }
    }

    /// <summary>
    /// Subtracts the boost from the deadline, the crafted timestamp and the countdown, and copies
    /// crafted into upgrade. It then shows the saved time above the tap point and sends the updated
    /// unit to WorldManager.
    /// </summary>
    public void ConfirmedSpeedUpByPercent(int boostTime)
    {
        // Shortening crafted and the tick countdown moves the production deadline earlier.
        finishTime -= boostTime;
        crafted -= boostTime;
        productTime -= boostTime;
        upgrade = crafted;

        GenerateHudText(boostTime);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private void GenerateHudText(int boostTime)
    {
        var textColor = Color.green;
        var position = InputController.InputPosition;
        position.z = 10f;
        var worldPosition = Camera.main.ScreenToWorldPoint(position) - transform.position;

        var hudPosition = worldPosition;
        var hudPrefab = HUDText.CreateTextUnparent("- " + TimeConverter.timeToCuts(boostTime),
            GetComponent<SpriteRenderer>().sortingOrder, hudPosition, transform);

        hudPrefab.transform.position = transform.position;
        HUDText.SetTextParams(hudPrefab, textColor, 0.04f);
    }

    /// <summary>
    /// Every 10 to 15 seconds, starts a random walk if the unit is not stopped, not already walking
    /// and not from the shop. It then starts itself again as a new coroutine, so the loop never
    /// ends on its own.
    /// </summary>
    public IEnumerator StartWalk()
    {
        var rndTime = Random.Range(10f, 15f);
        yield return new WaitForSeconds(rndTime);
        if (walk != null && !walk.walkStoped && !walk.IsWalked && !replace.fromShop)
        {
            walk.StartWalk();
        }

        StartCoroutine(StartWalk());
    }

    /// <summary>
    /// Example: now 1000, crafted 1060 and UnitInfo.Time 120 give productTime 60, finishTime 1060
    /// and startTime 940. A crafted time already in the past gives productTime 1.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        unitState = UnitState.Product;
        ((IProduct) this).StartProduct();

        var timeNow = UnixTime.instance.GetNowTime();
        var needTime = 0;
        finishTime = crafted;
        needTime = crafted - timeNow;
        if (needTime <= 0) needTime = 1;
        var makeTime = UnitInfo.Time;
        startTime = finishTime - makeTime;

        cantClick = true;
        productTime = needTime;
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;
    }

    protected override void Product()
    {
        base.Product();

        unitState = UnitState.NeedCollect;
        ((IProduct) this).FinishProduct();

        // An existing BonusItem child means a bonus is already waiting, so no second one is
        // rolled.
        if (GetComponentInChildren<BonusItem>() != null)
            return;

        formulaId[0] = "1";
        var bonus = UnitInfo.Shake;
        Treasures.instance.Generate(bonus, false, ref refBonus, Treasures.TreasureType.SIMPLE);
        // Places the bonus at 90% of the sprite's height, scaled by 0.01; a 200-pixel-high sprite
        // puts it 1.8 units up.
        var height = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.9f;
        var go = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(0, height, 0);
        go.transform.localEulerAngles = Vector3.zero;
        var spritesRens = go.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite in spritesRens)
        {
            if (Cloud.CheckCloud(sprite)) continue;
            sprite.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            // Each child's order becomes the unit's order plus the child's own order plus 2, which
            // draws it above the unit.
            sprite.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + sprite.sortingOrder + 2;
        }

        // The sprite comes from the last key in refBonus. A material with a non-zero Collection
        // shows the collection's sprite instead.
        var id = 0;
        foreach (var i in refBonus)
            id = i.Key;
        var collection = GameData.GetModel<MaterialsDataModel>().GetMaterial(id).Collection;
        if (collection != 0)
        {
            go.GetComponent<SpriteRenderer>().sprite =
                SpriteManager.instance.GetSprite(GameData.GetModel<MaterialsDataModel>().GetMaterial(id).Collection);
        }
        else
        {
            go.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(id);
        }

        var item = go.GetComponent<BonusItem>();
        if (item != null)
        {
            item.SetPos(gameObject);
        }
    }

    /// <summary>
    /// Forces production to finish at once, unsubscribing first so that Tick cannot call Product
    /// again.
    /// </summary>
    public override void FinishWork()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;

        Product();

        var timeNow = UnixTime.instance.GetNowTime();
        productTime = 0;
        crafted = timeNow;
    }

    /// <summary>
    /// Recomputes the countdown after a server time sync; skipped in a friend's world.
    /// </summary>
    protected override void RefreshTime()
    {
        if (WorldManager.instance.IsFriendWorld) return;

        var timeNow = UnixTime.instance.GetNowTime();
        productTime = crafted - timeNow;
    }

    public override void AfterPurchase()
    {
        InvokeProxy.Invoke(this, Product, 1f);
    }

    public override void Collect(bool isConstruct)
    {
        GetComponentInChildren<BonusItem>().MakeBonus(refBonus);

        Stock.instance.AddAll(refBonus);
        refBonus.Clear();
        formulaId[0] = "0";
        var timeNow = UnixTime.instance.GetNowTime();
        crafted = timeNow + UnitInfo.Time;
        StartWork(0, crafted, "0");
        // Capacity counts the remaining collects: at 3 it drops to 2. At 1 the unit is
        // unsubscribed from the timers and deleted, after the new work has already been started.
        if (!capacityZero)
        {
            if (capacity > 1)
            {
                capacity--;
            }
            else
            {
                UnixTime.OnServerTimeSync -= RefreshTime;
                Timer.OnTick -= Tick;
                replace.FreeAfterDelete();
                replace.DeleteUnit();
                if (WorldManager.instance.IsTreasureIslandWorld)
                {
                    replace.unitIsland.CheckTreasureResource(replace.id);
                }
            }
        }
    }

    void IProduct.StartProduct()
    {
        Push(PushTriggers.StartProduct);
    }

    void IProduct.FinishProduct()
    {
        Push(PushTriggers.FinishProduct);
    }
}
