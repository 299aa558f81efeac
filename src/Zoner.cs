/*
 * Drives a zone-opening building through two phases. While unitLevel is below the number of Devel
 * stages, the building is under construction: each upgrade runs on a countdown, then waits to be
 * collected, and collection raises the level and grants that stage's reward. Once built, it opens
 * its island zone and can start random walks. When canGenerateTreasure is set, it also loops
 * treasure production: the countdown ends by rolling bonusData and spawning a bonus item, and
 * collecting adds the treasure to Stock and restarts the timer. The upgrade and crafted fields
 * hold finish timestamps, which RefreshTime uses to resync the tick count on server time sync.
 */
using System.Collections;
using System.Collections.Generic;
using SaveManagerNamespace;
using System.Linq;
using UnityEngine;

using System;

public class Zoner : Unit {
    /// <summary>
    /// Sids that get special notification handling: the bear uses the "hungry" notification shifted
    /// aside, and the bridge tilts its notification.
    /// </summary>
    public const int ZONER_BEAR = 121;
    public const int ZONER_BRIDGE = 122;

    /// <summary>
    /// isWalkZoner enables periodic walks and keeps the collider on once the zoner is built.
    /// canGenerateTreasure gates production. deleteZoner removes a zoner that is already built at
    /// Start.
    /// </summary>
    [SerializeField] private bool isWalkZoner;
    [SerializeField] private bool canGenerateTreasure;
    [SerializeField] private bool deleteZoner;

    SpriteRenderer spriteRenderer;

    int _workTime;
    int _startTime;
    int _finishTime;
    /// <summary>
    /// Sprite rect height in pixels, used to place the construction prefab above the sprite.
    /// </summary>
    float _spriteHeight;

    Animator _animator;
    GameDataModel.ZonerData _unitInfo;
    Walk walk;

    /// <summary>
    /// Treasure rolled by CreateBonusData; its keys are looked up as material sids when the bonus
    /// icon is chosen.
    /// </summary>
    Dictionary<int,int> bonusData;

