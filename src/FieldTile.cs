/*
 * Runs a farm field that grows one crop at a time. Planting goes through Action with a plant id:
 * it checks stock, takes the price and requirements, and sets crafted to now plus the plant's
 * LevelTime. StartWork and PrepareForStartTick then load the outputs and hook Tick and
 * RefreshTime. Each Tick counts workTime down, fires the Grown animation partway through and calls
 * FinishWork at zero; FinishWork unhooks the timers and calls Product, which moves the field to
 * NeedCollect. Collect pays out the outputs and resets the field to None. Hand callbacks (OnPlant,
 * OnFeed, OnHarvest) feed into Action, and in a friend's world the field only shows animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using EventDrivenCore;
using System;

public class FieldTile : Unit, IHandCaller, IDuplicated, IProduct
{
    public SpeedWindowField speedWindowField;
    /// <summary>
    /// Remaining time in the same units as crafted and UnixTime's now; it is set from crafted minus
    /// now, lowered by one on each Tick and recomputed on server sync.
    /// </summary>
    public int workTime;
    /// <summary>
    /// The first non-currency output key of the current plant, or 0 when there is none or after
    /// Collect.
    /// </summary>
    public int outSid;
    public Material outlineMaterial;
    FieldTileSample activePlantSample;
    /// <summary>
    /// Maps output material id to count; it is rebuilt by StartWork and paid out by Collect.
    /// </summary>
    Dictionary<int,int> outSidAndCount;        
    /// <summary>
    /// The plant's full LevelTime, used as the base for the Grown animation threshold.
    /// </summary>
    int grownTime;
    /// <summary>
    /// Set once the Grown trigger has fired so it is not fired again every tick; Product clears it
    /// for the next crop.
    /// </summary>
    bool grownAnimation;
    /// <summary>
    /// Together with finishTime this is the window passed to the speed window: crafted minus
    /// LevelTime, and crafted.
    /// </summary>
    int startTime;
    int finishTime;
    Animator animator;
    Material ownMat;
    public SpriteRenderer[] unitRenders;
    Dictionary<string, List<string>> actions;
    public GameObject rotateElement;
    public GameObject markerElement;
    public SpriteRenderer spriteRenderer;

    /// <summary>
    /// True while OpenPurchaseWindow waits before opening the purchase window.
    /// </summary>
    static bool isHudTextGenerated = false;

    public int takeSid { get { return 0; } }
    public event EventHandler FieldProductionStartEvent;

    public override void Start()
    {
        base.Start();

        animator = GetComponent<Animator>();
        grownAnimation = false;

        ownMat = GetComponent<SpriteRenderer>().sharedMaterial;
        // Includes this object's own renderer and all child renderers; the highlight methods
        // change every one of them.
        unitRenders = GetComponentsInChildren<SpriteRenderer>();

        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // The field starts with the harvest marker hidden and the rotation coroutine stopped.
        SetGrownState(false);

        // Units just placed from the shop skip this. In your own world, saved production resumes
        // only after all units have loaded. In a friend's world only the grown animation is shown;
        // TryParse leaves 0 on bad input, and FriendWorldAnimation ignores 0.
        if (!replace.fromShop)
        {
            if (!WorldManager.instance.IsFriendWorld)
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            else
            {
                int friendFormulaId;
                int.TryParse(formulaId[0], out friendFormulaId);
                FriendWorldAnimation(friendFormulaId);
            }
        }

        // Marks the unit as already duplicated so CheckForDuplicate does not spawn a copy for it.
        if (replace != null && !replace.fromShop)
            replace.duplicatedDecor = true;
    }

    /// <summary>
    /// The crop id, kept as a string in formulaId[0]; 0 means an empty field. The getter throws if
    /// the string is not a number.
    /// </summary>
    int FormulaId
    {
        get
        {
            return int.Parse(formulaId[0]);
        }
        set
        {
            formulaId[0] = value.ToString();
        }
    }

    /// <summary>
    /// A one-shot handler that unsubscribes itself before doing anything, so it cannot run again.
    /// It resumes production only for a nonzero crop id and uses the saved crafted as the finish
    /// time.
    /// </summary>
    private void StartWorkOnAllUnitsLoad()
    {
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
        unitState = UnitState.None;
        if (FormulaId > 0)
            StartWork(0, crafted, FormulaId.ToString());
    }

    /// <summary>
    /// crafted is the absolute finish time. Example: crafted 1000, now 940, LevelTime 120 gives
    /// workTime 60, startTime 880 and finishTime 1000. If crafted has already passed, workTime is
    /// zero or less and the first Tick finishes the crop.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        animator.SetInteger("SID", int.Parse(fId));

        var plantModel = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(int.Parse(fId));

        outSid = 0;
        outSidAndCount = new Dictionary<int, int>();
        // Outputs are copied in enumeration order, and outSid takes the first key that is not a
        // currency.
        foreach (var pair in plantModel.Outs)
        {
            outSidAndCount.Add(pair.Key, pair.Value);
            if (outSid == 0 && !Stock.IsCurrency(pair.Key))
                outSid = pair.Key; 
        }

        var time = plantModel.LevelTime;

        workTime = crafted - UnixTime.instance.GetNowTime();
        grownTime = time;

        startTime = crafted - time;
        finishTime = crafted;

        PrepareForStartTick(fId);
        // The static OnLanding event is raised only while time remains, with the finish time as
        // its argument.
        if (workTime > 0 && OnLanding != null)
            OnLanding(finishTime);
    }

    /// <summary>
    /// Pans the camera to the field (1 unit below the parent's y, over 1 second) before checking
    /// the parameter. A collect request clicks even when cantClick is set; any other request clicks
    /// only when clicks are allowed.
    /// </summary>
    public void SetState(object param)
    {
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", this.transform.position.x, "y", this.transform.parent.transform.position.y - 1f, "time", 1f));
        OnHelpParameter p = param as OnHelpParameter;
        if (p == null)
        {
            Debug.LogError("Field Help: help parameter is null");
            return;
        }
        if (p.Collect)
        {
            Clicked();
        }
        else
        if (!cantClick)
            Clicked();
    }

    /// <summary>
    /// With no parameter, the field is picked and clicked unconditionally. With a parameter, it is
    /// clicked as in SetState, and the production field help window opens only when the field needs
    /// no collecting and can be clicked. The method always returns true.
    /// </summary>
    public override bool OnHelp(object param = null)
    {
        OnHelpParameter p = param as OnHelpParameter;
        if (p == null)
        {
            RaycastThrow.Instance.pickedUnit = this.gameObject;
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", this.transform.position.x, "y", this.transform.parent.transform.position.y - 1f, "time", 1f));
            Clicked();
        }
        else
        {
            if (p.Collect)
            {
                RaycastThrow.Instance.pickedUnit = this.gameObject;
                Clicked();
            }
            else
        if(!cantClick)
            {
                RaycastThrow.Instance.pickedUnit = this.gameObject;
                Clicked();
            }
            if (!needCollect && !cantClick)
                UnitWindowHelp.Instance.WindowHelpSub(p.jsonData, UnitWindowHelp.WindowType.ProductionFieldWindow);
        }
        return true;
    }

    /// <summary>
    /// Clicks are ignored in a friend's world. A growing field moves the camera and then opens the
    /// speed and manure window, a ready field gets a harvest hand, and anything else falls back to
    /// the base click.
    /// </summary>
    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
            return;

        if (unitState == UnitState.Product)
            MoveCameraToUnit(OpenSpeedAndManureWindow);
        else if (unitState == UnitState.NeedCollect)
            CreateHand(this,0,Hand.HandStates.Harvest);
        else
            base.Clicked();       
    }

    void OpenSpeedAndManureWindow()
    {
        var param = new Hashtable{
                        {"startTime", startTime},
                       {"finishTime", finishTime}     
                        };
        WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindowField, WindowPriority.Normal, param);
    }

    /// <summary>
    /// Turns on the fill highlight before creating the hand. That highlight subscribes
    /// HighlightFieldOff to hand disposal, so the highlight is cleared when the hand goes away.
    /// </summary>
    public void CreateHand(Unit unit, int materialSid, Hand.HandStates state)
    {
        HighlightFieldOn_Z0SpriteExtended();
        Hand.instance.CreateHand(this, state, materialSid);
    }

    /// <summary>
    /// A growing field opens the speed window with its time range; any other state opens the plant
    /// selection window.
    /// </summary>
    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            var param = new Hashtable{
                        {"startTime", startTime},
                       {"finishTime", finishTime}     
                        };
            WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindowField, WindowPriority.Normal, param);
        }
        else
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.productFieldWindow, WindowPriority.Normal, null);
        }     
    }

    string HudTextMessage;


    /// <summary>
    /// paramsString is a material id as a string (manure or a plant id) or "Gather". The branches
    /// run in order: empty field without material 4, manure while growing, gather when ready,
    /// ignored input, then planting.
    /// </summary>
    public override void Action(string paramsString)
    {
        // Shows a localized HUD message and, after a delay, the purchase window for material 4.
        if (unitState == UnitState.None && Stock.instance.GetMaterialCount(4) <= 0)
        {
            HudTextMessage = Lang.localeDictionary["flash:1505298682696"];
            HudTextGenerator.GenerateHudText(transform, HudTextMessage);
            StartCoroutine(OpenPurchaseWindow(4));
            return;
        }

        // Manure costs one unit and finishes the crop at once. If the unit cannot be taken, the
        // speed window opens again instead.
        if (paramsString == (Stock.MANURE).ToString() && unitState == UnitState.Product)
        {
            int sid = int.Parse(paramsString);
            int count = 1;

            if (!Stock.instance.Take(sid, count))
            {
                RaycastThrow.Instance.pickedUnit = this.gameObject;
                OpenSpeedAndManureWindow();
                return;
            }

            ParticleManager.instance.GenerateParticle(ParticleType.LightAir, this.transform);
            QuestManager.instance.CheckAction(type, "boost", FormulaId, 1, 0.5f);
            FinishWork();
        }
        else
        if (unitState == UnitState.NeedCollect)
        {
            if (paramsString == "Gather")
                Collect();
        }
        else
        if (unitState == UnitState.Product || paramsString == "Gather")
            return;
        else
        {
            // The plant price is copied into plantPrice, and plantNeed adds the plant's Require on
            // top of it per key (outside a friend's world). Example: price {2:10} and require
            // {2:5, 7:1} give need {2:15, 7:1}.
            DictInt_Int price = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(int.Parse(paramsString)).Price;
            Dictionary<int, int> plantPrice = new Dictionary<int, int>();                       
            foreach (var pair in price)            
                plantPrice.Add(pair.Key, pair.Value);

            Dictionary<int, int> plantNeed = new Dictionary<int, int>(plantPrice);
            if (!WorldManager.instance.IsFriendWorld)
                foreach (var pair in GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(int.Parse(paramsString)).Require)
                    plantNeed[pair.Key] = (plantNeed.ContainsKey(pair.Key) ? plantNeed[pair.Key] : 0) + pair.Value;

            // Nothing is taken on a shortage. A shortage of material 2 shows a HUD message and a
            // delayed purchase window for 2; otherwise the first other missing material opens its
            // purchase window at once. Either way the hand is released.
            if (!Stock.instance.CheckMaterial(plantNeed))
            {
                bool shouldOpenExchangeWindow = false;
                foreach (var pair in plantNeed)
                {
                    if (pair.Key == 2)
                    {
                        if (!Stock.instance.CheckMaterial(pair.Key, pair.Value))
                        {
                            HudTextMessage = Lang.localeDictionary["flash:1505298729918"];
                            HudTextGenerator.GenerateHudText(transform, HudTextMessage);
                            StartCoroutine(OpenPurchaseWindow(2));
                            shouldOpenExchangeWindow = true;
                            break;
                        }
                    }
                }
                if (!shouldOpenExchangeWindow)
                    foreach (var pair in plantNeed)
                    {
                        if (pair.Key == 2)
                            continue;
                        if (!Stock.instance.CheckMaterial(pair.Key, pair.Value))
                        {
                            WindowManager.instance.helper.OpenPurchaseWindow(pair.Key);
                            break;
                        }
                    }

                Hand.instance.MouseUp();
                return;
            }

            SoundManager.Instance.PlaySingle("Plant");

            // Sid here is the unit's own inherited sid, not the plant id.
            StatData statData = new StatData
            {
                StatType = StatisticType.objects,
                Controller = type,
                Action = "crafting",
                Sid = sid.ToString()
            };

            // Only the price is taken here; the Require materials are taken further down, together
            // with their floating icons.
            Stock.instance.TakeAll(plantPrice,statData);

            int currentTime = UnixTime.instance.GetNowTime();
            // The finish time is now plus LevelTime, so StartWork sees workTime equal to the full
            // LevelTime.
            crafted = currentTime + GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(int.Parse(paramsString)).LevelTime;

            ParticleManager.instance.GenerateParticle(ParticleType.LightAir, this.transform);
            QuestManager.instance.CheckAction(type, "plant", int.Parse(paramsString), 1, 0.5f);

            StartWork(0, crafted, paramsString);
            // The offset for the floating texts is half the sprite width to the left and the full
            // height up, scaled by 0.01. Example: a 200x150 rect gives (-1, 1.5, 0).
            Vector3 position = new Vector3();
            var mutableSpriteRenderer = spriteRenderer;
            if (mutableSpriteRenderer != null)
            {
                var x = (mutableSpriteRenderer.sprite.rect.width * .01f) * -0.5f;
                var y = (mutableSpriteRenderer.sprite.rect.height * .01f);
                position = new Vector3(x, y, 0);
            }

            // Each required material gets a floating icon with "-n", with empty text when n is 1;
            // all requirements are then taken in one call.
            if (!WorldManager.instance.IsFriendWorld)
            {
                Dictionary<int, int> deletion = new Dictionary<int, int>();
                DictInt_Int plantRequire = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(int.Parse(paramsString)).Require;
                foreach (var pair in plantRequire)
                {
                    var minusString = string.Empty;
                    if (pair.Value > 1)
                        minusString = "-" + pair.Value.ToString();
                    GameObject go = HUDText.CreateTextUnparent(minusString, 32000, position, this.transform);
                    HUDText.SetTextParams(go, Color.white, 0.03f);
                    HUDText.AttachSprite(go, pair.Key, Vector2.one * .5f);
                    deletion.Add(pair.Key, pair.Value);
                }
                Stock.instance.TakeAll(deletion, statData);
            }             
        }
    }


    /// <summary>
    /// Sets the static flag during the half-second delay before opening the purchase window.
    /// </summary>
    private IEnumerator OpenPurchaseWindow(int sid)
    {
        isHudTextGenerated = true;
        yield return new WaitForSeconds(.5f);
        WindowManager.instance.helper.OpenPurchaseWindow(sid);
        isHudTextGenerated = false;
    }

    public override void AfterPurchase()
    {
        unitState = UnitState.None;
    }


    /// <summary>
    /// Hooks Tick and RefreshTime, which FinishWork unhooks, and sets the crop id and Product state
    /// before pushing StartProduct and raising FieldProductionStartEvent.
    /// </summary>
    void PrepareForStartTick(string fId)
    {
        animator.SetTrigger("Product");
        Timer.OnTick += Tick;
        UnixTime.OnServerTimeSync += RefreshTime;

        FormulaId = int.Parse(fId);
        unitState = UnitState.Product;
        ((IProduct)this).StartProduct();

        if (FieldProductionStartEvent != null)
            FieldProductionStartEvent(this, System.EventArgs.Empty);

    }

    private void CheckForFinish()
    {     
        if (workTime > 0)
            return;
        FinishWork();
    }

    /// <summary>
    /// Skipped once time has run out or the Grown animation has already fired.
    /// </summary>
    private void CheckForAnimationAfterTick()
    {
        if (workTime <= 0)
            return;
        if (grownAnimation)
            return;
        CheckForAnimation();
    }

    public static event System.Action<int> OnLanding;


    /// <summary>
    /// Runs in this order: count down, check the animation, then check for finish. A crop that
    /// reaches zero therefore finishes without the tick-time animation check, and Product fires the
    /// Grown trigger instead.
    /// </summary>
    void Tick()
    {
        workTime--;
        CheckForAnimationAfterTick();
        CheckForFinish();
    }


    /// <summary>
    /// If the crop never reached the grown stage, Grown fires first so the animator passes through
    /// it before Grown_finish. The method then shows the harvest marker, saves the unit and sets
    /// NeedCollect before pushing FinishProduct.
    /// </summary>
    protected override void Product()
    {
        if (!grownAnimation)
            CheckForAnimation();

        animator.SetTrigger("Grown_finish");

        grownAnimation = false;
        PunchAnim();

        SetGrownState(true);

        WorldManager.instance.UpdateUnit(replace.unitIsland.name , this);
        unitState = UnitState.NeedCollect;

        ((IProduct)this).FinishProduct();
    }

    /// <summary>
    /// Fires once the remaining time drops below two thirds of the full time, that is, after a
    /// third has passed. Example: grownTime 90 gives a threshold of 60, so it fires when workTime
    /// reaches 59.
    /// </summary>
    private void CheckForAnimation()
    {
        if (grownTime * 2 / 3f > workTime)
        {
            if (animator == null)
                animator = GetComponent<Animator>();
            animator.SetTrigger("Grown");
            grownAnimation = true;
        }
    }

    #region Product Effects

    /// <summary>
    /// The coroutine is started and stopped by name, which is what lets StopCoroutine with a string
    /// end it.
    /// </summary>
    void SetGrownState(bool enabled)
    {
        MarkToHarvest(enabled);
        if (enabled)
            StartCoroutine("RotateResource");
        else
            StopCoroutine("RotateResource");
    }

    /// <summary>
    /// Loops forever. While the component is enabled, it punch-rotates rotateElement by a random -9
    /// to 9 on z over 1 to 2 seconds, then waits 3 to 6 seconds; while the component is disabled,
    /// it waits one frame at a time.
    /// </summary>
    IEnumerator RotateResource()
    {
        while (true)
        {
            while (enabled)
            {
                Hashtable rotateHash = new Hashtable();
                float rotate = UnityEngine.Random.Range(-9f, 9f);
                float rotateTime = UnityEngine.Random.Range(1f, 2f);
                rotateHash.Add("z", rotate);
                rotateHash.Add("islocal", false);
                rotateHash.Add("time", rotateTime);
                rotateHash.Add("easetype", iTween.EaseType.easeInOutElastic);
                iTween.PunchRotation(rotateElement, rotateHash);
                yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f));
            }       
            yield return null;
        }
    }

    #region Green Objects while harvest

    void MarkToHarvest(bool needMark)
    {
        markerElement.SetActive(needMark);
    }

    #endregion

    #endregion

    /// <summary>
    /// With isConstruct true, the stock payout, quest reports, emission shutdown and bonus drop are
    /// skipped, and only the reset below runs. The reset clears the animator, crop id, crafted and
    /// state, plays the gather particle at its prefab's local pose, saves the unit and hides the
    /// marker.
    /// </summary>
    public override void Collect(bool isConstruct = false)
    {
        if (!isConstruct)
        {
            foreach (var pair in outSidAndCount)
            {
                int sid = pair.Key;
                int count = pair.Value;
                Stock.instance.Add(sid, count);
                try
                {
                    if (!Stock.IsCurrency(sid))
                    {
                        // Quest reports use the type of the first Unit found under the parent. A
                        // failure is logged and the remaining outputs are still paid.
                        var type = transform.parent.GetComponentInChildren<Unit>().type;
                        QuestManager.instance.CheckAction(type, "harvest", sid, count, 0f);
                    }
                }
                catch
                {
                    Debug.LogError("No pair TYPE-EVENT in quest.json");
                }                
            }

            ParticleSystem particle = GetComponentInChildren<ParticleSystem>();
            if (particle != null)
            {
                var emission = particle.emission;
                emission.enabled = false;
            }

            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(outSidAndCount), transform.position, true));
        }

        animator.SetInteger("SID", 0);
        animator.SetTrigger("Collect");

        outSid = 0;

        FormulaId = 0;
        crafted = 0;
        unitState = UnitState.None;

        var particleGO = ParticleManager.instance.GetParticle(ParticleType.Gather);
        var position = particleGO.transform.localPosition;
        var rotation = particleGO.transform.localEulerAngles;

        ParticleManager.instance.GenerateParticle(ParticleType.Gather, this.transform, position, 5, rotation);

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

        SetGrownState(false);
    }


    /// <summary>
    /// The timers are unhooked first so no further Tick arrives. The remaining time is subtracted
    /// so finishTime and crafted reflect the actual finish; for example, crafted 1000 with workTime
    /// 60 becomes 940. After Product, crafted is set to now.
    /// </summary>
    public override void FinishWork()
    {
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;

        finishTime -= workTime;
        crafted -= workTime;
        workTime = 0;

        Product();
        crafted = UnixTime.instance.GetNowTime();
    }

    /// <summary>
    /// On server time sync, workTime is recomputed from crafted so the local countdown matches
    /// server time; this is skipped in a friend's world.
    /// </summary>
    protected override void RefreshTime()
    {
        if (WorldManager.instance.IsFriendWorld)
            return;
        workTime = crafted - UnixTime.instance.GetNowTime();
    }

    /// <summary>
    /// Shows a friend's crop as grown; an id of 0 leaves the empty-field animation.
    /// </summary>
    void FriendWorldAnimation(int extraInfo)
    {
        if (extraInfo != 0)
        {
            animator.SetTrigger("Product");
            animator.SetInteger("SID",extraInfo);
            animator.SetTrigger("Grown");
        }
    } 

    /// <summary>
    /// Duplicates the field once, next to itself. Rotation 1 shifts x by the length and rotation -1
    /// shifts y down by the width. Example: position (4,6) with lengthXwidth (2,3) gives (6,6) for
    /// rotation 1 and (4,3) for rotation -1. The casts truncate.
    /// </summary>
    public override void CheckForDuplicate()
    {
        ConfirmReplacePanel panel = ConfirmReplacePanel.Instance;
        if (panel != null)
        {
            if (!replace.duplicatedDecor)
            {
                var pos = replace.positionInGrid;
                float shiftX = rotation == 1 ? this.lengthXwidth.x : 0;
                float shiftY = rotation == -1 ? -this.lengthXwidth.y : 0;
                pos = new Vector2(pos.x + shiftX, pos.y + shiftY);

                DuplicateController.instance.DuplicateUnit(new Vector2Int((int)pos.x, (int)pos.y), true, sid,2, replace.priceCount,rotation);

                replace.isStart = true;
                replace.duplicatedDecor = true;
            }
        }
        else
            Debug.LogError("error_missing_replacePanel");        
    }

    #region Find Unit

    /// <summary>
    /// Each Create*Args list gives the unit states in the order handed to ChooseUnitBySids. Collect
    /// puts COLLECTED first, craft puts FREE first with OpenShopWindow attached to BUSY, and boost
    /// puts BUSY first.
    /// </summary>
    SearchUnit.SearchUnitModule.findUnitArg[] CreateCollectArgs()
    {
        SearchUnit.SearchUnitModule.findUnitArg[] _findArgs = new SearchUnit.SearchUnitModule.findUnitArg[4] {
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null } 
            };

        return _findArgs;
    }

    SearchUnit.SearchUnitModule.findUnitArg[] CreateCraftArgs()
    {
        SearchUnit.SearchUnitModule.findUnitArg[] _findArgs = new SearchUnit.SearchUnitModule.findUnitArg[5] {
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = SearchUnit.SearchUnitModule.Instance.OpenShopWindow },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.UNFINISHED, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null }
            };

        return _findArgs;
    }

    SearchUnit.SearchUnitModule.findUnitArg[] CreateBoostArgs()
    {
        SearchUnit.SearchUnitModule.findUnitArg[] _findArgs = new SearchUnit.SearchUnitModule.findUnitArg[5] {
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.UNFINISHED, addArg = null, del = null },
              new SearchUnit.SearchUnitModule.findUnitArg { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null }
            };

        return _findArgs;
    }

    /// <summary>
    /// A missing help parameter or an unlisted action type uses the craft order.
    /// </summary>
    public override SearchUnit.SearchUnitModule.UnitSearchResult NewFindUnit(List<int> sids, bool needCollect, string targetSid = "", OnHelpParameterNew helpParam = null)
    {
        SearchUnit.SearchUnitModule.findUnitArg[] _findArgs = null;

        if (helpParam != null)
        {
            switch (helpParam.ActionType)
            {
                case SearchUnit.ActionEnum.Collect:
                    _findArgs = CreateCollectArgs();
                    break;
                case SearchUnit.ActionEnum.Craft:
                    _findArgs = CreateCraftArgs();
                    break;
                case SearchUnit.ActionEnum.Boost:
                    _findArgs = CreateBoostArgs();
                    break;
                default:
                    _findArgs = CreateCraftArgs();
                    break;
            }
        }
        else
            _findArgs = CreateCraftArgs();

        return SearchUnit.SearchUnitModule.Instance.ChooseUnitBySids(sids, _findArgs, string.Empty);
    }

    #endregion

    #region Duplicate Highlifing

    /// <summary>
    /// Gives every renderer the outline material, carrying over this renderer's main texture and
    /// alpha mask. HighlightFieldOff, called on hand disposal, resets only the fill values.
    /// </summary>
    public void HighlightFieldOn()
    {
        Texture mainTexture = this.GetComponent<Renderer>().material.GetTexture("_MainTex");
        Texture mask = this.GetComponent<Renderer>().material.GetTexture("_AlphaMask");
        foreach (var item in unitRenders)
        {
            item.material = outlineMaterial;
            item.material.SetTexture("_MainTex", mainTexture);
            item.material.SetTexture("_AlphaMask", mask);
        }

        Hand.OnDisposeHand += HighlightFieldOff;
    }

    public void HighlightFieldOn_Z0Sprite()
    {
        Texture mainTexture = this.GetComponent<Renderer>().material.GetTexture("_MainTex");
        foreach (var item in unitRenders)
        {
            item.material = outlineMaterial;
            item.material.SetTexture("_MainTex", mainTexture);
        }

        Hand.OnDisposeHand += HighlightFieldOff;
    }

    /// <summary>
    /// Draws a 0.3 fill on every renderer's current material.
    /// </summary>
    public void HighlightFieldOn_Z0SpriteExtended()
    {
        foreach (var item in unitRenders)
        {
            item.material.SetFloat("_DrawFilling", 1f);
            item.material.SetFloat("_Filling", 0.3f);
        }

        Hand.OnDisposeHand += HighlightFieldOff;
    }

    /// <summary>
    /// Clears the fill and unsubscribes itself, so one hand disposal turns it off once.
    /// </summary>
    public void HighlightFieldOff()
    {
        foreach (var item in unitRenders)
        {
            item.material.SetFloat("_DrawFilling", 0f);
            item.material.SetFloat("_Filling", 0f);
        }

        Hand.OnDisposeHand -= HighlightFieldOff;
    }

    #region EventDrivenCore
    void IProduct.StartProduct()
    {
        Push(PushTriggers.StartProduct);
    }

    void IProduct.FinishProduct()
    {
        Push(PushTriggers.FinishProduct);
    }
    #endregion //EventDrivenCore

    #endregion

    #region Hand handling 

    /// <summary>
    /// On a closed grid nothing happens; otherwise the highlight is removed only when the hand was
    /// called by this field.
    /// </summary>
    public void TakeHand(int inSid)
    {
        if (!IsThisGridIsOpen())
        {
            return;
        }

        if (Hand.instance.CalledUnit == this.gameObject)
            HighlightFieldOff();
    }

    /// <summary>
    /// Collects only a ready field when the click lands on the hand and inSid is 0, and then
    /// reports one to the fields leaderboard.
    /// </summary>
    public void OnHarvest(int inSid)
    {
        if (!IsThisGridIsOpen())
        {
            return;
        }

        if (unitState == UnitState.NeedCollect &&
                  Hand.instance.IsMouseClickOnHand == true &&
                  inSid != Stock.MANURE &&
                  !ProductFieldWindow.plantsData.Contains(inSid) &&
                  inSid == 0)
        {
            Action("Gather"); //Collect
            GameServicesManager.instance.ReportLeaderboardScore(LeaderboardType.Fields, 1, true);
        }
    }

    /// <summary>
    /// Manure goes through Action only while the crop is growing.
    /// </summary>
    public void OnFeed(int inSid)
    {
        if (!IsThisGridIsOpen())
        {
            return;
        }

        if (inSid == Stock.MANURE && unitState == UnitState.Product)
            Action(inSid.ToString());
    }

    /// <summary>
    /// Only ids listed in ProductFieldWindow.plantsData are planted.
    /// </summary>
    public void OnPlant(int inSid)
    {
        if (!IsThisGridIsOpen())
        {
            return;
        }

        if (ProductFieldWindow.plantsData.Contains(inSid))
            Action(inSid.ToString());
    }

    /// <summary>
    /// The callback runs after the camera move; without the component it runs at once.
    /// </summary>
    public void MoveCameraToUnit(CameraMoveToUnitComponent.CallbackFunction callbackFunction = null)
    {
        CameraMoveToUnitComponent cameraMoveToUnitComponent = this.GetComponent<CameraMoveToUnitComponent>();
        if (cameraMoveToUnitComponent != null)
        {
            cameraMoveToUnitComponent.MoveCameraToUnit(callbackFunction);
        }
        else if (callbackFunction != null)
        {
            callbackFunction();
        }
    }
    #endregion
}
