/*
 * Runs a cave building whose requirement window must be completed before each production cycle. A
 * click claims windowOwner and opens the shared caves window. That window's static events then
 * mark requirements, save booster data and, on completion, set level 1 and start a timed cycle.
 * Tick counts productTime down by one on each timer tick. Product then rolls rewards and shows a
 * bonus icon, and a later click Collects: it pays a fresh roll into stock, clears the
 * requirements, spends capacity and restarts the timer. Requirement progress and boosters persist
 * as JSON in slots 1 to 3 of the unit's formulaId list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using EventDrivenCore;
using Newtonsoft.Json;
using UnityEngine;
using LitJson;

public class CavesUnit : Unit, IProduct
{
    public bool needAdditional;
    
    /// <summary>
    /// Ticks left until Product runs. StartWork never sets it below 1, but RefreshTime and
    /// speed-ups can push it to zero or below, which Tick treats as finished.
    /// </summary>
    private int productTime;
    /// <summary>
    /// With finishTime, bounds the current cycle for the speed-up window; startTime is finishTime
    /// minus the cave's Time.
    /// </summary>
    protected int startTime;
    protected int finishTime;

    /// <summary>
    /// Hidden by Product and shown again by Collect.
    /// </summary>
    public GameObject cloud;
    
    protected CavesData unitInfo;

    /// <summary>
    /// Materials and counts from the latest roll, keyed by material id.
    /// </summary>
    Dictionary<int, int> refBonus = new Dictionary<int, int>();

    /// <summary>
    /// Shared by every cave. The caves window and its item events are static, so each handler
    /// compares against this to act only for the cave that opened the window.
    /// </summary>
    private static CavesUnit windowOwner;

    /// <summary>
    /// Stored as the unit level: 1 means the requirement window was completed for the current
    /// cycle, 0 means it still has to be done. Setting true stamps the current time as crafted and
    /// starts a cycle, passing crafted plus the cave's Time as the finish time.
    /// </summary>
    private bool isWindowCompleted
    {
        get { return _unitData.level == 1; }
        set 
        {
            if (value)
            {
                _unitData.level = 1;
                _unitData.crafted = UnixTime.instance.GetNowTime();
                StartWork(0, crafted + unitInfo.Time, "0");
            }
            else
            {
                _unitData.level = 0;
            }
        }
    }
   
    public CavesData UnitInfo
    {
        get
        {
            return unitInfo;
        }
        protected set
        {
            unitInfo = value;
        }
    }

    /// <summary>
    /// Loads the cave config for this sid, restores or initialises requirement and booster state,
    /// and writes it back at once so the formulaId slots exist. Friend worlds only get a bonus
    /// preview. At home, a cave whose window was already completed resumes its cycle from the saved
    /// crafted time, unless it was just placed from the shop.
    /// </summary>
    public override void Start()
    {
        base.Start();
        UnitInfo = GameData.GetModel<CavesDataModel>().GetCave(sid);
        ReadDataFromSave(UnitInfo);
        _unitDataObj = UnitInfo;
        Save(); 
        
        // A capacity of zero on a finite cave counts as unset, so it takes the configured value. A
        // negative value stays, because -1 marks an exhausted cave.
        if (!unitInfo.InfiniteCapacity && capacity == 0) 
        {
            
            capacity = unitInfo.Capacity;
        }
    
        
        if (WorldManager.instance.IsFriendWorld)
        {
            CreateFriendBonus(UnitInfo.Preview);
        }
        else if (!(replace.fromShop) && isWindowCompleted)
        {
            StartWork(0, crafted, "0");
        }

        // Static events; OnDestroy removes all three handlers.
        Caves.Item.ItemCompleted += SaveItem;
        CavesWindow.IncreaseRewardChance += IncreaseRewardChance;
        CavesWindow.WindowCompleted += WindowCompleted;
    }


    
    /// <summary>
    /// Saves without using the argument. Unlike the other window handlers it does not check
    /// windowOwner, so every subscribed cave saves.
    /// </summary>
    private void IncreaseRewardChance(int e)
    {
        Save();
    }

    private void WindowCompleted()
    {
        if (windowOwner != this) return;
        isWindowCompleted = true;
    }

    /// <summary>
    /// Marks the given requirement as done (value 1) for the owning cave and persists it.
    /// </summary>
    private void SaveItem(int itemSid)
    {
        if (windowOwner != this) return;
        UnitInfo.CompletedRequirements[itemSid] = 1;
        Save();
    }

    /// <summary>
    /// Needs more than three formulaId entries, since slots 1 to 3 hold requirements, active
    /// booster and used boosters; slot 0 is not read here. Fewer entries mean nothing was saved
    /// yet, so defaults are built instead.
    /// </summary>
    private void ReadDataFromSave(CavesData UnitInfo)
    {
        if (_unitData.formulaId.Count > 3)
        {
            UnitInfo.CompletedRequirements = JsonConvert.DeserializeObject<Dictionary<int,int>>(_unitData.formulaId[1]);
            UnitInfo.activeBooster = JsonMapper.ToObject<Booster>(_unitData.formulaId[2]);
            UnitInfo.boostersUsed = JsonMapper.ToObject<Booster[]>(_unitData.formulaId[3]);
        }
        else
        {
            initialSave();
        }
    }

    /// <summary>
    /// Every requirement starts at 0 (not done), the first configured booster becomes active and no
    /// boosters count as used.
    /// </summary>
    private void initialSave()
    {
        UnitInfo.CompletedRequirements = new Dictionary<int, int>();
        foreach (KeyValuePair<int, int> currentElement in UnitInfo.Requirements)
        {
            UnitInfo.CompletedRequirements.Add(currentElement.Key, 0);
        }
        UnitInfo.activeBooster = UnitInfo.Booster[0];
        UnitInfo.boostersUsed = new Booster[0];

    }

    /// <summary>
    /// Pads formulaId with empty strings up to four entries so slots 1 to 3 can be assigned; slot 0
    /// is left untouched. Requirements use Newtonsoft while boosters use LitJson, matching the
    /// readers in ReadDataFromSave.
    /// </summary>
    private void Save()
    {
        if (_unitData.formulaId.Count < 4)
        {
            while (_unitData.formulaId.Count < 4)
                _unitData.formulaId.Add(string.Empty);
        }
        _unitData.formulaId[1] = JsonConvert.SerializeObject(UnitInfo.CompletedRequirements);
        _unitData.formulaId[2] = JsonMapper.ToJson(UnitInfo.activeBooster);
        _unitData.formulaId[3] = JsonMapper.ToJson(UnitInfo.boostersUsed);
    }

    /// <summary>
    /// Puts the unit into Product state and derives the countdown from the finish time crafted. For
    /// example, crafted 1300 at now 1000 gives productTime 300. A finish time already passed gives
    /// 1, so Tick decrements to 0 and calls Product on the next tick. A 600-second cave finishing
    /// at 1300 gets startTime 700.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade,crafted,fId);
               
        unitState = UnitState.Product;
        (this as IProduct).StartProduct();
        int productTime = 0;
        int now = UnixTime.instance.GetNowTime();
        finishTime = crafted;

        productTime = crafted - now;
        if (productTime <= 0)
        {
            productTime = 1;
        }

        int unitTime = UnitInfo.Time;
        int startTime = finishTime - unitTime;
        
        this.startTime = startTime;
        cantClick = true;

        this.productTime = productTime;
        // StartWork replaces any earlier handler. Tick and Product remove them, and Collect
        // calls StartWork again after Product has removed them.
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;
    }

    /// <summary>
    /// Does nothing until the requirement window is completed, so after Collect clears it the
    /// restarted timer stays frozen. At zero or below it unsubscribes itself and RefreshTime before
    /// producing.
    /// </summary>
    private void Tick()
    {
        if (!isWindowCompleted)
        {
            return;
        }
        if (productTime > 0)
        {
            productTime--;
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            Product();
        }
    }

    /// <summary>
    /// Switches to NeedCollect and, if no BonusItem child exists yet, marks slot 0 as ready, rolls
    /// rewards and hangs a bonus icon above the sprite. The early return keeps a second Product
    /// call, such as FinishWork after Tick, from adding another icon.
    /// </summary>
    protected override void Product()
    {
        base.Product();
        unitState = UnitState.NeedCollect;
        (this as IProduct).FinishProduct();
        if(GetComponentInChildren<BonusItem>()!= null) {
            return;
        }
        formulaId[0] = "1";

        // This roll only picks the icon; Collect rolls again and pays out that second result.
        refBonus = GenerateRandomBonus();
        GameObject Product = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
        Product.transform.parent = transform;
        // Sprite height in pixels scaled by 0.01, with short sprites doubled: 80 px gives 0.8 and
        // then 1.6, while 150 px stays 1.5.
        var Height = GetComponent<SpriteRenderer>().sprite.rect.height*0.01f;
        if (Height<1)
        {
            Height *= 2;
        }
        Product.transform.localPosition = new Vector3(0,Height,0);
        Product.transform.localEulerAngles = Vector3.zero;

        // Renderers the Cloud check accepts keep their layer. The rest join the cave's layer and
        // sit above it by their own order plus 3, e.g. cave 10 and child 2 give 15.
        var renders = Product.GetComponentsInChildren<SpriteRenderer>();
        foreach (var item in renders)
        {
            if(!Cloud.CheckCloud(item))
            {
                item.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                item.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + item.sortingOrder + 3;
            }	            
        }

        
        // Material 2 is preferred as the icon. Otherwise the first rolled material is used, and
        // material 2 stays when nothing was rolled.
        int material = 2;
        if (refBonus.Count > 0 && !refBonus.Keys.Contains(2))
        {
            material = refBonus.Keys.First();
        }

        // A material that belongs to a collection is shown by the collection's sprite instead of
        // its own.
        int collection = GameData.GetModel<MaterialsDataModel>().GetMaterial(material).Collection;
        if (collection != 0)
        {
            Product.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection);
            
        }
        else
        {
            Product.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(material);
        }

        BonusItem item2 = Product.GetComponent<BonusItem>();
        if(item2!= null)
            item2.SetPos(gameObject);
        
        WorldManager.instance.UpdateUnit(replace.unitIsland.name,this);
        cloud.SetActive(false);
    }

    /// <summary>
    /// Each award rolls independently. Random.Range(0, 100) yields 0 to 99, so an award succeeds
    /// when the roll is below its percent plus the summed percents of used boosters. With 30
    /// percent and boosters totalling 20 the chance is 50 in 100; a sum of 100 or more always
    /// succeeds and 0 or less never does. Awards sharing a material add their counts.
    /// </summary>
    private Dictionary<int, int> GenerateRandomBonus()
    {
        int adder = 0;
        foreach (var item in UnitInfo.boostersUsed)
        {
            adder += item.percent;
        }

        Dictionary<int, int> tempRefBonus = new Dictionary<int, int>();
        foreach (var item in UnitInfo.Award)
        {
            if (UnityEngine.Random.Range(0, 100) < item.percent + adder)
            {
                if (tempRefBonus.ContainsKey(item.material))
                {
                    tempRefBonus[item.material] += item.count;
                }
                else
                {
                    tempRefBonus.Add(item.material, item.count);
                }
            }
        }

        return tempRefBonus;
    }

    /// <summary>
    /// A boost of 120 with finishTime 1300 and productTime 300 gives 1180 and 180, so Tick reaches
    /// Product sooner. upgrade takes the new crafted, and a floating "- time" text shows the
    /// amount.
    /// </summary>
    public void ConfirmedSpeedUpByPercent(int boostTime)
    {
        // Finish time, crafted and the tick countdown all move earlier by the boost.
        finishTime -= boostTime;
        crafted -= boostTime;
        productTime -= boostTime;
        upgrade = crafted;
        GenerateHudText(boostTime);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name,this);
    }
    
    private void GenerateHudText(int boostTime)
    {
        Color textColor = Color.green;

        // The offset from the cave to the pointer's world position, using depth 10 for the
        // screen-to-world conversion, is passed to the text; the text itself is then placed on the
        // cave.
        Vector3 q = InputController.InputPosition;
        q.z = 10;
        Vector3 dif = Camera.main.ScreenToWorldPoint(q) - transform.position;
        Vector3 difMod = dif;
        var g = HUDText.CreateTextUnparent("- " + TimeConverter.timeToCuts(boostTime), GetComponent<SpriteRenderer>().sortingOrder, difMod, transform);
        g.transform.position = transform.position;
        HUDText.SetTextParams(g, textColor, 0.04f);
    }

    /// <summary>
    /// Friend worlds only show the guest view. Before the window is completed, an exhausted finite
    /// cave opens nothing; otherwise this cave claims windowOwner and queues the caves window. A
    /// finished cycle is collected, and other states fall through to the base click.
    /// </summary>
    public override void Clicked()
    {     
       
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked(UnitInfo.Preview);
            return;
        }
        else if (!isWindowCompleted)
        {
            
            if (!unitInfo.InfiniteCapacity && capacity <= 0)
            {
                // A leftover capacity of 0 is turned into the exhausted marker -1 and the world is
                // updated.
                if (capacity == 0)
                {
                    capacity--;
                    WorldManager.instance.UpdateUnit(replace.unitIsland.name,this);
                }

                return;
            }

            var data = new Hashtable
            {
                {"CavesData", unitInfo},
                
                {"preview", unitInfo.Preview}
            };
            
            windowOwner = this;
            WindowManager.instance.AddWindowToQueue(WindowUtility.cavesWindow, WindowPriority.Normal, data);
          
        }else if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
            return;
        }

        
        
        base.Clicked();

    }
    /// <summary>
    /// During production, opens the speed-up window for startTime to finishTime. A finite cave with
    /// no capacity left opens nothing, with the same 0 to -1 conversion as Clicked.
    /// </summary>
    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            if (!unitInfo.InfiniteCapacity && capacity <= 0)
            {
                if (capacity == 0)
                {
                    capacity--;
                    WorldManager.instance.UpdateUnit(replace.unitIsland.name,this);
                }

                return;
            }

            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime,finishTime);
        }
      
      
    }

    /// <summary>
    /// Pays out a new roll, then resets the requirements so the next cycle needs the window again.
    /// For a finite cave capacity drops by one and 0 becomes -1: 1 goes to -1, and a Disappear cave
    /// is removed two seconds later. A negative capacity returns after the reset but before any
    /// payout.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
 
        refBonus = GenerateRandomBonus();
        ClearSave();
        if (!unitInfo.InfiniteCapacity)
        {
            if (capacity >= 0)
            {
                capacity--;
                if (capacity == 0) capacity = -1;
                WorldManager.instance.UpdateUnit(replace.unitIsland.name,this);
                if (capacity <= 0 && UnitInfo.Disappear)
                {
                    StartCoroutine(Destroy());
                }
            }
            else
            {
                return;
            }
        }

        
        


        // Relies on the BonusItem child created by Product.
        GetComponentInChildren<BonusItem>().MakeBonus(refBonus);
  

        Stock.instance.AddAll(refBonus);

        refBonus.Clear();

        needCollect = false;

        formulaId[0] = "0";

        int now = UnixTime.instance.GetNowTime();
        
        // The next cycle ends Time seconds from now. Tick holds it until the window is completed
        // again, and that setter restarts the cycle from the completion moment.
        crafted = now + UnitInfo.Time;
        
        
        StartWork(0,crafted,"0");
        
        cloud.SetActive(true);
    }

    /// <summary>
    /// Keys are copied first so the dictionary is not written while its own key collection is
    /// enumerated. Every requirement returns to 0 and used boosters are emptied, while the active
    /// booster stays.
    /// </summary>
    private void ClearSave()
    {
        isWindowCompleted = false;
        List<int> completedRequirement = new List<int>(UnitInfo.CompletedRequirements.Keys);
        foreach (var key in completedRequirement)
        {
            UnitInfo.CompletedRequirements[key] = 0;
        }

        UnitInfo.boostersUsed = new Booster[0];
        Save();
    }

    /// <summary>
    /// Frees the grid cells and deletes the unit after a two-second delay.
    /// </summary>
    private IEnumerator Destroy()
    {
        
        yield return new WaitForSeconds(2);
        replace.FreeAfterDelete();
        replace.DeleteUnit();
    }

    /// <summary>
    /// Finishes at once: stops the timers, produces, and sets crafted to now with nothing left to
    /// count.
    /// </summary>
    public override void FinishWork()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        Product();
        
        int now = UnixTime.instance.GetNowTime();
        productTime = 0;
        crafted = now;
    }

    /// <summary>
    /// Resynchronises the countdown with server time. The result can be zero or negative, which
    /// Tick treats as done.
    /// </summary>
    protected override void RefreshTime()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }
        int now = UnixTime.instance.GetNowTime();
        productTime = crafted - now;
    }

    void IProduct.StartProduct()
    {
        Push(global::EventDrivenCore.PushTriggers.StartProduct);
    }

    void IProduct.FinishProduct()
    {
        Push(global::EventDrivenCore.PushTriggers.FinishProduct);
    }

    public override UnitCratedType GetCraftedType()
    {
        return UnitCratedType.Single;
    }

    /// <summary>
    /// Removes every static and timer handler so the shared window events and the timer no longer
    /// call a destroyed cave.
    /// </summary>
    void OnDestroy()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;

        Caves.Item.ItemCompleted -= SaveItem;
        CavesWindow.IncreaseRewardChance -= IncreaseRewardChance;
        CavesWindow.WindowCompleted -= WindowCompleted;
        base.OnDestroy();
    }
}