    private string NotificationName {
        get {
            if (sid == ZONER_BEAR) {
                return "hungry";
            }
            else {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Start sets openProductLevel to the count of Devel stages. With three stages, levels 0 to 2
    /// are under construction and level 3 counts as built.
    /// </summary>
    public bool IsBuilded {
        get {
            return unitLevel >= openProductLevel; 
        }
    }

    public GameDataModel.ZonerData UnitInfo {
        get {
            return _unitInfo;
        }
        private set {
            _unitInfo = value;
        }
    }

    public override void Start() {
        base.Start();

        // SetWalk must run first because it fetches the Animator used a few lines below.
        SetWalk();

        spriteRenderer = GetComponent<SpriteRenderer>();
        _spriteHeight = spriteRenderer.sprite.rect.height;
        UnitInfo = GameData.GetModel<GameDataModel.ZonerDataModel>().GetZoner(sid);

        _animator.SetInteger("Level", unitLevel);

        replace.oldSortingLayerName = spriteRenderer.sortingLayerName;

        openProductLevel = UnitInfo.Devel.Obj.Count;

        // Units placed straight from the shop skip restoring saved work and the construction
        // notification here.
        if (!replace.fromShop) {
            if (WorldManager.instance.IsFriendWorld) {
                if (IsBuilded) {
                    CreateBonusData();
                }
            }
            else {
                // Saved work resumes only after every unit has loaded, through
                // StartWorkOnAllUnitsLoad.
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }

            if (!IsBuilded) {
                CreateNotification (NotificationName);
            }

        }

        if (isWalkZoner) {
            StartCoroutine(StartWalk());
        }


        if (!isWalkZoner && IsBuilded) {
            gameObject.GetComponent<CapsuleCollider>().enabled = false;
        }

        // A zoner flagged deleteZoner that is already built removes itself from the grid on load.
        if (IsBuilded && deleteZoner) {
           DeleteUnitAfterAnim();
        }
    }

    void SetWalk() {
        _animator = GetComponent<Animator>();
        walk = GetComponent<Walk>();

        if (walk != null) {
            walk.walkCenter = replace.positionInGrid;
        }
    }

    /// <summary>
    /// An empty formula id means there is no saved work, and in that case the handler stays
    /// subscribed.
    /// </summary>
    void StartWorkOnAllUnitsLoad() {
        if (string.IsNullOrEmpty(formulaId[0])) {
            return;
        }

        StartWork(upgrade, crafted, formulaId[0]);
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    public override void AfterPurchase() {
        // Pans the camera over two seconds to the zoner's x and to two units below its parent's y,
        // then treats the purchase as a click.
        iTween.MoveTo(Camera.main.gameObject,iTween.Hash("x",transform.position.x,"y",transform.parent.transform.position.y-2f,"time",2f));
        Clicked();

        if (IsBuilded) {
            return;
        }

        CreateNotification (NotificationName);
        // LazySampleUpdate repositions the new notification if the sprite changes size shortly
        // after placement.
        StartCoroutine(LazySampleUpdate());
    }

    public override void Clicked() {
        if (!isWalkZoner && IsBuilded) {
            gameObject.GetComponent<CapsuleCollider>().enabled = false;
        }

        if (WorldManager.instance.IsFriendWorld) {
            return;
        }

        if (unitState == UnitState.NeedCollect) {
            Collect(false);
        }
        else {
            base.Clicked();
        }
    }

    /// <summary>
    /// Moves every deadline forward by boostTime seconds and keeps upgrade equal to crafted. With
    /// crafted 5000 and a 600 s boost, both become 4400 and 600 fewer seconds remain.
    /// </summary>
    public void ConfirmedSpeedUpByPercent(int boostTime) {
        _workTime -= boostTime;
        _finishTime -= boostTime;
        crafted -= boostTime;
        upgrade = crafted;

        GenerateHudText(boostTime);

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    void GenerateHudText(int boostTime) {
        Color spriteColor = Color.green;

        Vector3 inputPosition = InputController.InputPosition;
        // ScreenToWorldPoint needs a depth, and 10 is used as the distance from the camera.
        inputPosition.z = 10;

        Vector3 localMousePosition = Camera.main.ScreenToWorldPoint(inputPosition) - transform.position;

        var localPosition = localMousePosition;

        string text = "- " + TimeConverter.timeToCuts(boostTime);

        // The text is created relative to the input point, then moved onto the zoner's own
        // position.
        GameObject hudButton = HUDText.CreateTextUnparent(text, GetComponent<SpriteRenderer>().sortingOrder, localPosition, transform,true);
        hudButton.transform.position = this.transform.position;
        HUDText.SetTextParams(hudButton, spriteColor, 0.04f);
    }

    public override void OpenWindow() {
        // Running work opens the speed-up window with its start and finish times. An idle unbuilt
        // zoner opens the construction window for its Devel data, and an idle built one opens
        // nothing.
        switch (unitState) {
            case UnitState.Product:
                WindowManager.instance.helper.OpenSpeedWindow(_startTime,_finishTime );
                break;
            case UnitState.Upgrade:
                WindowManager.instance.helper.OpenSpeedWindow(_startTime,_finishTime );
                break;
            default:
                if (IsBuilded) {
                    return;
                }

                RaycastThrow.Instance.pickedUnit = this.gameObject;
                Hashtable param = new Hashtable();
                param.Add("data", UnitInfo.Devel);
                WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, param);
                break;
        }
    }

    /// <summary>
    /// Formula id "0" means construction: a zero upgrade time means there is nothing to resume, so
    /// the save update is skipped. Any other id starts production. Both branches read the upgrade
    /// and crafted fields, not these parameters.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId) {
        base.StartWork(upgrade, crafted, fId);

        if (fId == "0") {
            if (upgrade != 0) {
                StartUpgrade();
            }
            else {
                return;
            }
        }
        else {
            StartProduct();
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Counts down one unit per timer tick. FinishWork runs on the first tick that finds nothing
    /// left, including negative values set by RefreshTime.
    /// </summary>
    void Tick() {
        if (_workTime > 0) {
            _workTime--;
        }
        else {
            FinishWork();
        }
    }

    /// <summary>
    /// Recomputes the remaining time from the stored finish time after a server time sync, so the
    /// tick count follows the synced clock.
    /// </summary>
    protected override void RefreshTime() {
        if (WorldManager.instance.IsFriendWorld) {
            return;
        }

        _workTime = _finishTime - UnixTime.instance.GetNowTime();
    }

    void StartProduct() {
      
        // Zoners without treasure stay idle after they are built.
        if (!canGenerateTreasure) {
            return;
        }

        unitState = UnitState.Product;

        _finishTime = crafted;
        // crafted is the finish timestamp. With crafted 10000 and Time 600 the cycle started at
        // 9400, and at a current time of 9700 it has 300 left.
        _startTime = _finishTime - UnitInfo.Time;
        _workTime = _finishTime - UnixTime.instance.GetNowTime();

        UnixTime.OnServerTimeSync += RefreshTime;

        SubscribeTimer(true, Tick);
    }

    void StartUpgrade() {
        unitState = UnitState.Upgrade;

        _finishTime = upgrade;
        _workTime = upgrade - UnixTime.instance.GetNowTime();

        // An upgrade already past due is clamped to 0 and finished at the end of this method. A
        // still-running one refreshes the top panel when its stage data has key 8.
        if (_workTime <= 0) {
            _workTime = 0;
        }
        else if(UnitInfo.Devel.Obj[unitLevel].Keys.Contains(8)) {
            TopPanelBridge.UIPanel.Refresh();
        }

        try {
            // The start is placed one second before the finish.
            _startTime = _finishTime - 1;
        }
        catch(Exception exc) {
            Debug.LogException(exc);
        }
        // The construction prefab sits at 90% of the sprite height at 0.01 units per pixel, so a
        // 200 px sprite puts it 1.8 units up. It receives the remaining time, and the notification
        // is hidden.
        if (upgrade != 0) {
            GameObject myPrefab = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity);
            myPrefab.transform.parent = transform;

            float offset = (_spriteHeight * 0.01f) * 0.9f;

            myPrefab.transform.localPosition = new Vector3(0, offset, 0);
            myPrefab.transform.localEulerAngles = Vector3.zero;

            ConstructConfirm constructConfirm = myPrefab.GetComponent<ConstructConfirm>();
            constructConfirm.Initialization(_workTime);
            HideNotification();
            formulaId[0] = "0";

            constructConfirm.SetPos(this.gameObject);
        }
        
        // Both subscriptions are made before the early finish below, so FinishWork has them to
        // remove.
        UnixTime.OnServerTimeSync += RefreshTime;

        SubscribeTimer(true, Tick);

        if (_workTime == 0) {
            FinishWork();
        }
    }

    /// <summary>
    /// Leaves the state at NeedCollect, so the next click collects the finished stage.
    /// </summary>
    void OnEndUpgrade() {
        SoundManager.Instance.PlaySingle("FinishBuilding");

        UnixTime.OnServerTimeSync -= RefreshTime;

        SubscribeTimer(false, Tick);

        TopPanelBridge.UIPanel.Refresh();

        unitState = UnitState.NeedCollect;
    }

    void OnEndProduct() {
        UnixTime.OnServerTimeSync -= RefreshTime;

        SubscribeTimer(false, Tick);

        TopPanelBridge.UIPanel.Refresh();

        unitState = UnitState.NeedCollect;

        // Clears both timestamps, then rolls the treasure that collection will hand out and shows
        // it as a bonus item.
        crafted = 0;
        upgrade = 0;

        CreateBonusData();
        InstantiateBonusItem();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    void CreateBonusData() {
        // The Shake id takes priority, with Treasure as the fallback when Shake is empty.
        // bonusData is replaced with a fresh dictionary on each roll.
        string shake = UnitInfo.Shake;
        if (string.IsNullOrEmpty(shake)) {
            shake = UnitInfo.Treasure;
        }
        bonusData = new Dictionary<int, int>();
        Treasures.instance.Generate(shake, false,ref bonusData, Treasures.TreasureType.SIMPLE);
    }

    void InstantiateBonusItem() {
        GameObject myPrefab = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
        myPrefab.transform.parent = transform;

        // Places the item one unit up per 100 sprite pixels, doubled when under one unit, so 80 px
        // gives 1.6 units and 150 px gives 1.5.
        float offset = (GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f);
        if (offset < 1) {
            offset *= 2;
        }

        myPrefab.transform.localPosition = new Vector3(0, offset, 0);
        myPrefab.transform.localEulerAngles = Vector3.zero;

        SpriteRenderer[] renderers = myPrefab.GetComponentsInChildren<SpriteRenderer>();
        // Renderers for which Cloud.CheckCloud is false move to the zoner's layer and draw at the
        // zoner's order plus their own order plus 3.
        foreach (var r in renderers) {
            if (!Cloud.CheckCloud(r)) {
                r.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                r.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + r.sortingOrder + 3;
            }
        }

        // The icon uses material 2 when it was rolled and otherwise the first key, so bonusData
        // needs at least one key here. A nonzero Collection on that material selects the
        // collection sprite instead.
        int sid = 2;
        if (!bonusData.Keys.Contains(2)) {
            sid = bonusData.Keys.First();
        }
        int collection = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid).Collection;
        if (collection != 0) {
            myPrefab.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection);
        }
        else {
            myPrefab.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid);
        }
        BonusItem bonusItem = myPrefab.GetComponent<BonusItem>();
        if (bonusItem != null) {
            bonusItem.SetPos(this.gameObject);
        }


    }

    /// <summary>
    /// Unbuilt zoners collect a construction stage and built ones collect treasure; the world is
    /// saved either way.
    /// </summary>
    public override void Collect(bool isConstruct) {
        if (IsBuilded) {
            CollectProduction();
        }
        else {
            CollectUpgrade();
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Checks every 0.1 s for about one second whether the sprite height has changed, and
    /// repositions the notification once when it has.
    /// </summary>
    IEnumerator LazySampleUpdate() {
        int maxTicksCount = 10;
        SpriteRenderer buildingSprite = this.GetComponent<SpriteRenderer>();
        float firstSpriteHeight = _spriteHeight;
        while (maxTicksCount > 0) {
            yield return new WaitForSeconds(0.1f);
            maxTicksCount--;
            _spriteHeight = buildingSprite.sprite.rect.height;
            if (firstSpriteHeight != _spriteHeight) {
                NotificationSample notif = this.GetComponentInChildren<NotificationSample>();
                if (notif) {
                    notif.SetPos(this.gameObject);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Raises the level before fetching the reward, so the reward and the animator use the new
    /// level. Reaching the last stage starts the first production cycle, due Time seconds from now,
    /// and opens the island zone.
    /// </summary>
    void CollectUpgrade() {
        ParticleManager.instance.GenerateConstructParticle(transform);

        unitState = UnitState.None;
        upgrade = 0;
        crafted = 0;
        unitLevel++;

        ConstructConfirm.GetReward(gameObject, UnitInfo.Devel, unitLevel);
        Destroy(GetComponentInChildren<ConstructConfirm>().gameObject);

        _animator.SetInteger("Level", unitLevel);

        if (!IsBuilded) {
            CreateNotification(NotificationName);
            formulaId[0] = "0";
        }
        else {
            HideNotification();

            int collectTime = UnitInfo.Time;
            int finishTiem = collectTime + UnixTime.instance.GetNowTime();

            formulaId[0] = "1";
            StartWork(0, finishTiem, "1");

            OpenZone();
            if (isWalkZoner) {
                StartCoroutine(StartWalk());
            }
        }
    }

    /// <summary>
    /// Waits 10 to 15 s, starts a walk if possible, then starts itself again, so the cycle repeats
    /// while the object's coroutines keep running. Unbuilt zoners exit at once.
    /// </summary>
    public IEnumerator StartWalk() {
        if (!IsBuilded) {
            yield break;
        }

        float rndTime = UnityEngine.Random.Range(10f, 15f);
        yield return new WaitForSeconds(rndTime);

        if (walk != null && !walk.IsWalked && !replace.fromShop) {
            walk.StartWalk();
        }

        StartCoroutine(StartWalk());
    }

    /// <summary>
    /// Hands the current bonusData to the bonus item and to Stock, then starts the next cycle Time
    /// seconds from now.
    /// </summary>
    void CollectProduction() {
        QuestManager.instance.CheckAction(type, "storage", sid, 1, 0.5f);
        GetComponentInChildren<BonusItem>().MakeBonus(bonusData);
        Stock.instance.AddAll(bonusData);
        int collectTime = UnitInfo.Time;
        int finishTiem = collectTime + UnixTime.instance.GetNowTime();

        StartWork(0, finishTiem, "1");
    }

    /// <summary>
    /// An upgrade records the current time as upgrade and tells any construction prefab that it is
    /// complete; production ends through OnEndProduct. The timers are unsubscribed in every state.
    /// </summary>
    public override void FinishWork() {
        switch (unitState) {
            case UnitState.Upgrade:
                OnEndUpgrade();
                upgrade = UnixTime.instance.GetNowTime();
                if (GetComponentInChildren<ConstructConfirm>()) {
                    GetComponentInChildren<ConstructConfirm>().CompleteProduct();
                }
                break;
            case UnitState.Product:
                OnEndProduct();
                break;
        }

        UnixTime.OnServerTimeSync -= RefreshTime;
        SubscribeTimer(false, Tick);
    }


    public override void CreateNotification(string notificationName = "")
    {
        // The argument is ignored in favour of NotificationName.
        base.CreateNotification(NotificationName);
        NotificationSample notificationSample = GetComponentInChildren<NotificationSample>();
        if (notificationSample == null)
        {
            return;
        }

        // These adjustments are applied after the base creates the notification, changing its
        // default placement.
        if (sid == ZONER_BRIDGE) {
            notificationSample.transform.localRotation = Quaternion.Euler(-20, 0, 0);
        }

        if (sid == ZONER_BEAR) {
            notificationSample.transform.localPosition = new Vector3(0.3f, notificationSample.transform.localPosition.y - 0.6f, 0);
        }
    }

    void OpenZone() {
        Island replaceUnitIsland = replace.unitIsland;
        replaceUnitIsland.OpenIslandZone(UnitInfo.ZoneSid,true );
    }

    /// <summary>
    /// Always reports the help as handled; the actual work runs 0.2 s later in MoveToZoner.
    /// </summary>
    public override bool OnHelp(object param) {
        StartCoroutine(MoveToZoner());
        return true;
    }

    /// <summary>
    /// If collection is pending, the cloud is released first; then the unit is picked and clicked.
    /// </summary>
    IEnumerator MoveToZoner () {
        yield return new WaitForSeconds(0.2f);
        if (needCollect) {
            GetComponentInChildren<Cloud>().MouseUp();
        }
        base.OnHelp(null);
        RaycastThrow.Instance.pickedUnit = this.gameObject;
        Clicked();

    }

    /// <summary>
    /// Behaves like Clicked but does not turn off the collider.
    /// </summary>
    public void Click () {
        if (WorldManager.instance.IsFriendWorld) {
            return;
        }

        if (unitState == UnitState.NeedCollect) {
            Collect(false);
        }
        else {
            base.Clicked();
        }
    }

    void DeleteUnitAfterAnim() {
        replace.FreeAfterDelete();
        replace.DeleteUnit();
    }

    /// <summary>
    /// Collects any pending result before unsubscribing the timers and disabling this component.
    /// </summary>
    public override void DeleteUnit() {
        base.DeleteUnit();

        if (unitState == UnitState.NeedCollect) {
            Collect(false);
        }

        UnixTime.OnServerTimeSync -= RefreshTime;

        SubscribeTimer(false, Tick);

        enabled = false;
    }
}
