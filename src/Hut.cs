/*
 * Runs a hut that is first built level by level and then improved stage by stage, each new stage
 * adding a worker. Start reads its data by sid, sets the built threshold to the number of
 * construction levels, and restores a pending construction step when formulaId[0] is "0".
 * StartWork and Upgrade mark a step as waiting for confirmation, and Collect applies it. Collect
 * raises unitLevel and, on the last level, performs the first improvement. Once the hut is built,
 * OpenWindow shows the worker feed window, whose improvement requests come back through
 * ImproveHut.
 */
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using GameDataModel;
using UnityEngine;

public class Hut : Unit
{
    private Animator _animator;
    private HutData _unitInfo;

    public bool IsBuilded
    {
        get { return unitLevel >= openProductLevel; }
    }

    /// <summary>
    /// The improvement stage is stored in the unit's capacity field.
    /// </summary>
    public int Stage
    {
        get { return capacity; }
        private set { capacity = value; }
    }

    public override void Start()
    {
        base.Start();
        _unitInfo = GameData.GetModel<HutDataModel>().GetHut(sid);
        _animator = GetComponent<Animator>();
        _animator.SetInteger("Level", unitLevel);
        openProductLevel = _unitInfo.Devel.Obj.Count;
        if (!replace.fromShop)
        {
            if (IsBuilded)
            {
                if (WorldManager.instance.IsFriendWorld)
                {
                    // In a friend's world, a built hut offers a bonus from its treasure to the
                    // guest.
                    CreateFriendBonus(_unitInfo.Treasure);
                }
            }
            else
            {
                CreateNotification(string.Empty);
            }
        }
        else
        {
            // Huts placed from the shop start with no state and no notification here.
            unitState = UnitState.None;
        }

        // A formula id of "0" marks a construction step already started, so Upgrade puts the hut
        // back into waiting-for-confirmation.
        if (formulaId[0] == "0")
        {
            Upgrade();
        }
    }

    public override void AfterPurchase()
    {
        // Pans the camera to the hut's x and two units below its parent's y over two seconds.
        iTween.MoveTo(Camera.main.gameObject,
            iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2f, "time", 2f));
        if (!IsBuilded)
        {
            CreateNotification(string.Empty);
        }

        // Clicking right after purchase either collects a pending step or falls through to
        // base.Clicked.
        Clicked();
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked (_unitInfo.Treasure);
            return;
        }
        // base.Clicked runs only when there is nothing to collect.
        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        else
        {
            base.Clicked();
        }
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        // Only the "0" formula starts a construction step; any other id only updates the world
        // record.
        if (fId == "0")
        {
            formulaId[0] = fId;
            Upgrade();
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    protected override void Upgrade()
    {
        unitState = UnitState.NeedCollect;
        HideNotification();
        CreateBasicNotification(PrefabsManager.instance.constructConfirm);
    }

    public override void Collect(bool isConstruct)
    {
        ParticleManager.instance.GenerateConstructParticle(transform);
        // Clearing formulaId ends the pending step that Start and StartWork key on.
        formulaId.Clear();
        unitLevel++;
        _animator.SetInteger("Level", unitLevel);
        // The reward is looked up for the level just reached.
        ConstructConfirm.GetReward(gameObject, _unitInfo.Devel, unitLevel);
        unitState = UnitState.None;
        if (!IsBuilded)
        {
            CreateNotification(string.Empty);
        }
        else
        {
            HideNotification();
            // Finishing the last construction level immediately grants an improvement stage and
            // its worker.
            ImproveHut();
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    public override void OpenWindow()
    {
        if (IsBuilded)
        {
            var contentParams = new Hashtable
            {
                {"unit", this},
            };
            WindowManager.instance.AddWindowToQueue(WindowUtility.workerFeedWindow,
                WindowPriority.Low, contentParams);
            return;
        }
        
        OpenConstructWindow();
    }

    public void OpenConstructWindow()
    {
        Hashtable @params = new Hashtable();
        @params.Add("data", _unitInfo.Devel);
        WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, @params);
    }

    public override bool OnHelp(object param)
    {
        iTween.MoveTo(Camera.main.gameObject,
            iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2f, "time", 2f));
        RaycastThrow.Instance.pickedUnit = gameObject;
        Clicked();
        return true;
    }

    public override void DeleteUnit()
    {
        base.DeleteUnit();
        // A step still waiting for confirmation is collected after the base deletion, so its level
        // and reward are still applied.
        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
    }
    
    public void ImproveHut(System.Action<Unit> callback = null)
    {
        if (!IsBuilded)
        {
            DebugLogger.Error(this, "Hut is not builded yet! Can't improve not finished hut!", LogColor.red);
            return;
        }

        // Improvement succeeds only below the stage count: with 4 stages, stages 0 to 3 advance
        // and stage 4 logs an error.
        if (Stage < GetStagesCount())
        {
            Stage++;
            GameServicesManager.instance.ReportAchievementProgress(AchievementType.HutLevel, "increase");
            QuestManager.instance.CheckAction(type, "improve", sid, 1, 0);
            // The optional callback is handed on to worker creation.
            CreateNewWorker(callback);
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
        else
        {
            DebugLogger.Error(this,
                "Can't improve because it's last stage! Current stage: " + Stage + ", last stage: " +
                GetStagesCount());
        }
    }

    private void CreateNewWorker(System.Action<Unit> callback = null)
    {
        // The new worker is placed at an offset of (5, 10) from the hut's grid position.
        Vector2 newWorkerPosition = new Vector2(replace.positionInGrid.x + 5, replace.positionInGrid.y + 10);
        Workers.WorkersController.CreateNewWorker(7, newWorkerPosition, callback);
    }

    public Dictionary<int, int> GetImproveRequire()
    {
        return _unitInfo.GetImproveRequire(Stage);
    }

    public int GetStagesCount()
    {
        return _unitInfo.GetStagesCount();
    }

    public void CreateRandomPoints(int workersCount)
    {
        // The local path grid is built once from the hut's footprint and grid position; later
        // calls only generate new random positions on it.
        if (!LocalPathGrid.IsInitialized)
        {
            LocalPathGrid.CreateGrid(Area.AreaToVector2(lengthXwidth), replace.positionInGrid);
        }

        LocalPathGrid.CreateRandomPositionsOnGrid(workersCount);
    }
}
