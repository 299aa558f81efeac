/*
 * Runs a map building that is built and upgraded level by level and, from the level where it
 * starts crafting, produces items from a queue of formula ids. unitState and a set of timestamps
 * drive it: StartWork or StartWorkOnAllUnitsLoad begins either an upgrade (formula id "0") or a
 * craft, Tick counts workTime down, and Upgrade or Product then moves the building to NeedCollect.
 * Collect pays out the construction reward or the finished crafts and removes them from the queue.
 * Product starts the next queued formula, timed from the moment the previous one finished. Server
 * time syncs, FinishWork and TakeAwayProductLeftTime all adjust the same timers, and the Tick and
 * time-sync subscriptions last only while work is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using Workers;
using UnityEngine;
using SearchUnit;
using LitJson;

public class Building : Unit, EventDrivenCore.IProduct {

#region common fields

    /// <summary>
    /// The instantiated sample marker that shows the item being crafted; UpdateMaterialSample
    /// positions it and LazySampleUpdate checks it before repositioning.
    /// </summary>
    private GameObject _material;
    public bool ADskip = true;
    public ParticleSystem specialEffect;

    [HideInInspector]
    public int lastCrafted;

    private MaterialSampleQueue materialSampleQueue;
    public Vector3 materialSamplePosition;
    /// <summary>
    /// Index of the formula now crafting, which is also the count of finished formulas waiting in
    /// formulaId for Collect.
    /// </summary>
    private int currentQueueNumber;

    /// <summary>
    /// Time left on the current upgrade or craft, lowered by one on each timer tick and recomputed
    /// from finishTime on server time sync.
    /// </summary>
    public int workTime;
    /// <summary>
    /// Start and end timestamps of the running job, used by the speed window and by RefreshTime.
    /// </summary>
    private int startTime, finishTime;
    /// <summary>
    /// Pixel height of the building sprite's rect, used to place the construction effect and the
    /// sample marker above the sprite.
    /// </summary>
    private float _spriteHeight;

    /// <summary>
    /// One-shot flag set by help_cor when the help request comes from a quest reward; OpenWindow
    /// reads it to make the button shine and then clears it.
    /// </summary>
    private bool helpFromQuest = false;

    private Animator animator;
    private BuildingData _unitInfo;

    public int currentlySelectedFid = -1;
    public bool isKitchen;
    private List<TechnoController> workers = new List<TechnoController>();

#endregion

#region event and delegates

    /// <summary>
    /// In the shown code, only FinishWork raises this event, after a craft has been finished early.
    /// </summary>
    public event buildingDelegate OnProduct;
    public delegate void buildingDelegate();

#endregion

    public override void Start() {
        base.Start();

        _spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;
        UnitsManager.instance.AddBuilding();
        // This data row supplies the level tables (Devel), the treasure for friend visits and the
        // ADskip flag.
        _unitInfo = GameData.GetModel<BuildingDataModels>().GetBuilding(this.sid);

        animator = GetComponent<Animator>();
        helpFromQuest = false;

        GetComponent<Replace>().oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;

        // Only the first key of the craft table is read, and it becomes the level from which the
        // building produces items.
        foreach (int buildingLvlUpOpenProduct in _unitInfo.Devel.Craft.Keys) {
            this.openProductLevel = buildingLvlUpOpenProduct;
            break;
        }

        if (!this.replace.fromShop) {
            if (WorldManager.instance.IsFriendWorld && this.unitLevel >= this.openProductLevel) {
                CreateFriendBonus(_unitInfo.Treasure);
            } else {
                unitState = UnitState.None;
                // Saved formulas mean a job was running when the world was saved, so it resumes
                // only once every unit has loaded.
                if (formulaId.Count > 0) {
                    lastCrafted = crafted;
                    UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
                } else if (unitLevel < openProductLevel) {
                    CreateNotification(this.type);
                    UpdateSamplePosition();
                }
            }
        } else {
            unitState = UnitState.None;
        }
            
        // The max level is the number of entries in the level object table.
        maxLevel = _unitInfo.Devel.Obj.Count;
        this.ADskip = this._unitInfo.ADskip;
        this.animator.SetInteger("Level", unitLevel);

        //запускаем аниматор mastera ruki на зданиях во время их работы
        if (workTime > 0) {
            this.animator.ResetTrigger("Ready");
            this.animator.SetTrigger("Product");
        }
    }

    /// <summary>
    /// Runs once: it unsubscribes itself first and then resumes the saved job. A first formula of
    /// "0" means an upgrade. A craft is started two seconds later through Invoke, which needs the
    /// method name to match StartProduct.
    /// </summary>
    void StartWorkOnAllUnitsLoad() {
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
        Timer.OnTick += Tick;
        if (this.formulaId[0] == "0") {
            StartUpgrade();
        } else {
            Invoke("StartProduct", 2.0f);
        }
        UnixTime.OnServerTimeSync += RefreshTime;
    }

#region ForotherUnitsInterface

	/// <summary>
	/// Always reports the help as handled. If the building's grid is not open yet, it only moves to
	/// the zone instead of running the help coroutine.
	/// </summary>
	public override bool OnHelp(object param) {
	    if (!IsThisGridIsOpen()) {
            MoveToZoner();
	        return true;
	    }
        StartCoroutine(help_cor(param));
        return true;
	}

    public override void AfterPurchase() {
        // During the teaching phase the base purchase handling is skipped, but the start level and
        // the notification are still applied.
        if (!WorldManager.instance.IsTeachPhase) {
            base.AfterPurchase();
        }
        // A purchased building never starts below the start level from its data. For example,
        // Start 1 on a level-0 unit raises it to level 1.
        int startLevel = _unitInfo.Start;
        if (startLevel > unitLevel) {
            unitLevel = startLevel;
        }
        if (unitLevel < openProductLevel) {
            CreateNotification(this.type);
            UpdateSamplePosition();
        }
    }

	public override void Clicked() {
		Click();
	}

    //метод для клика, используется в обучении 
	public void Click() {
		// In a friend's world a click only hands out the guest treasure and never opens windows or
		// collects.
		if( WorldManager.instance.IsFriendWorld ) {
			GuestClicked(_unitInfo.Treasure);
			return;
		}

        //если юнит в состоянии сбора, то собираем
        if (unitState == UnitState.NeedCollect) {
            Collect(false);
        } else {
            base.Clicked();
        }
    }

#endregion

#region logic

//окно при клике по юниту

	public override void OpenWindow() {
		// Picks the window from the state: a running upgrade shows the speed window, a building at
		// or above the production level shows the production window, and a lower level shows the
		// construction requirements.
		var table = new Hashtable();
        //если юнит в состоянии улучшения, то открываем окно улучшения
        if (unitState == UnitState.Upgrade) {
            WindowManager.instance.helper.OpenSpeedWindow(startTime, finishTime);
        } else if (unitLevel >= openProductLevel) {
            //если юнит достиг уровня, с которого он производит вещи, то открываем окно юнита
            bool needButtonShine = false;
            if (helpFromQuest) {
                needButtonShine = true;
            } else {
                needButtonShine = false;
            }
            helpFromQuest = false;

            table.Add("needButtonShine", needButtonShine);
            WindowManager.instance.AddWindowToQueue(WindowUtility.productionWindow, WindowPriority.Normal, table);
        } else {
            //если юнит ещё не дошел до этого уровня, то показываем окно с требуемыми для постройки вещами
            table.Add("data", _unitInfo.Devel);
            WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, table);
        }
	}

    //метод для того, чтобы запустить строительство или производство в игре (первичный запуск), 
    //загружает данные из метода Load
    public override void StartWork(int upgrade, int crafted, string fId) {
		// Decides by fId and the current queue. "0" starts an upgrade. An empty queue, or a single
		// empty or "0" entry, starts crafting at once and subscribes to the timers. Any other case
		// only appends fId, and the running chain reaches it later through Product.
		WorldManager.instance.UpdateUnit( replace.unitIsland.name, this );
		if (fId == "0") {
			this.upgrade = upgrade;
			this.crafted = crafted;
		 	this.lastCrafted = this.crafted;
			this.formulaId[0] = "0";
			StartUpgrade();
		    UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
		} else if (formulaId.Count == 0) {
			this.upgrade = upgrade;
			this.crafted = crafted;
		 	this.lastCrafted = this.crafted;
			formulaId.Add(fId);
			StartProduct();
		    UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
		}
		else if (formulaId.Count == 1 && (formulaId[0] == string.Empty || formulaId[0] == "0")) {
			this.upgrade = upgrade;
			this.crafted = crafted;
		 	this.lastCrafted = this.crafted;
			this.formulaId[0] = fId;
			this.currentQueueNumber = 0;
			StartProduct();
		    UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
		}
		else {
			formulaId.Add(fId);
		}
	}

    //метод открывает в здании дополнительные слоты для производства предмета
	public void OpenProductSlot() {
		// A capacity of 0 counts as one slot, so the first call gives 2. Any other value just goes
		// up by one, for example 3 to 4.
		if (this.capacity == 0) {this.capacity = 1;}
		this.capacity++;
	}

    /// <summary>
    /// Waits one frame, collects anything finished, and then clicks the building so its window
    /// opens. The quest-reward flag and the window help follow after that.
    /// </summary>
    private IEnumerator help_cor(object param) {
        yield return null;
        //если юнит в состоянии сбора, то собираем его
        if (unitState == UnitState.NeedCollect) {
            Collect(false);
        }
        Clicked();
        OnHelpParameter hp = param as OnHelpParameter;
        JsonData incomeData = hp.jsonData;
        if (incomeData.Keys.Contains("event") && incomeData["event"].ToString() == "reward") {
            helpFromQuest = true;
        } else {
            helpFromQuest = false;
        }

        // Level 0 means the building is not built yet, so construction help is shown instead of
        // production help.
        if (unitLevel > 0) {
            UnitWindowHelp.Instance.WindowHelpSub(hp.jsonData, UnitWindowHelp.WindowType.ProductionWindow);
        } else {
            UnitWindowHelp.Instance.WindowHelpSub(null, UnitWindowHelp.WindowType.ConstructionWindow);
        }
    }

    //метод, который захватывает производственные входы и требует рабочего для производства (напр. сыровар)
    private void StartProduct() {
        ((EventDrivenCore.IProduct)this).StartProduct();
        // A building that still holds uncollected crafts stays in NeedCollect so that a click
        // still collects them.
        if (unitState != UnitState.NeedCollect) {
            unitState = UnitState.Product;
        }
        var crafting = GameData.GetModel<CraftingDataModels>().GetCrafting(Int32.Parse(formulaId[currentQueueNumber]));

        var amount = crafting.Time;
        // The craft ends one formula duration after lastCrafted. For example, lastCrafted 1000,
        // Time 300 and now 1100 give finishTime 1300 and workTime 200.
        finishTime = lastCrafted + amount;
        workTime = finishTime - UnixTime.instance.GetNowTime();

        //если время создания предмета ещё осталось, то у юнита есть слоты с рабочими, они подсвечиваются и блокируются для выбора других юнитов
        if (workTime <= 0) {
            workTime = 0;
        } else {
            if (this.specialEffect != null) {
                var emission = specialEffect.emission;
                emission.enabled = true;
            }

            var materialsDict = crafting.Items;
            // The count stored under key 7 of the recipe's items is used as the number of workers
            // to attach, and the building is marked static while they work.
            if (materialsDict != null && materialsDict.Count > 0 && materialsDict.Keys.Contains(7)) {
                int countWorkers = materialsDict[7];
                replace.isStatic = true;
                this.AttachWorkers(countWorkers);
            }
        }

        TopPanelBridge.UIPanel.Refresh();

        amount = crafting.Time;
        // This equals lastCrafted and is the start shown in the timer windows.
        this.startTime = finishTime - amount;
        //запускаем аниматор mastera ruki на зданиях во время их работы
        animator.ResetTrigger("Ready");
        animator.SetTrigger("Product");
        //Материал, который создаётся сейчас показывается в слоте сверху юнита
        if (materialSampleQueue == null) {
            _material = GameObject.Instantiate(PrefabsManager.instance.materialSampleQueue);
            this.materialSampleQueue = _material.GetComponent<MaterialSampleQueue>();
            materialSampleQueue.Create(this, formulaId[currentQueueNumber], workTime);
            this.UpdateMaterialSample();
        } else {
            materialSampleQueue.Add(formulaId[currentQueueNumber], workTime);
        }

        // A craft that already finished, for example while the game was offline, completes right
        // away. Product then starts the next one, so several elapsed crafts are caught up one
        // after another.
        if (workTime <= 0) {
            this.Product();
        }
    }

    private void AttachWorkers(int count) {
        // If the controller returns null, no grid, crafting or animation is started, and workers
        // stays null for DetachWorkers to skip.
        this.workers = WorkersController.instance.AttachWorkers(count, replace.id);
        if (workers == null) {
            return;
        }
        this.CheckGridInitialization();
        WorkersController.instance.StartCrafting(this, workers);
        this.StartWorkAnimationCycle();
    }

    /// <summary>
    /// Passes itself as the callback, so every finished cycle starts a new one with fresh random
    /// positions until the workers are detached.
    /// </summary>
    private void StartWorkAnimationCycle() {
        LocalPathGrid.CreateRandomPositionsOnGrid(workers.Count);
        WorkersController.instance.StartWorkAnimationCycle(workers, StartWorkAnimationCycle);
    }

    public void DetachWorkers() {
        this.CheckGridInitialization();
        if (workers != null) {
            // The list is cleared after the detach call, so a second DetachWorkers releases
            // nothing.
            WorkersController.instance.DetachWorkers(workers, replace.id);
            workers.Clear();
        }
        LocalPathGrid.Clear();
    }

    private void CheckGridInitialization() {
        if (!LocalPathGrid.IsInitialized) {
            // The grid is built from the building's footprint and grid position the first time
            // workers need it.
            LocalPathGrid.CreateGrid(Area.AreaToVector2(lengthXwidth), replace.positionInGrid);
        }
    }

    private void StartUpgrade() {
        unitState = UnitState.Upgrade;
        // For upgrades the upgrade field holds the finish timestamp, not a duration.
        finishTime = upgrade;
        
        workTime = upgrade -  UnixTime.instance.GetNowTime(); 
        if (workTime <= 0) {
            workTime = 0;
        } else {
            if (_unitInfo.Devel.Obj[unitLevel].Keys.Contains(8)) {
				TopPanelBridge.UIPanel.Refresh();
            }
        }
        if (_unitInfo.Devel.Req.Count > 0) {
            // Start is the finish time minus this level's required time. Without any requirement
            // rows it is set to 1.
            startTime = finishTime - _unitInfo.Devel.Req[unitLevel].t;
        } else {
            startTime = 1;
        }

        if (upgrade != 0) {
            GameObject _effect = GameObject.Instantiate(PrefabsManager.instance.constructConfirm);
            _effect.transform.parent = this.transform;
            // For example, a 200-pixel sprite gives 200 × 0.01 × 0.90 = 1.8 as the effect's local
            // height.
            float height = _spriteHeight * 0.01f * 0.90f;
            _effect.transform.localPosition = new Vector3(0, height, 0);
            _effect.transform.localEulerAngles = Vector3.zero;
            var rendArr = _effect.GetComponentsInChildren<SpriteRenderer>();
            foreach (var rend in rendArr) {
                if (!Cloud.CheckCloud(rend)) {
                    // Each renderer except cloud ones is drawn above the building, keeping its own
                    // order offset plus 2.
                    rend.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + rend.sortingOrder + 2;
                }
            }
            _effect.GetComponent<ConstructConfirm>().Initialization(workTime);
        }

        HideNotification();

        // An upgrade that has already run out is completed at once through FinishWork.
        if (workTime == 0) {
            FinishWork();
        }
    }

    void Tick() {
        // Only the countdown happens here. The transition runs on the first tick after workTime
        // reaches 0, and NeedCollect uses a nonzero upgrade field to choose between the upgrade
        // and the craft path.
        if (workTime > 0) {
            workTime--;
        } else {
            switch (unitState) {
                case UnitState.Upgrade:
                {
                    Upgrade();
                    break;
                }
                case UnitState.Product:
                {
                    Product();
                    break;
                }
                case UnitState.NeedCollect:
                {
                    if (upgrade != 0) {
                        Upgrade();
                    } else {
                        Product();
                    }
                    break;
                }
            }
        }
    }

    protected override void RefreshTime() {
        if (WorldManager.instance.IsFriendWorld) {
            return;
        }
        if (unitState == UnitState.None) {
            return;
        }
        // Recomputes the countdown from the stored finish time, so drift between local ticks and
        // server time is corrected.
        workTime = finishTime - UnixTime.instance.GetNowTime();

        if (unitState == UnitState.Product && this.materialSampleQueue != null) {
            materialSampleQueue.RefreshTime(workTime);
        }
    }

    //метод вызывается, когда апгрейд закончен 
    protected override void Upgrade() {
        base.Upgrade();
        TopPanelBridge.UIPanel.Refresh();
        // The upgrade field stays nonzero, which makes the next Collect take the
        // construction-reward path.
        unitState = UnitState.NeedCollect;

        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

    protected override void Product() {
        if (this.specialEffect != null) {
            var emission = specialEffect.emission;
            emission.enabled = false;
        }

        TopPanelBridge.UIPanel.Refresh();
        this.DetachWorkers();
        // currentQueueNumber moves to the next queue slot, and Collect pays out every formula below
        // currentQueueNumber.
        currentQueueNumber++;
        // The next queued craft is timed from this finish time, not from the current time.
        lastCrafted = finishTime;
        unitState = UnitState.NeedCollect;
        ((EventDrivenCore.IProduct) this).FinishProduct();
        // Once the queue is used up, the building returns to non-static, the timers are
        // unsubscribed and the idle animation starts.
        if (formulaId.Count > currentQueueNumber) {
            StartProduct();
        } else {
            replace.isStatic = false;
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;

            //выключаем аниматор работы и включаем аниматор бездействия
            animator.ResetTrigger("Product");
            animator.SetTrigger("Ready");
        }
    }

    //метод собирает подарок из здания в инвентарь
    public override void Collect(bool isConstruct = false) {
        //для коллекта вещей из построенного здания
        if (upgrade != 0) {
            // The construction path runs only while the upgrade field is nonzero. It levels the
            // unit up, pays out the reward for the level just finished and clears the "0" upgrade
            // marker from formulaId.
            ParticleManager.instance.GenerateConstructParticle(transform);
            unitLevel++;
            if (unitLevel < openProductLevel) {
                CreateNotification(string.Empty);
                UpdateSamplePosition();
            }
            upgrade = 0;
            animator.SetInteger("Level", unitLevel);

            //награда за строительство
            var reward = _unitInfo.Devel.Rew[unitLevel - 1];
            var materialDelta = new Dictionary<int, int>(reward.Count);
            foreach (var needMaterial in reward.Keys) {
                materialDelta.Add(needMaterial, reward[needMaterial]);
                Stock.instance.Add(needMaterial, reward[needMaterial]);
            }//for
            formulaId.Clear();

            var confirmGo = GetComponentInChildren<ConstructConfirm>();
            if (confirmGo != null) {
                confirmGo.Take(materialDelta);
            }

            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
            unitState = UnitState.None;
            return;
        }

        //для коллекта вещей из мастерской
        if ( GetComponentInChildren<MaterialSampleQueue>() ) {
            GetComponentInChildren<MaterialSampleQueue>().Take();
        } else {
            if( !GetComponentInChildren<BonusItem>() ) {
                if( GetComponentInChildren<Cloud>() ) {
                    GetComponentInChildren<Cloud>().MouseUp();
                }
                return;
            }
        }
        
        // Each finished formula below currentQueueNumber is paid out. For example, with [A, B, C]
        // and index 2, A and B are paid and removed, and C keeps running.
        crafted = lastCrafted;
        for (int numberQueue = 0; numberQueue < currentQueueNumber; numberQueue++) {
            var crafting = GameData.GetModel<CraftingDataModels>().GetCrafting(Int32.Parse(formulaId[numberQueue]));

            var sid = crafting.Out;
            var count = crafting.Count;
			// A failure in the quest check is only logged, so the items are still added to the
			// stock.
			try {
				QuestManager.instance.CheckAction(type, "storage", sid, count, 0f);
			} catch (Exception) {
				Debug.LogError("No pair TYPE-EVENT in quest.json");
			}
            if (GameData.GetModel<MaterialsDataModel>().Contains(sid)) {
                var material = GameData.GetModel<MaterialsDataModel>().GetMaterial(sid);
                // A lucky bag adds every item of every bag entry at its listed count instead of
                // adding the bag itself.
                if (material.Type == "Luckybag") {
                    for (int i = 0; i < material.LuckyBagItems.Count; i++) {
                        foreach (int id in material.LuckyBagItems[i].Keys) {
                            Stock.instance.Add(id, material.LuckyBagItems[i][id]);
                        }//foreach
                    }//for
                } else {
                    Stock.instance.Add(sid, count);
                }//else
            } else {
                Debug.LogError("MaterialDataModel doesn't containt sid: " + sid);
            }//else

            StatisticsCollector.AddToCraftsStatistic(this.sid, Int32.Parse(formulaId[0]));
        }//for

        // Only the finished formulas are removed; any still queued keep the building producing.
        for (int numberQueue = 0; numberQueue < currentQueueNumber; numberQueue++) {
            formulaId.RemoveAt(0);
        }
        currentQueueNumber = 0;
        if (formulaId.Count == 0) {
            crafted = 0;
            unitState = UnitState.None;
        } else {
            unitState = UnitState.Product;
            // Take removed the marker, so the running craft gets a new one to collect it by.
            _material = GameObject.Instantiate(PrefabsManager.instance.materialSampleQueue);
            this.materialSampleQueue = _material.GetComponent<MaterialSampleQueue>();
            materialSampleQueue.Create(this, formulaId[0], workTime);
            this.UpdateMaterialSample();
        }

		WorldManager.instance.UpdateUnit( replace.unitIsland.name, this );
    }

    //метод для быстрого окончания записи с сервера (обычно из времени в Unixtime), например, если нажали кнопку "улучшить"
    /// <inheritdoc />
    public override void FinishWork() {
        // Finishes the running job at once.
        switch (unitState) {
            case UnitState.Upgrade:
            {
                // An upgrade is completed and the upgrade field is set to now, so it stays nonzero
                // and the next Collect pays the construction reward.
                SoundManager.Instance.PlaySingle("FinishBuilding");
                Upgrade();
                upgrade = UnixTime.instance.GetNowTime();
                GetComponentInChildren<ConstructConfirm>().CompleteProduct();
                break;
            }
            case UnitState.NeedCollect:
            case UnitState.Product:
            {
                // Shifts the timestamps back by the remaining time so the craft counts as ending
                // now. For example, finishTime 1300 with workTime 200 becomes 1100, and any next
                // queued craft is then timed from 1100.
                finishTime -= workTime;
                crafted -= workTime;
                workTime = 0;
                materialSampleQueue.Finish();
                WorldManager.instance.UpdateUnit( replace.unitIsland.name, this );
                Product();
                if (OnProduct != null) {
                    OnProduct();
                }
                break;
            }
        }//switch
    }

    public int GetFullCraftTime() {
        var craftModel = GameData.GetModel<CraftingDataModels>();
        // Full duration of the formula now crafting, or 0 when the crafting model is not
        // available.
        return craftModel ? craftModel.GetCrafting(Int32.Parse(formulaId[currentQueueNumber])).Time : 0;
    }
    
    public int GetWorkTime() {
        return workTime;
    }

    /// <summary>
    /// Boosts the current craft by moving workTime, finishTime and crafted back by the same amount.
    /// For example, a 60 boost turns workTime 200 into 140 and finishTime 1300 into 1240, and
    /// lastCrafted follows crafted.
    /// </summary>
    public void TakeAwayProductLeftTime(int boostTime) {
        workTime -= boostTime;
        finishTime -= boostTime;
        crafted -= boostTime;
        lastCrafted = crafted;
        materialSampleQueue.TakeOffProductTime(boostTime);
        GenerateHudText(boostTime);
        WorldManager.instance.UpdateUnit( replace.unitIsland.name, this );
    }

    private void GenerateHudText(int boostTime) {
        var color = Color.green;

        var inputPos = InputController.InputPosition;
        // The z of 10 is the distance from the camera used to project the screen position into the
        // world, and the result is made relative to the building.
        inputPos.z = 10.0f;
        var touchPos = Camera.main.ScreenToWorldPoint(inputPos) - transform.position;
        var shift = touchPos;

        var textGo = HUDText.CreateTextUnparent(
            "- " + TimeConverter.timeToCuts(boostTime), 
            GetComponent<SpriteRenderer>().sortingOrder, 
            shift, 
            transform,
            true);
        textGo.transform.position = transform.position;
        HUDText.SetTextParams(textGo, color, 0.04f);
    }

    //Создаем слот с материалом, который создаётся сейчас
    private void UpdateMaterialSample() {
        _material.transform.parent = this.transform;
        // For example, a 200-pixel sprite gives 200 × 0.018 × 0.7 = 2.52, and the marker is also
        // shifted right by 0.25 plus materialSamplePosition.
        float height = _spriteHeight * 0.018f * 0.7f;
        _material.transform.localPosition = new Vector3(0.25f, height, 0) + this.materialSamplePosition;
        _material.transform.localEulerAngles = Vector3.zero;
        var rendArr = _material.GetComponentsInChildren<SpriteRenderer>();
        foreach (var rend in rendArr) {
            if (!Cloud.CheckCloud(rend)) {
                // The layer saved in Start is used so the marker sorts with the building's
                // original layer.
                rend.sortingLayerName = GetComponent<Replace>().oldSortingLayerName;
                rend.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + rend.sortingOrder + 2;
            }
        }

        this.UpdateSamplePosition();
    }

    private void UpdateSamplePosition() {
        // Restarts the coroutine by name, so only one wait runs at a time. Stopping by string
        // affects only coroutines that were started by string.
        StopCoroutine("LazySampleUpdate");
        StartCoroutine("LazySampleUpdate");
    }

    /// <summary>
    /// Polls every 0.1 for about 3 time units (about 30 checks) until the sprite height changes,
    /// for example when the level animation swaps the sprite. It then moves the notification and
    /// the sample marker to the new height and stops.
    /// </summary>
    private IEnumerator LazySampleUpdate() {
        float secondsToWait = 3f;
        var buildingSprite = this.GetComponent<SpriteRenderer>();
        var firstSpriteHeight = _spriteHeight;

        while (secondsToWait > 0.0f) {
            yield return new WaitForSeconds(0.1f);
            secondsToWait -= 0.1f;
            _spriteHeight = buildingSprite.sprite.rect.height;
            if (firstSpriteHeight != _spriteHeight) {
                var notification = this.GetComponentInChildren<NotificationSample>();
                if (notification) {
                    notification.SetPos(this.gameObject);
                }
                if (_material) {
                    UpdateMaterialSample();
                }
                yield break;
            }
        }
    }

    public override SearchUnitModule.UnitSearchResult FindUnit(List<int> sids, bool needCollect, string targetSid = "") {

        // Six search criteria are passed to the search module. Built buildings are checked for
        // being free, collected or busy, level-0 buildings for being unfinished, and blocked is
        // checked with no extra condition.
        var finderArgums = new SearchUnitModule.findUnitArg[6];

        SearchUnitModule.findUnitEnum[] stat = new[] {
            SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO
        };

        finderArgums[0] = new SearchUnitModule.findUnitArg {
            argEnum = SearchUnitModule.findUnitEnum.FREE,
            addArg = stat,
            del = null   
        };

        finderArgums[1] = new SearchUnitModule.findUnitArg {
            argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
            addArg = stat,
            del = null   
        };

        SearchUnitModule.findUnitEnum[] stat2 = new[] {
            SearchUnitModule.findUnitEnum.UNIT_LVL_ZERO
        };

        finderArgums[2] = new SearchUnitModule.findUnitArg {
            argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
            addArg = stat,
            del = null   
        };


        finderArgums[3] = new SearchUnitModule.findUnitArg {
            argEnum = SearchUnitModule.findUnitEnum.BUSY,
            addArg = stat,
            del = null   
        };

        finderArgums[4] = new SearchUnitModule.findUnitArg {
            argEnum = SearchUnitModule.findUnitEnum.UNFINISHED,
            addArg = stat2,
            del = null   
        };

        finderArgums[5] = new SearchUnitModule.findUnitArg {
            argEnum = SearchUnitModule.findUnitEnum.BLOCKED,
            addArg = null,
            del = null   
        };


        var unit = SearchUnit.SearchUnitModule.Instance.ChooseUnitBySids(sids, finderArgums, targetSid);

        return unit;
    }

    #region IProduct interface methods

    /// <summary>
    /// Explicit implementations that only push the start and finish triggers into the event system;
    /// the private StartProduct and Product reach them by casting.
    /// </summary>
    void EventDrivenCore.IProduct.StartProduct() {
        Push(EventDrivenCore.PushTriggers.StartProduct);
    }
    
    void EventDrivenCore.IProduct.FinishProduct() {
        Push(EventDrivenCore.PushTriggers.FinishProduct);
    }

    #endregion

    public override Unit.UnitCratedType GetCraftedType() {
        return Unit.UnitCratedType.Recipe;
    }

    #region default unity methods

    /// <summary>
    /// Removes the static subscriptions so a disabled building no longer ticks or reacts to time
    /// syncs. The units manager is checked for null before unsubscribing.
    /// </summary>
    void OnDisable() {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        if (UnitsManager.instance != null)
            UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    #endregion
    #endregion
}
