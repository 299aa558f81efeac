/*
 * Runs one crop field on the island: planting a crop, timing its growth, speeding it up with feed,
 * and harvesting it into the stock. Action is the single entry point for the plant, feed and
 * gather commands that the hand, window and click handlers send. Planting spends stock and calls
 * StartWork, which computes the times and outputs from the plant data. PrepareForStartTick then
 * subscribes Tick to the global timer, which counts workTime down until FinishWork and Product
 * mark the field as ready. Collect pays out outSidAndCount and resets the field. In a friend's
 * world the field only shows the growth animation and ignores clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;
using EventDrivenCore;
using GameDataModel;
using LitJson;
using SearchUnit;
using static SearchUnit.SearchUnitModule;
using SupportClasses;
using UnityEngine;
using Random = UnityEngine.Random;

namespace oldField
{
    public class FieldTile : Unit, IHandCaller, IDuplicated, IProduct
    {
        /// <summary>
        /// Material id checked before planting: with none in stock, planting is refused and a
        /// purchase window opens.
        /// </summary>
        private const int ManureSid = 4;
        /// <summary>
        /// Material id that gets its own shortage message and a delayed purchase window when a crop
        /// costs more than the stock holds.
        /// </summary>
        private const int EnergySid = 2;
        /// <summary>
        /// Material id that finishes a growing crop at once; one unit is spent per use.
        /// </summary>
        private const int FeedSid = 259;
        /// <summary>
        /// Purchase type passed to DuplicateController when a field bought from the shop places its
        /// copy.
        /// </summary>
        private const int DuplicatePurchaseType = 2;

        public SpeedWindowField speedWindowField;
        /// <summary>
        /// Remaining growth time, counted down by one on each Timer tick and recomputed from
        /// crafted on server time sync; zero or less means the crop is done.
        /// </summary>
        public int workTime;
        /// <summary>
        /// First non-currency output of the current plant, or 0 when none is growing or every
        /// output is a currency.
        /// </summary>
        public int outSid;
        public Material outlineMaterial;

        private FieldTileSample activePlantSample;
        /// <summary>
        /// Outputs of the current plant copied by StartWork; Collect adds every entry to the stock,
        /// so StartWork must run before a real harvest.
        /// </summary>
        private Dictionary <int, int> outSidAndCount;
        /// <summary>
        /// Full growth time of the current plant, used as the base for the two-thirds animation
        /// threshold.
        /// </summary>
        private int grownTime;        
        /// <summary>
        /// True once the "Grown" trigger has fired for this growth, so Tick does not fire it again.
        /// </summary>
        private bool grownAnimation;
        /// <summary>
        /// Unix times for the start and end of growth; both are passed to the speed window.
        /// </summary>
        private int startTime;
        private int finishTime;

        private Animator animator;
        /// <summary>
        /// Material the sprite had at start; HighlightFieldOff puts it back on every child
        /// renderer.
        /// </summary>
        private Material ownMat;

        public SpriteRenderer[] unitRenders;

        Dictionary<string, List<String>> actions;
        public GameObject rotateElement;
        public GameObject markerElement;
        public SpriteRenderer spriteRenderer;

        string HudTextMessage;
        /// <summary>
        /// Static, so one message or pending purchase window blocks new HUD messages on every
        /// field, not just this one.
        /// </summary>
        private static bool isHudTextGenerated = false;

        public int takeSid
        {
            // Always 0 for a field.
            get { return 0; }
        }

        public event EventHandler FieldProductionStartEvent;

        /// <summary>
        /// Caches the animator, the original material and every child sprite renderer before
        /// anything can highlight or animate them. The harvest marker and its wobble start out off.
        /// A field loaded from save in the owner's world waits for all units to load before
        /// resuming its crop. A friend's field only shows the growth pose of its saved formula. A
        /// field that did not come from the shop is marked as already duplicated, so
        /// CheckForDuplicate will not place a copy for it.
        /// </summary>
        public override void Start()
        {
            base.Start();

            animator = GetComponent<Animator>();
            grownAnimation = false;

            ownMat = GetComponent<SpriteRenderer>().sharedMaterial;

            unitRenders = GetComponentsInChildren<SpriteRenderer>();

            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            SetGrownState(false);

            if (!replace.fromShop)
            {
                if (! WorldManager.instance.IsFriendWorld)
                {
                    UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
                }
                else
                {
                    int friendFormulaId;
                    // A formula id that does not parse leaves 0, and FriendWorldAnimation then
                    // does nothing.
                    int.TryParse(formulaId[0], out friendFormulaId);
                    FriendWorldAnimation(friendFormulaId);
                }
            }

            if (replace != null && !replace.fromShop)
            {
                replace.duplicatedDecor = true;
            }
        }
        /// <summary>
        /// One-shot handler: it resumes a saved crop with the saved crafted time and then
        /// unsubscribes itself. "0" or an empty formula id means the field was empty, so it stays
        /// in the None state.
        /// </summary>
        private void StartWorkOnAllUnitsLoad()
        {
            unitState = UnitState.None;
            var _formuleId = formulaId[0];
            if (_formuleId != "0" && _formuleId != string.Empty)
            {
                StartWork(0, crafted, formulaId[0]);
            }

            if (UnitsManager.instance != null)
            { 
                UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;                
            }
            
        }

        /// <summary>
        /// Pans the camera so the tile's x is centred and the view sits one unit below the parent's
        /// y, over one second. A non-OnHelpParameter argument stops after the pan. The field is
        /// clicked when the help asks for a collect, or when clicks are allowed. The production
        /// help window, targeted at this sid, opens only when nothing awaits collection and clicks
        /// are allowed.
        /// </summary>
        public void SetState(object param)
        {
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 1,
                "time", 1));
            OnHelpParameter parameter = param as OnHelpParameter;
            if (parameter == null)
                return;

            if (parameter.Collect)
            {
                Clicked();
            }
            else if (!cantClick)
            {
                Clicked();
            }

            if (!needCollect && !cantClick)
            {
                // Builds the help target as JSON text, e.g. sid 12 gives {"target" : [12]}.
                JsonData data = JsonMapper.ToObject("{\"target\" : [" + sid + "]}");
                UnitWindowHelp.Instance.WindowHelpSub(data, UnitWindowHelp.WindowType.ProductionWindow);
            }
            else
            {
                Debug.LogError("Field Help: help parameter is null");
            }
        }

        /// <summary>
        /// Same selection logic as SetState, but it also makes this tile the picked unit and uses
        /// the caller's jsonData for the field help window. A null or foreign parameter just picks
        /// and clicks. The return value is always true.
        /// </summary>
        public override bool OnHelp(object param = null)
        {
            OnHelpParameter parameter = param as OnHelpParameter;
            if (parameter == null)
            {
                RaycastThrow.Instance.pickedUnit = gameObject;
                iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 1,
                    "time", 1));
                Clicked();
            }
            else
            {
                if (parameter.Collect)
                {
                    RaycastThrow.Instance.pickedUnit = gameObject;
                    Clicked();
                }
                else if (!cantClick)
                {
                    RaycastThrow.Instance.pickedUnit = gameObject;
                    Clicked();
                }

                if (!needCollect && !cantClick)
                {
                    UnitWindowHelp.Instance.WindowHelpSub(parameter.jsonData,
                        UnitWindowHelp.WindowType.ProductionFieldWindow);
                }
            }
            return true;
        }

        private void onfinishMove()
        {
            ProdwindowShift prodwindowShift = GetComponent<ProdwindowShift>();
            prodwindowShift.finish();
        }

        /// <summary>
        /// Removes the highlight only when the active hand belongs to this field; a hand tied to
        /// another unit leaves it lit.
        /// </summary>
        public void TakeHand(int inSid)
        {
            if (Hand.instance.CalledUnit == this.gameObject)
            {
                HighlightFieldOff();
            }
        }

        /// <summary>
        /// Clicks in a friend's world do nothing. Otherwise the camera pans to the tile and the
        /// click is routed by state: growing opens the speed/feed window, ready opens a harvest
        /// hand, and any other state falls back to the base unit behaviour.
        /// </summary>
        public override void Clicked()
        {
            if (WorldManager.instance.IsFriendWorld)
                return;

            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 1,
                "time", 1));
            if (unitState == UnitState.Product)
            {
                OpenSpeedAndManureWindow();
            }
            else if (unitState == UnitState.NeedCollect)
            {
                CreateHand(this, 0, Hand.HandStates.Harvest);
            }
            else
            {
                base.Clicked();
            }
        }

        void OpenSpeedAndManureWindow()
        {
            Hashtable args = new Hashtable();
            args.Add("startTime", startTime);
            args.Add("finishTime", finishTime);
            WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindowField, WindowPriority.Normal, args);
        }

        /// <summary>
        /// Highlights the field before the hand opens; HighlightFieldOn hooks HighlightFieldOff to
        /// the hand's disposal, so the outline clears when the hand closes.
        /// </summary>
        public void CreateHand(Unit unit, int materialSid, Hand.HandStates state)
        {
            HighlightFieldOn();
            Hand.instance.CreateHand(this, state, materialSid);
        }

        /// <summary>
        /// A growing field shows the speed window with its timing; any other state shows the
        /// planting window.
        /// </summary>
        public override void OpenWindow()
        {
            if (unitState == UnitState.Product)
            {
                Hashtable args = new Hashtable();
                args.Add("startTime", startTime);
                args.Add("finishTime", finishTime);
                WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindowField, WindowPriority.Normal, args);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue(WindowUtility.productFieldWindow, WindowPriority.Normal);
            }
        }

        /// <summary>
        /// Handles three commands by their text: the feed sid boosts a growing crop, "Gather"
        /// harvests a ready one, and any other value is taken as a plant id to sow. The manure
        /// check comes first, so an empty field with no manure refuses every command. Planting
        /// checks the price plus the required materials as one total but takes them in two steps.
        /// </summary>
        public override void Action(string paramsString)
        {
            if (unitState == UnitState.None && Stock.instance.GetMaterialCount(ManureSid) <= 0)
            {
                HudTextMessage = Lang.localeDictionary["flash:1505298682696"];
                GenerateHudText(HudTextMessage);
                // The purchase window opens half a second later, and the HUD message stays alone
                // meanwhile.
                StartCoroutine(OpenPurchaseWindow(ManureSid));
 
                return;
            }

            if (paramsString == FeedSid.ToString() && unitState == UnitState.Product) // feeding speed
            {
                // The feed path ends in FinishWork, which marks the crop ready; it is not
                // harvested here.
                int sid = int.Parse(paramsString);
                int count = 1;
                if (Stock.instance.Take(sid, count))
                {
                    ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, Vector3.zero, 5, Vector3.zero);
                    QuestManager.instance.CheckAction(type, "boost", int.Parse(formulaId[0]), 1, 0.5f);

                    FinishWork();
                }
                else
                {
                    RaycastThrow.Instance.pickedUnit = gameObject;
                    OpenSpeedAndManureWindow();
                }
                return;
            }
            else
            {
                // A ready field accepts only "Gather"; after Collect the state is None, but the
                // planting block below skips "Gather", so one gather never replants.
                if (unitState == UnitState.NeedCollect)
                {
                    if (paramsString != "Gather")
                        return;
                    Collect(false);
                }
            }

            if (unitState != UnitState.Product && paramsString != "Gather")
            {
                // Any value reaching here other than "Gather" must parse as a plant id; int.Parse
                // throws on other text.
                var price = GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(paramsString)).Price;

                Dictionary<int, int> passPrice = new Dictionary<int, int>();
                foreach (var plant in price)
                {
                    passPrice.Add(plant.Key, plant.Value);
                }

                // Total need = price + requirement per material. E.g. price {2:5} and requirement
                // {2:3, 4:1} give {2:8, 4:1}. In a friend's world only the price counts.
                Dictionary<int, int> passNeed = new Dictionary<int, int>(passPrice);
                if (!WorldManager.instance.IsFriendWorld)
                {
                    foreach (var plant in GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(paramsString)).Require)
                    {
                        passNeed[plant.Key] = (passNeed.ContainsKey(plant.Key) ? passNeed[plant.Key] : 0) + plant.Value;
                    }
                }

                if (!Stock.instance.CheckMaterial(passNeed))
                {
                    // On a shortage, missing energy wins: it shows a message and a delayed
                    // purchase window. Otherwise the first missing non-energy material in
                    // dictionary order gets a purchase window at once. The hand is then released
                    // without planting.
                    bool energy = false;
                    foreach (var founds in passNeed)
                    {
                        if (founds.Key == EnergySid && !Stock.instance.CheckMaterial(founds.Key, founds.Value))
                        {
                            HudTextMessage = Lang.localeDictionary["flash:1505298729918"];
                            GenerateHudText(HudTextMessage);
                            StartCoroutine(OpenPurchaseWindow(EnergySid));
                            energy = true;
                            break;
                        }
                    }

                    if (!energy)
                    {
                        foreach (var founds in passNeed)
                        {
                            if (founds.Key != EnergySid && !Stock.instance.CheckMaterial(founds.Key, founds.Value))
                            {
                                WindowManager.instance.helper.OpenPurchaseWindow(founds.Key, WindowPriority.Normal);
                                break;
                            }
                        }
                    }
                    Hand.instance.MouseUp();
                    return;
                }
                SoundManager.Instance.PlaySingle("Plant");

                StatData statData = new StatData();
                statData.StatType = StatisticType.objects;
                statData.Controller = type;
                statData.Action = "crafting";
                statData.Sid = sid.ToString();
                // Only the price is taken here; the requirement is taken further down, after
                // StartWork, and only in the owner's world.
                Stock.instance.TakeAll(passPrice, statData);

                int time = UnixTime.instance.GetNowTime();
                // Ready time = now + growth time, e.g. now 1000 with LevelTime 300 gives crafted
                // 1300.
                crafted = time + GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(paramsString)).LevelTime;

                ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, Vector3.zero, 5, Vector3.zero);

                QuestManager.instance.CheckAction(type, "plant", int.Parse(paramsString), 1, 0.5f);


                StartWork(0, crafted, paramsString);

                Vector3 basePos;
                basePos = new Vector3();
                var renderer = spriteRenderer;
                if (renderer != null)
                {
                    // Floating labels start left of and above the origin by sprite size: a 200×150
                    // rect gives basePos (-1, 1.5, 0).
                    var remapK = renderer.sprite.rect.width * 0.01f * 0.5f;
                    var remapH = renderer.sprite.rect.height * 0.01f;
                    basePos = new Vector3(-remapK, remapH, 0);
                }

                if (!WorldManager.instance.IsFriendWorld)
                {
                    var require = GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(paramsString)).Require;
                    Dictionary<int, int> passRequire = new Dictionary<int, int>();
                    foreach (var plant in require)
                    {
                        var text = string.Empty;
                        // A requirement of 1 shows only the material icon; larger amounts show
                        // "-N", e.g. "-3".
                        if (plant.Value > 1)
                        {
                            text = "-" + plant.Value;
                        }

                        var go = HUDText.CreateTextUnparent(text, 32000, basePos, transform);
                        HUDText.SetTextParams(go, Color.white, 0.03f);
                        HUDText.AttachSprite(go, plant.Key, Vector2.one * 0.5f);
                        passRequire.Add(plant.Key, plant.Value);
                    }

                    Stock.instance.TakeAll(passRequire, statData);
                }
            }
        }

        /// <summary>
        /// Holds the static flag for half a second, so GenerateHudText calls from any field show
        /// nothing until the purchase window opens. It then clears the flag, including the one set
        /// by the message that came just before.
        /// </summary>
        private IEnumerator OpenPurchaseWindow(int sid)
        {
            isHudTextGenerated = true;

            yield return new WaitForSeconds(0.5f);

            WindowManager.instance.helper.OpenPurchaseWindow(sid, WindowPriority.Normal);

            isHudTextGenerated = false;
        }

        /// <summary>
        /// Returns the field to idle after a purchase.
        /// </summary>
        public override void AfterPurchase()
        {
            unitState = UnitState.None;
        }

        /// <summary>
        /// Derives all timing from the absolute ready time crafted. Plant data gives LevelTime 300
        /// and crafted 1300: at now 1000, workTime is 300 and startTime 1000. On reload at now
        /// 1100, workTime is 200 and startTime is still 1000. The outputs are copied fresh on each
        /// call, so Collect pays what this plant yields.
        /// </summary>
        public override void StartWork(int upgrade, int crafted, string fId)
        {
            base.StartWork(upgrade, crafted, fId);

            animator.SetInteger("SID", int.Parse(fId));

            workTime = crafted - UnixTime.instance.GetNowTime();
            finishTime = crafted;
            
            var outs = GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(fId)).Outs;

            outSid = 0;
            outSidAndCount = new Dictionary <int, int>();
            foreach (KeyValuePair<int, int> item in outs)
            {
                outSidAndCount.Add(item.Key, item.Value);

                // Currency outputs are still paid on harvest but never chosen as outSid.
                if (outSid == 0 && ! Stock.IsCurrency(item.Key))
                {
                    outSid = item.Key;
                }
            }

            var levelTime = GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(fId)).LevelTime;
            grownTime = levelTime;

            startTime = finishTime - levelTime;

            if (CheckForStartTick())
                return;

            PrepareForStartTick(fId);
        }

        private bool CheckForStartTick()
        {
	        // Always false, so StartWork always goes on to PrepareForStartTick.
	        return false;
        }

        /// <summary>
        /// Subscribes to the static Timer and server-sync events; FinishWork is the only place
        /// shown that unsubscribes, so each start must end in FinishWork to avoid double ticking.
        /// The formula is stored and the state set to Product before the push and the start event
        /// go out.
        /// </summary>
        private void PrepareForStartTick(string fId)
        {
	        animator.SetTrigger("Product");
			Timer.OnTick += Tick;
			UnixTime.OnServerTimeSync += RefreshTime;

			formulaId[0] = fId;
			unitState = UnitState.Product;

			((IProduct)this).StartProduct();
			FieldProductionStartEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A crop is finished when the countdown reaches zero or below, including after RefreshTime
        /// finds the ready time has passed.
        /// </summary>
        private void CheckForFinish()
        {
	        if (workTime > 0)
		        return;

	        FinishWork();
        }

        /// <summary>
        /// The growth animation is checked only while time remains and before it has fired; a
        /// finished crop leaves the animation to Product.
        /// </summary>
        private void CheckForAnimationAfterTick()
        {
	        if (workTime <= 0) return;
	        if (grownAnimation) return;

	        CheckForAnimation();
        }

        /// <summary>
        /// Counts down first, then checks the animation, then finishes, so the tick that reaches
        /// zero goes straight to FinishWork.
        /// </summary>
        private void Tick()
        {
	        workTime--;

	        CheckForAnimationAfterTick();

	        CheckForFinish();
        }

        /// <summary>
        /// Fires "Grown" first if growth was too quick to trigger it, so the animator always
        /// receives it before "Grown_finish". It then clears the flag for the next crop, shows the
        /// harvest marker and wobble, saves the unit, and moves to NeedCollect.
        /// </summary>
        protected override void Product()
        {
            if (!grownAnimation)
            {
                CheckForAnimation();
            }
            animator.SetTrigger("Grown_finish");
            grownAnimation = false;
            iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1, "easetype", iTween.EaseType.easeOutElastic));
            SetGrownState(true);
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
            unitState = UnitState.NeedCollect;
            ((IProduct)this).FinishProduct();
        }

        /// <summary>
        /// Fires "Grown" once less than two thirds of the growth time remains: with grownTime 300
        /// the threshold is 200, so it fires at workTime 199 at the latest.
        /// </summary>
        private void CheckForAnimation()
        {
            if (grownTime * 2 / 3.0f > workTime)
            {
                if (animator == null)
                {
                   animator = GetComponent<Animator>();
                }
                animator.SetTrigger("Grown");
                grownAnimation = true;
            }
        }

        private void SetGrownState(bool enabled)
        {
            MarkToHarvest(enabled);
            if (enabled)
            {
                StartCoroutine("RotateResource");
            }
            else
            {
                StopCoroutine("RotateResource");
            }
        }

        /// <summary>
        /// Wobbles the resource element by a random -9..9 degrees every 3 to 6 seconds while the
        /// component is enabled. While disabled it waits one frame per loop, so the loop runs until
        /// SetGrownState stops it.
        /// </summary>
        IEnumerator RotateResource()
        {
            while (true)
            {
                while (enabled)
                {
                    Hashtable rotateHash = new Hashtable();
                    float rotate = Random.Range(-9f, 9f);
                    float rotateTime = Random.Range(1f, 2f);
                    rotateHash.Add("z", rotate);
                    rotateHash.Add("islocal", false);
                    rotateHash.Add("time", rotateTime);
                    rotateHash.Add("easetype", iTween.EaseType.easeInOutElastic);

                    iTween.PunchRotation(rotateElement, rotateHash);
                    yield return new WaitForSeconds(Random.Range(3f, 6f));
                }
                yield return null;

            }
        }

        private void MarkToHarvest(bool needMark)
        {
            markerElement.SetActive(needMark);
        }

        /// <summary>
        /// With isConstruct true the rewards are skipped but the field is still reset to empty.
        /// Otherwise each output is added to the stock, and non-currency outputs are reported to
        /// quests under the type of the first Unit found under the parent. A failed quest report is
        /// logged and the next output is still paid.
        /// </summary>
        public override void Collect(bool isConstruct)
        {
            if (!isConstruct)
            {
                foreach (KeyValuePair<int,int> item in outSidAndCount)
                {
                    var sid = item.Key;
                    var outCount = item.Value;
                    Stock.instance.Add(sid, outCount);
                    try
                    {
                        if (!Stock.IsCurrency(sid))
                        {
                            var type = transform.parent.GetComponentInChildren<Unit>().type;
                            QuestManager.instance.CheckAction(type, "harvest", sid, outCount, 0f);
                        }
                    }
                    catch (Exception)  
                    {
                        Debug.LogError("No pair TYPE-EVENT in quest.json");
                    }
                }

                var ps = GetComponentInChildren<ParticleSystem>();
                if (ps != null)
                {
                    var psc = ps.emission;
                    psc.enabled = false;
                }

                // Plays the reward pickup visuals from the same outputs the stock just received.
                Treasures.instance.StartCoroutine(
                    Treasures.instance.InstantiateBonus(
                        Treasures.instance.ConvertToTreasureFormat(outSidAndCount), transform.position,true));
            }
            
            animator.SetInteger("SID", 0);
            animator.SetTrigger("Collect");
            outSid = 0;

            // "0" is the empty-field marker that StartWorkOnAllUnitsLoad skips when loading.
            formulaId[0] = "0";
            crafted = 0;
            unitState = UnitState.None;

            GameObject particleGather = ParticleManager.instance.GetParticle(ParticleType.Gather);
            // The gather particle is spawned using the template's own local position and euler
            // angles as offset and rotation.
            Vector3 scale = particleGather.transform.localPosition;
            Vector3 rotation = particleGather.transform.localEulerAngles;
            ParticleManager.instance.GenerateParticle(ParticleType.Gather, transform, scale, 5, rotation);
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
            SetGrownState(false);
        }

        /// <summary>
        /// Stops the countdown and moves the end times back by the time that was left. For a boost
        /// at workTime 120 with finishTime 1300, both end times drop by 120, e.g. to 1180. After
        /// Product, crafted becomes the current time, so a saved ready field does not resume as a
        /// growing one.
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
        /// Recomputes workTime from the absolute ready time after a server time sync, replacing
        /// whatever the tick counting drifted to.
        /// </summary>
        protected override void RefreshTime()
        {
            if (WorldManager.instance.IsFriendWorld)
                return;

            workTime = crafted - UnixTime.instance.GetNowTime();
        }

        /// <summary>
        /// Shows a friend's crop in its grown pose without timers; formula 0 leaves the field
        /// empty.
        /// </summary>
        private void FriendWorldAnimation(int formulaID)
        {
            if (formulaID != 0)
            {
                animator.SetTrigger("Product");
                animator.SetInteger("SID", formulaID);
                animator.SetTrigger("Grown");
            }
        }

        /// <summary>
        /// Runs only for a field that has not yet been duplicated, i.e. one placed from the shop.
        /// The copy goes into the cell next to it. With position (10,4) and lengthXwidth (2,3):
        /// rotation 1 gives (12,4), rotation -1 gives (10,1), and any other value keeps (10,4). The
        /// flags are then set so the copy is placed only once.
        /// </summary>
        public override void CheckForDuplicate()
        {
            var _instance = ConfirmReplacePanel.Instance;
            if (_instance != null)
            {
                if (!replace.duplicatedDecor)
                {
                    Vector2 _position = replace.positionInGrid;
                    float getOffsetByX = rotation == 1 ? lengthXwidth.x : 0;
                    float getOffsetByY = rotation == -1 ? -lengthXwidth.y : 0;
                    _position = new Vector2(_position.x + getOffsetByX, _position.y + getOffsetByY);

                    Vector2Int _placeOnGrid = new Vector2Int((int)_position.x, (int)_position.y);

                    DuplicateController.instance.DuplicateUnit(_placeOnGrid, true,
                                        sid, DuplicatePurchaseType, replace.priceCount, rotation);
                    replace.isStart = true;
                    replace.duplicatedDecor = true;
                }
            }
            else
            {
                Debug.LogError("error_missing_replacePanel");
            }
        }

        /// <summary>
        /// Each builder returns the findUnitArg order handed to ChooseUnitBySids for its action
        /// type; none of them sets addArg.
        /// </summary>
        private findUnitArg[] CreateCollectArgs()
        {
            findUnitArg[] findUnitArgs = new findUnitArg[4];
            findUnitArgs[0] = new findUnitArg()
            {
                argEnum = findUnitEnum.COLLECTED,
                addArg = null,
                del = null
            };
            findUnitArgs[1] = new findUnitArg()
            {
                argEnum = findUnitEnum.BUSY,
                addArg = null,
                del = null
            };
            findUnitArgs[2] = new findUnitArg()
            {
                argEnum = findUnitEnum.FREE,
                addArg = null,
                del = null
            };
            findUnitArgs[3] = new findUnitArg()
            {
                argEnum = findUnitEnum.BLOCKED,
                addArg = null,
                del = null
            };
       
            return findUnitArgs;
        }

        /// <summary>
        /// Among the three builders, only this one attaches a delegate, to its BUSY entry.
        /// </summary>
        private findUnitArg[] CreateCraftArgs()
        {
            findUnitArg[] findUnitArgs = new findUnitArg[5];
            findUnitArgs[0] = new findUnitArg()
            {
               argEnum = findUnitEnum.FREE,
               addArg = null,
               del = null
            };
            findUnitArgs[1] = new findUnitArg()
            {
                argEnum = findUnitEnum.COLLECTED,
                addArg = null,
                del = null
            };
            findUnitArgs[2] = new findUnitArg()
            {
                argEnum = findUnitEnum.BUSY,
                addArg = null,
                del = SearchUnit.SearchUnitModule.Instance.OpenShopWindow 
            };
            findUnitArgs[3] = new findUnitArg()
            {
                argEnum = findUnitEnum.UNFINISHED,
                addArg = null,
                del = null
            };
            findUnitArgs[4] = new findUnitArg()
            {
                argEnum = findUnitEnum.BLOCKED,
                addArg = null,
                del = null
            };
            return findUnitArgs;
        }

        private findUnitArg[] CreateBoostArgs()
        {
            findUnitArg[] findUnitArgs = new findUnitArg[5];
            findUnitArgs[0] = new findUnitArg()
            {
                argEnum = findUnitEnum.BUSY,
                addArg = null,
                del = null
            };
            findUnitArgs[1] = new findUnitArg()
            {
                argEnum = findUnitEnum.FREE,
                addArg = null,
                del = null
            };
            findUnitArgs[2] = new findUnitArg()
            {
                argEnum = findUnitEnum.COLLECTED,
                addArg = null,
                del = null
            };
            findUnitArgs[3] = new findUnitArg()
            {
                argEnum = findUnitEnum.UNFINISHED,
                addArg = null,
                del = null
            };
            findUnitArgs[4] = new findUnitArg()
            {
                argEnum = findUnitEnum.BLOCKED,
                addArg = null,
                del = null
            };

            return findUnitArgs;
        }

        /// <summary>
        /// Collect and Boost get their own orders; Craft, any other action and a missing parameter
        /// all use the craft order.
        /// </summary>
        public override UnitSearchResult NewFindUnit(List<int> sids, bool needCollect, string targetSid = "",
            OnHelpParameterNew helpParam = null)
        {
            findUnitArg[] findUnitArgs = null;
            if (helpParam != null)
            {
                switch (helpParam.ActionType)
                {
                    case ActionEnum.Collect:
                        findUnitArgs = CreateCollectArgs();
                        break;
                    case ActionEnum.Craft:
                        findUnitArgs = CreateCraftArgs();
                        break;
                    case ActionEnum.Boost:
                       findUnitArgs = CreateBoostArgs();
                        break;
                    default:
                        findUnitArgs = CreateCraftArgs();
                        break;
                }

            }
            else
            {
                findUnitArgs = CreateCraftArgs();
            }
         
            UnitSearchResult searchResult = SearchUnitModule.Instance.ChooseUnitBySids(sids, findUnitArgs);
            return searchResult;
        }

        /// <summary>
        /// Copies this sprite's main texture and alpha mask onto the outline material for every
        /// child renderer, so the outline keeps the field's look. Each call adds one more
        /// HighlightFieldOff handler to the hand's disposal event; HighlightFieldOff removes one.
        /// </summary>
        public void HighlightFieldOn()
        {
            Texture texColor = GetComponent<Renderer>().material.GetTexture("_MainTex");
            Texture textMask = GetComponent<Renderer>().material.GetTexture("_AlphaMask");
            foreach (var item in unitRenders)
            {
                item.material = outlineMaterial;
                item.material.SetTexture("_MainTex", texColor);
                item.material.SetTexture("_AlphaMask", textMask);
            }
            Hand.OnDisposeHand += HighlightFieldOff;
        }

        /// <summary>
        /// Spawns a message at the pointer, 10 units into the screen, shifted 5 units left in local
        /// space. It sets the shared static flag, so later messages stay blocked until an
        /// OpenPurchaseWindow coroutine clears it.
        /// </summary>
        public void GenerateHudText(string HudTextMessage)
        {
         
            if (isHudTextGenerated) { return; }

            Color textColor = Colors.HexToColor("e1826dff");
            Vector3 mousePos = InputController.InputPosition;
            mousePos.z = 10;

            Vector3 position = Camera.main.ScreenToWorldPoint(mousePos)-transform.position;

            Vector3 dropPos = position;
            GameObject text = HUDText.CreateTextUnparent(HudTextMessage, 1, dropPos, transform);
            text.transform.localPosition -= new Vector3(5f, 0.0f, 0.0f);
            HUDText.SetTextParams(text, textColor, 0.04f);
            isHudTextGenerated = true;

        }

        /// <summary>
        /// Restores the original material on every child renderer and detaches itself from the
        /// hand's disposal event.
        /// </summary>
        public void HighlightFieldOff()
        {
            foreach(var item in unitRenders)
            {
                item.material = ownMat;
            }
            Hand.OnDisposeHand -= HighlightFieldOff;
        }

        void IProduct.StartProduct()
        {
            Push(PushTriggers.StartProduct);
        }

        void IProduct.FinishProduct()
        {
            Push(PushTriggers.FinishProduct);
        }

        /// <summary>
        /// Harvests only a ready field when the hand was clicked with no item (inSid 0), and counts
        /// one harvest toward the fields leaderboard.
        /// </summary>
        public void OnHarvest(int inSid)
        {
            if (
                    unitState == UnitState.NeedCollect && 
                    Hand.instance.IsMouseClickOnHand && 
                    inSid != FeedSid && 
                    !ProductFieldWindow.plantsData.Contains(inSid) &&
                    inSid == 0
               )
            {
                Action("Gather");
                GameServicesManager.instance.ReportLeaderboardScore(LeaderboardType.Fields, 1);
            }
        }

        /// <summary>
        /// Feeding applies only to a growing field and only with the feed sid.
        /// </summary>
        public void OnFeed(int inSid)
        {
            if (inSid == FeedSid && unitState == UnitState.Product)
            {
                Action(inSid.ToString());
            }
        }

        /// <summary>
        /// Any sid listed in the planting window's plant list is passed on as a plant command; the
        /// state checks happen inside Action.
        /// </summary>
        public void OnPlant(int inSid)
        {
            if (ProductFieldWindow.plantsData.Contains(inSid))
            {
                Action(inSid.ToString());
            }
        }
    }
}
