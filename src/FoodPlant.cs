/*
 * Runs a feed-and-harvest plant. Feeding takes the input materials from Stock, stores a finish
 * time in crafted and starts a countdown. Harvesting adds the outputs to Stock and spends one
 * capacity, and the plant is removed once capacity reaches zero. OpenWindow either opens the
 * speed-up window while producing or shows a Hand, and a second click within 0.2 s acts at once;
 * the Hand callbacks (OnFeed, OnHarvest, TakeHand) may call Action. StartWork subscribes Tick and
 * RefreshTime to static timer events, and Tick counts workTime down to FinishWork, which marks the
 * plant NeedCollect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using GameDataModel;

public class FoodPlant : Unit, IHandCaller
{	
    /// <summary>
    /// Material sid this plant accepts as feed. Start sets it to the first key of UnitInfo.In, and
    /// OnFeed and TakeHand ignore hands carrying any other sid.
    /// </summary>
    public int takeSid { get; private set; }
    /// <summary>
    /// Plant sprites by state: index 0 after harvest, 1 while producing, 2 once the product is
    /// ready.
    /// </summary>
    public Sprite[] stage;
	
    /// <summary>
    /// Copy of UnitInfo.In rebuilt on each feed. It is passed to Stock for the check and
    /// withdrawal, and to the falling-object effect.
    /// </summary>
    private Dictionary<int, int> _need;
    private FoodPlantData unitInfo;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Child FoodPlantSample that shows the feed icon and progress. MarkNeedFeed creates it when
    /// null, and Collect nulls it so the next MarkNeedFeed builds a new one.
    /// </summary>
    private FoodPlantSample activeFeedSample;

    /// <summary>
    /// Seconds left in the current production. StartWork and RefreshTime derive it from crafted
    /// minus server time, and Tick counts it down once per tick.
    /// </summary>
    private int workTime;
    /// <summary>
    /// Output sid as a string, read by GetOutSid and MarkNeedFeed; AfterPurchase or StartWork must
    /// set it before those read it.
    /// </summary>
    private string productSid;
    /// <summary>
    /// Time production began, kept as crafted minus UnitInfo.Time; together with crafted it bounds
    /// the speed-up window and the progress bar.
    /// </summary>
    private int startTime;

    /// <summary>
    /// Set for 0.2 s after a first click (see WaitToClick); a click inside that span is handled as
    /// a double click.
    /// </summary>
    private bool waitDoubleClick = false;
    public FoodPlantData UnitInfo
    {
        get
        {
            return unitInfo;
        }
        set
        {
            unitInfo = value;
        }
    }

    public override void Start()
    {
        base.Start();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Loads the plant's static data by sid; takeSid and capacity below depend on it, so it
        // must run first.
        UnitInfo = GameData.GetModel<FoodPlantDataModel>().GetFoodPlant(sid);
        _unitDataObj = UnitInfo;
        takeSid = UnitInfo.In.Keys.First();
        // Units placed from the shop take their capacity from the data. Loaded units resume only
        // in the owner's own world, and only after every unit has loaded.
        if (!replace.fromShop)
        {
            if (!WorldManager.instance.IsFriendWorld)
            {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
        }
        else
        {
            capacity = UnitInfo.Capacity;
        }
    }

    /// <summary>
    /// Runs once, because it unsubscribes itself at the end. A non-empty formulaId[0] means a
    /// production was saved, so the timer resumes from the stored crafted finish time; otherwise
    /// only the idle feed icon is shown.
    /// </summary>
    void StartWorkOnAllUnitsLoad()
    {
        unitState = UnitState.None;
        if (!formulaId[0].Equals(string.Empty))
        { StartWork(0, crafted, formulaId[0]); }
        else
        {
            MarkNeedFeed(false);
        }
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    public int GetOutSid()
    {
        return int.Parse(productSid);
    }

    /// <summary>
    /// Moves the camera to the plant of the same kind that finishes first and clicks it.
    /// </summary>
    public override bool OnHelp(object param)
    {
        // Picks the same-sid plant that finishes soonest. The first plant seeds the choice, and
        // any plant with a positive crafted replaces a target that has none or a later one.
        // Example with crafted 0, 500, 300: the first plant is taken, 500 replaces it, then 300
        // replaces 500. The cast expects every unit with this sid to be a FoodPlant.
        List<Unit> units = UnitsManager.instance.FindAllBySid(sid);
        FoodPlant target = null;
        foreach (Unit unit in units)
        {
            FoodPlant plant = (FoodPlant)unit;
            if (target == null)
            {
                target = plant;
            }
            // A target whose crafted is zero is replaced by any producing plant.
            if (plant.crafted > 0 && (target.crafted <= 0 || plant.crafted < target.crafted))
            {
                target = plant;
            }
        }
        // Tweens the camera over 2 s to the target's x, at 2 units below this plant's parent y,
        // then clicks the target for the player.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", target.gameObject.transform.position.x, "y", transform.parent.transform.position.y - 2f, "time", 2f));
        target.Clicked();
        return true;
    }

    /// <summary>
    /// While producing passes the click to the base unit, otherwise opens the feed or harvest interaction.
    /// </summary>
    public override void Clicked()
    {
        // Clicks are ignored in a friend's world.
        if (WorldManager.instance.IsFriendWorld)
        { return; }
        if (unitState == UnitState.Product)
        { base.Clicked(); }
        else
        {
            OpenWindow();
        }
    }

    /// <summary>
    /// Speeds up current process by given seconds.
    /// </summary>
    /// <param name="boostTime">Boost time.</param>
    public void ConfirmedSpeedUpByPercent(int boostTime)
    {
        // Moves the finish time and remaining time earlier by the same seconds and recomputes
        // startTime, so the span stays UnitInfo.Time long. Example: crafted 1000, Time 300 and
        // boost 60 give crafted 940 and startTime 640. upgrade mirrors crafted before the save,
        // and the sample's timer is shortened to match.
        crafted -= boostTime;
        workTime -= boostTime;
        startTime = crafted - UnitInfo.Time;
        upgrade = crafted;
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        activeFeedSample.TakeOffProductTime(boostTime);
    }

    /// <summary>
    /// Checks which state does unit have and open corresponding window (speed up or harvest plants).
    /// </summary>
    public override void OpenWindow()
    {
        // Acts only when the unit picked by the raycast carries a FoodPlant; the state checks
        // below still read this instance.
        if (!RaycastThrow.Instance.pickedUnit.GetComponent<FoodPlant>())
        { return; }
        if (unitState == UnitState.Product)
        {
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, crafted);
        }
        else
        {
            if (replace != null && !replace.isBlocked)
            {
                if (waitDoubleClick)
                {
                    DoubleClick();
                }
                else
                {
                    // Started by name so that DoubleClick can stop it with
                    // StopCoroutine("WaitToClick"). The sample's collider is switched off once the
                    // hand appears.
                    StartCoroutine("WaitToClick");
                    activeFeedSample.GetComponent<Collider>().enabled = false;

                    // A ready plant offers the harvest hand; any other state offers the feed hand
                    // carrying takeSid.
                    switch(unitState)
                    {
                        case UnitState.NeedCollect:
                            Hand.instance.CreateHand(this, Hand.HandStates.Harvest);
                            break;
                        default:
                            Hand.instance.CreateHand(this, Hand.HandStates.Feed, takeSid);
                            break;
                    }

                    ParticleManager.instance.GenerateParticle(ParticleType.LightAir, this.transform, Vector3.zero, 5, Vector3.zero);
                }
            }
        }
    }

    /// <summary>
    /// Feed or collect what have been done if waitDoubleClick true.
    /// </summary>
    void DoubleClick()
    {
        Hand.instance.HideHand();
        // Acts directly without the hand: it gathers when the plant is ready and feeds otherwise.
        // It then stops the pending timer and clears the flag, so a third click starts a new
        // cycle.
        string param = (unitState == UnitState.NeedCollect) ? "Gather" : "Feed";
        Action(param);
        StopCoroutine("WaitToClick");
        waitDoubleClick = false;
    }

    /// <summary>
    /// Keeps the double-click window open for a short time.
    /// </summary>
    IEnumerator WaitToClick()
    {
        waitDoubleClick = true;
        float waitTime = 0.2f;
        yield return new WaitForSeconds(waitTime);
        waitDoubleClick = false;
    }

    /// <summary>
    /// Prepare foodplant after purchase
    /// </summary>
    public override void AfterPurchase()
    {
        // Sets productSid to the last key of UnitInfo.Out, currency or not, and shows the idle
        // feed icon without a progress bar.
        DictInt_Int dict = UnitInfo.Out;

        foreach (int key in dict.Keys)
        {
            productSid = key.ToString();
        }

        MarkNeedFeed(false);
    }

    /// <summary>
    /// Feed or Collect created goods
    /// </summary>
    /// <param name="paramsString">Feed or Collect string</param>
    public override void Action(string paramsString)
    {
        // Nothing happens while producing. A ready plant ignores "Feed"; any other string plays
        // the punch and calls Take on the sample, but only "Gather" goes on to Collect.
        if (unitState == UnitState.Product)
        { return; }

        if (unitState == UnitState.NeedCollect)
        {
            if (paramsString == "Feed") return;

            iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));

            activeFeedSample.Take();

            if (paramsString == "Gather")
            { Collect(false); }
        }
        else
        {
            iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
            
            // Copies the input recipe so Stock can check and withdraw it as one dictionary.
            _need = new Dictionary<int, int>();
            foreach (int key in UnitInfo.In.Keys)
            {
                _need.Add(key, UnitInfo.In[key]);
            }
            Stock stockHouse = Stock.instance;
                        
            //Check if dont have material - purchase
            if (stockHouse.CheckMaterial(_need))
            {
                stockHouse.TakeAll(_need);
                int now = UnixTime.instance.GetNowTime();
                int finishTime = now + UnitInfo.Time;                
                crafted = finishTime;
                activeFeedSample.ShowHideMaterial(true);
                ParticleManager.instance.GenerateParticle(ParticleType.LightAir, this.transform, Vector3.zero, 5, Vector3.zero);
                Treasures.instance.GenerateFallingObjects(_need, this.gameObject);
                StartWork(0, crafted, "1");
                QuestManager.instance.CheckAction(type, "water", sid, 1, 0.5f);
            }
            else
            {
                // Otherwise the purchase window opens for the first input that is short, and the
                // method returns so that only one window opens.
                foreach (KeyValuePair<int, int> pair in _need)
                {
                    if (!stockHouse.CheckMaterial(pair.Key, pair.Value))
                    {
                        WindowManager.instance.helper.OpenPurchaseWindow(pair.Key, WindowPriority.Normal);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Harvests only when the plant is ready and the click landed on the hand. Otherwise it feeds
    /// only if the hand carries takeSid and the plant is None or Initializing.
    /// </summary>
    public void TakeHand(int inSid)
    {
        if (unitState == UnitState.NeedCollect && Hand.instance.IsMouseClickOnHand)
        {
            Action("Gather");
        }
        else
        {
            if (takeSid == inSid)
            {
                if ((unitState == UnitState.None) || (unitState == UnitState.Initializing))
                {
                    Action("Feed");
                }
            }
        }
    }

    /// <summary>
    /// Start food plants work timer and show remaining time
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        // Remaining seconds and start time come from the finish time, so a resumed plant continues
        // from its saved crafted. Example: crafted 1300, now 1100 and Time 300 give workTime 200
        // and startTime 1000.
        workTime = crafted - UnixTime.instance.GetNowTime();
        int productionTime = UnitInfo.Time;
        startTime = crafted - productionTime;
        
        DictInt_Int dict = UnitInfo.Out;
        // productSid becomes the last output key that is not a currency.
        foreach (int key in dict.Keys)
        {
            int outKey = key;
            if (!Stock.IsCurrency(outKey))
            {
                productSid = outKey.ToString();
            }
        }

        // "1" marks an active production: it shows the feed effect, progress bar and producing
        // sprite, saves the unit and subscribes to the timer events. Any other id leaves only the
        // idle icon.
        if (fId.Equals("1"))
        {
            // The effect height scales with the sprite's pixel height; for example, 200 px gives a
            // local offset of 200 * 0.01 * 0.45 = 0.9.
            float effectY = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.45f;
            ParticleManager.instance.GenerateParticle(ParticleType.FoodPlantFeed, this.transform, new Vector3(0f, effectY, 0f), 2);
            // MarkNeedFeed(true) hands startTime and crafted to the sample's progress bar, so this
            // call must stay after both are set.
            MarkNeedFeed(true);
            spriteRenderer.sprite = stage[1];
            formulaId[0] = fId;
            unitState = UnitState.Product;
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
            // Both events are static, so the handlers stay subscribed until Tick, FinishWork or
            // OnDestroy removes them.
            UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
        }
        else
        {
            MarkNeedFeed(false);
        }
    }

    public override void Collect(bool isConstruct)
    {
        // Drops the sample reference so MarkNeedFeed below builds a fresh one. The plant returns
        // to the empty sprite with formulaId "0" and no finish time, and spends one capacity.
        activeFeedSample = null;

        spriteRenderer.sprite = stage[0];
        formulaId[0] = "0";
        crafted = 0;
        capacity--;

        DictInt_Int dict = UnitInfo.Out;
        Dictionary<int, int> bonus = new Dictionary<int, int>();
        // Every output pair is copied into bonus and reported to quests; the whole set goes to
        // Stock and is shown as treasure 1 unit above the plant.
        foreach (int key in dict.Keys)
        {
            int outKey = key;
            int outValue = int.Parse(dict[key].ToString());
            bonus.Add(outKey, outValue);
            QuestManager.instance.CheckAction(type, "storage", outKey, outValue, 0.5f);
        }

        Stock.instance.AddAll(bonus);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(bonus), transform.position + new Vector3(0f, 1f, 0f)));
        unitState = UnitState.None;

        // A spent plant also grants UnitInfo.Treasure and stops taking clicks. Its parent object
        // is destroyed after 2 s and the unit record is removed at once.
        if (capacity <= 0)
        {
            string treasure = UnitInfo.Treasure;
            GetComponent<Collider>().enabled = false;

            Dictionary<int, int> treasureDictionaryFormat = new Dictionary<int, int>();
            List<TreasuresItemVO> treasureList = Treasures.instance.Generate(treasure, false, ref treasureDictionaryFormat, Treasures.TreasureType.SIMPLE);
            Stock.instance.AddAll(treasureDictionaryFormat);
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(treasureList, transform.position + new Vector3(0f, 1f, 0f)));

            Destroy(transform.parent.gameObject, 2f);
            WorldManager.instance.DestroyUnit(replace);
        }
        else
        {
            MarkNeedFeed(false);
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
    }

    /// <summary>
    /// Finishes work, makes the product and marks the unit ready to collect.
    /// </summary>
    public override void FinishWork()
    {
        base.FinishWork();
        UnsubscribeTicks();
        // workTime is the seconds still left, so subtracting it moves crafted to the current time
        // when work ends early; after a full countdown it is 0. Example: crafted 1300 with 40 s
        // left becomes 1260.
        crafted -= workTime;
        workTime = 0;
        Product();

        unitState = UnitState.NeedCollect;        
        GetComponentInChildren<FoodPlantSample>().CompleteProduct();
    }

    void UnsubscribeTicks()
    {
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;
    }

    void Tick()
    {
        // Counts down once per Timer tick. The tick after workTime reaches 0 unsubscribes and
        // finishes the work.
        if (workTime > 0)
        {
            --workTime;
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            FinishWork();
        }
    }

    //Make product from production source
    protected override void Product()
    {
        iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        spriteRenderer.sprite = stage[2];
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private void MarkNeedFeed(bool product)
    {
        // The sample is created once per cycle; later calls only switch its progress bar.
        if (activeFeedSample == null)
        {
            GameObject sample = Instantiate(PrefabsManager.instance.foodPlantSample, Vector3.zero, Quaternion.identity);
            activeFeedSample = sample.GetComponent<FoodPlantSample>();
            activeFeedSample.background.GetComponent<SpriteRenderer>().sprite = activeFeedSample.stage[0];
            // Places the sample above the sprite in proportion to its height, with a floor of 0.9.
            // A 210 px sprite gives (210 - 10) * 0.01 * 0.85 = 1.7, while 110 px gives 0.85, which
            // is raised to 0.9.
            float posY = (GetComponent<SpriteRenderer>().sprite.rect.height - 10f) * 0.01f * 0.85f;

            if (posY < 0.9f)
            {
                posY = 0.9f;
            }

            sample.transform.parent = transform;
            sample.transform.localPosition = new Vector3(0f, posY, 0f);
            sample.transform.localScale = Vector3.one * 0.65f;
            sample.transform.localEulerAngles = Vector3.zero;       
            // The sample shows the sprite of the input material the player must feed.
            activeFeedSample.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(takeSid);

        }

        if (product)
        {
            activeFeedSample.progressBar.SwitchBar(true);
            activeFeedSample.Initialization(this, int.Parse(productSid), startTime, crafted);
        }
        else
        {
            activeFeedSample.progressBar.SwitchBar(false);
        }
    }

    protected override void RefreshTime()
    {
        if (WorldManager.instance.IsFriendWorld)
        { return; }
        // Resyncs the local countdown with server time, so any Tick drift is corrected. The sample
        // is refreshed only while producing.
        workTime = crafted - UnixTime.instance.GetNowTime();
        if (unitState == UnitState.Product)
        { activeFeedSample.RefreshTime(workTime); }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the static event handlers so the destroyed plant is no longer ticked.
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

    public void OnHarvest(int inSid)
    {
        if (unitState == UnitState.NeedCollect && Hand.instance.IsMouseClickOnHand)
        {
            Action("Gather");
        }
    }

    /// <summary>
    /// The achievement is reported after any Action("Feed") call from here, including one that
    /// stopped to open a purchase window.
    /// </summary>
    public void OnFeed(int inSid)
    {
        if (takeSid == inSid)
        {
            if ((unitState == UnitState.None) || (unitState == UnitState.Initializing))
            {
                Action("Feed");
                GameServicesManager.instance.ReportAchievementProgress(AchievementType.FeedPlants,"increase",1,0);
            }
        }
    }

    public void OnPlant(int inSid)
    {
    }
}
