/*
 * Drives a multi-stage building through three modes: construction, an upgrade window, and a golden
 * mode that produces treasure on a timer. Start loads the building's data by sid. Outside friend
 * worlds, SetState then picks the mode from unitLevel and capacity, and golden mode starts a
 * production cycle at once. StartWork routes to either an upgrade or a production countdown.
 * Timer_OnTick counts that countdown down and calls Product. Collect hands out the result and, in
 * golden mode, starts the next cycle, so production repeats after every collection.
 */
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using GameDataModel;
using UnityEngine;

public class BFloors : Unit
{
    /// <summary>
    /// The mode decides what OpenWindow shows and what Collect does; it is held only in memory and
    /// set by SetState on Start and by later transitions.
    /// </summary>
    private enum BFloorsState
    {
        Construct,
        Window,
        Golden
    }

    private Animator animator;
    private BFloorsWindow window;
    private BFloorsState bFloorsState;
    private BFloorsData unitInfo;
    /// <summary>
    /// startTime and finishTime are absolute times from UnixTime, passed to the helper's speed
    /// window in golden mode.
    /// </summary>
    private int startTime;
    private int finishTime;
    /// <summary>
    /// Remaining countdown in timer ticks, decremented by Timer_OnTick.
    /// </summary>
    private int productTime;
    /// <summary>
    /// Passed to treasure generation in Product; after CollectProduction adds its contents to the
    /// stock it is cleared, so the next cycle starts empty.
    /// </summary>
    private Dictionary<int, int> refBonus = new Dictionary<int, int>();

    /// <summary>
    /// Built once unitLevel reaches openProductLevel, which is the number of construction stages:
    /// with three stages, levels 0 to 2 are under construction and level 3 is built.
    /// </summary>
    private bool IsBuilded
    {
        get { return unitLevel >= openProductLevel; }
    }

    public override void Start()
    {
        base.Start();
        InitializationData();
        // Friend worlds skip SetState, so the mode stays at its default, Construct, and no
        // production starts there.
        if (!WorldManager.instance.IsFriendWorld)
        {
            SetState();
        }
    }

    private void InitializationData()
    {
        unitInfo = GameData.GetModel<BFloorsDataModel>().GetData(sid);
        maxLevel = unitInfo.Devel.Obj.Count;
        openProductLevel = maxLevel;
        animator = GetComponent<Animator>();
        animator.SetInteger("Stage", unitLevel);
    }

    private void SetState()
    {
        if (!IsBuilded)
        {
            bFloorsState = BFloorsState.Construct;
            CreateNotification(type);
        }
        else if (IsBuilded && capacity < unitInfo.BFloorsLevels.BFloorsLevelsList[unitInfo.BFloorsLevels.BFloorsLevelsList.Count - 1].cCount)
        {
            bFloorsState = BFloorsState.Window;
        }
        else
        {
            bFloorsState = BFloorsState.Golden;
            // The stored crafted value becomes the finish time, so a cycle whose time has already
            // passed is clamped to a one-tick countdown in StartProduct.
            StartWork(0, crafted, "0");
        }
    }

    public override bool OnHelp(object param)
    {
        return base.OnHelp(param);
    }

