/*
 * Runs a building with two stages, a window stage and a golden stage. While unitLevel is within
 * the configured level list it opens HFloorsWindow; above that it produces in cycles. StartWork
 * calls StartProduct, which counts productTime down on Timer ticks. Product fills refBonus with
 * treasure and sets NeedCollect, and collecting pays refBonus into stock and starts the next cycle
 * at now plus the configured Time. In a friend's world no state is set up and clicks go to the
 * guest handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EventDrivenCore;
using UnityEngine;

public class HFloors : Unit
{
    Animator animator;
    HFloorsWindow window;
    GameDataModel.HFloorsData unitInfo;//информация из файла
    enum HFloorsState { Window, Golden }
    HFloorsState hFloorsState;
     /// <summary>
     /// startTime and finishTime give the cycle range shown in the speed window.
     /// </summary>
     int startTime;
     int finishTime;
    /// <summary>
    /// Ticks left before Product runs.
    /// </summary>
    int productTime;
    /// <summary>
    /// Filled by GenerateAndInstantiateTreasure in Product and emptied after it is paid out on
    /// collect.
    /// </summary>
    Dictionary<int, int> refBonus = new Dictionary<int, int>();

    public override void Start()
    {
        base.Start();
        InitializationData();
        if (!WorldManager.instance.IsFriendWorld)
            SetState();
    }
    /// <summary>
    /// Loads the configuration for this sid, shows the animator stage for the current level and
    /// keeps one reference to the shared window.
    /// </summary>
    private void InitializationData()
    {
        unitInfo = GameData.GetModel<GameDataModel.HFloorsDataModel>().GetData(sid);
        openProductLevel = maxLevel;
        animator = GetComponent<Animator>();
        animator.SetInteger("Stage", unitLevel);
        window = WindowManager.instance.GetWindow("HFloorsWindow").GetComponent<HFloorsWindow>();
    }
    /// <summary>
    /// Example: with 3 configured levels, unitLevel 3 stays in the window stage and 4 becomes
    /// golden, resuming production from the saved crafted.
    /// </summary>
    private void SetState()
    {
        if (unitLevel <= unitInfo.HFloorsLevels.HFloorsLevelsList.Count)
            hFloorsState = HFloorsState.Window;
        else
        {
            hFloorsState = HFloorsState.Golden;
            StartWork(0, crafted, "0");
        }
    }

    public override bool OnHelp(object param)
    {
        return base.OnHelp(param);
    }
    
    /// <summary>
    /// In the main world the base click runs first; in any other world except a friend's, only
    /// collection happens.
    /// </summary>
    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked(string.Empty);
            return;
        }
        if (WorldManager.instance.IsMainWorld)
            base.Clicked();

        if (unitState == UnitState.NeedCollect)
            Collect(true);
    }
    public override void OpenWindow()
    {
        if (hFloorsState == HFloorsState.Window)
        {
            var param = new Hashtable();
            param.Add("sid", unitInfo.Sid);
            param.Add("unit", this);
            WindowManager.instance.AddWindowToQueue(WindowUtility.hFloorsWindow, WindowPriority.Low, param);
        }           
        else
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, finishTime);
    }
    public override void StartWork(int upgrade, int crafted, string fid)
    {
        base.StartWork(upgrade, crafted, fid);
        StartProduct();
    }
    /// <summary>
    /// Sets the Upgrade state, shows and then hides the upgrade notification when upgrade is
    /// nonzero, and finishes at once.
    /// </summary>
    private void StartUpgrade()
    {
        unitState = UnitState.Upgrade;
        if (upgrade != 0)
        {
            CreateConfirmUpgradeNotification();
            HideNotification();
        }
        FinishWork();
    }
    /// <summary>
    /// Remaining time is clamped to at least 1, so an overdue cycle still produces through the tick
    /// handler. Example: crafted 500 and now 520 give productTime 1, which reaches 0 on one tick
    /// and produces on the next. Clicks are blocked while producing.
    /// </summary>
    private void StartProduct()
    {
        unitState = UnitState.Product;
        var currentTime = UnixTime.instance.GetNowTime();
        var time = 0;
        finishTime = crafted;
        time = crafted - currentTime;
        if (time <= 0)
            time = 1;
        var unitTime = unitInfo.Time;
        startTime = finishTime - unitTime;
        cantClick = true;
        productTime = time;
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
        if (productTime > 0)
            productTime--;
        else
        {
            Timer.OnTick -= Timer_OnTick;          
            Product();
        }
    }

    /// <summary>
    /// Refreshes the top panel and generates the treasure into refBonus.
    /// </summary>
    protected override void Product()
    {
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        GenerateAndInstantiateTreasure(unitInfo.Treasure, refBonus);       
    }

    public override void Collect(bool isConstruct = false)
    {
        CollectProduction();
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Shows the bonus, adds it to stock, clears it, reports to quests and starts a new cycle of
    /// unitInfo.Time.
    /// </summary>
    void CollectProduction()
    {
        GetComponentInChildren<BonusItem>().MakeBonus(refBonus);
        Stock.instance.AddAll(refBonus);
        refBonus.Clear();
        QuestManager.instance.CheckAction(type, "storage", sid, 1, 0.5f);
        int currentTime = UnixTime.instance.GetNowTime();
        crafted = currentTime + unitInfo.Time;
        this.StartWork(0, crafted, "0");
    }

    //нужно при переходе от дерева таймера к окну
    public void TransformHFloorsToGolden()
    {
        // Produces immediately so the new golden stage has a reward waiting, then raises the level
        // and saves.
        Product();
        unitLevel++;
        UpdateUnit();
        hFloorsState = HFloorsState.Golden;
    }

    /// <summary>
    /// Applies the level to the animator stage, reports the upgrade and saves the unit.
    /// </summary>
    public void UpdateUnit()
    {
        animator.SetInteger("Stage", unitLevel);
        QuestManager.instance.CheckAction(type, "upgrade", sid, 1, 0f);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }
}