    public override void Clicked()
    {
        base.Clicked();
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked (string.Empty);
            return;
        }
        if (unitState == UnitState.NeedCollect)
        {
            // Collect ignores its argument and chooses its branch by bFloorsState.
            Collect(IsBuilded);
        }
    }


    public override void OpenWindow()
    {
        if (!IsBuilded)
        {
            Hashtable @params = new Hashtable();
            @params.Add("data", unitInfo.Devel);
            WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, @params);
        }
        else if (IsBuilded && bFloorsState == BFloorsState.Window)
        {
            Hashtable @params = new Hashtable();
            @params.Add("sid", unitInfo.Sid);
            @params.Add("bFloorsUnit", this);
            WindowManager.instance.AddWindowToQueue(WindowUtility.bFloorsWindow, WindowPriority.Normal, @params);
        }
        else if (IsBuilded && bFloorsState == BFloorsState.Golden)
        {
            // Passes the current cycle's start and finish times to the helper's speed window.
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, finishTime);
        }
    }

    public override void StartWork(int upgrade, int crafted, string fid)
    {
        base.StartWork(upgrade, crafted, fid);
        // Anything not yet built, or still in Construct mode, takes the upgrade path; everything
        // else starts production.
        if (!IsBuilded || bFloorsState == BFloorsState.Construct)
        {
            StartUpgrade();
        }
        else
        {
            StartProduct();
        }
    }

    private void StartUpgrade()
    {
        unitState = UnitState.Upgrade;
        // upgrade is the unit's own member, since this method has no parameter; a nonzero value
        // shows a confirmation notification and hides the regular one.
        if (upgrade != 0)
        {
            CreateConfirmUpgradeNotification();
            HideNotification();
        }

        FinishWork();
    }

    private void StartProduct()
    {
        unitState = UnitState.Product;
        var nowTime = UnixTime.instance.GetNowTime();
        var currentTime = 0;
        finishTime = crafted;
        // Remaining time until crafted, clamped to at least 1: crafted 1000 and now 940 give 60,
        // while now 1010 gives 1.
        currentTime = crafted - nowTime;
        if (currentTime <= 0)
        {
            currentTime = 1;
        }

        var productionTime = unitInfo.Time;
        // Start is derived from the configured production time: finish 1000 and Time 300 give
        // start 700.
        startTime = finishTime - productionTime;
        cantClick = true;
        productTime = currentTime;
        Timer.OnTick += Timer_OnTick;
    }

    private void Timer_OnTick()
    {
        // A destroyed building drops its tick handler and does nothing more.
        if (this == null)
        {
            Timer.OnTick -= Timer_OnTick;
            return;
        }
        // Product runs on the tick after productTime reaches zero, so a countdown of 60 produces
        // on the 61st tick; the handler removes itself at that point.
        if (productTime > 0)
        {
            productTime--;
        }
        else
        {
            Timer.OnTick -= Timer_OnTick;
            Product();
        }
    }

    protected override void Upgrade()
    {
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        // Each upgrade raises the level and the animator stage together, then waits for
        // collection.
        ++unitLevel;
        animator.SetInteger("Stage", unitLevel);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    protected override void Product()
    {
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        GenerateAndInstantiateTreasure(unitInfo.Treasure, refBonus);
    }

    public override void Collect(bool isConstruct)
    {
        if (bFloorsState == BFloorsState.Golden)
        {
            CollectProduction();
        }
        else if (bFloorsState == BFloorsState.Construct)
        {
            CollectUpgrade();
        }

        // The world record is updated after every collect, including in Window mode, where neither
        // branch runs.
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private void CollectUpgrade()
    {
        HideNotification();
        // Before the last construction level a fresh notification is shown; after it the building
        // moves to Window mode.
        if (!IsBuilded)
        {
            CreateNotification(type);
        }
        else
        {
            bFloorsState = BFloorsState.Window;
        }
    }

    private void CollectProduction()
    {
        // Both the bonus effect and the stock update read refBonus, so it is cleared only after
        // both.
        GetComponentInChildren<BonusItem>().MakeBonus(refBonus);
        Stock.instance.AddAll(refBonus);
        refBonus.Clear();
        QuestManager.instance.CheckAction(type, "storage", sid, 1, 0.5f);
        var nowTime = UnixTime.instance.GetNowTime();
        // The next cycle finishes a full Time after now; StartWork then takes the production
        // branch because the mode is still Golden.
        crafted = nowTime + unitInfo.Time;
        StartWork(0, crafted, "0");
    }

    public void TransformBFloorsToGolden()
    {
        // Produces at once, so the first golden reward is ready to collect; switching the mode
        // afterwards routes the next Collect through CollectProduction.
        Product();
        bFloorsState = BFloorsState.Golden;
    }

    public void UpdateUnit()
    {
        // Syncs the animator with unitLevel and reports both improve and upgrade actions to
        // quests.
        animator.SetInteger("Stage", unitLevel);
        QuestManager.instance.CheckAction(type, "improve", sid, 1, 0);
        QuestManager.instance.CheckAction(type, "upgrade", sid, 1, 0);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }
}
