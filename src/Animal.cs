/*
 * Models an animal unit that is fed a material, produces over a timed interval, and is then
 * collected for rewards. When its capacity runs out it levels up, or it is removed once its last
 * level is used. A click opens either a feed or harvest hand or a speed-up window, and a second
 * click within 0.2 s acts directly. Action("Feed") takes materials from Stock and sets crafted to
 * now plus the duration. StartWork then subscribes Tick and RefreshTime, which count _productTime
 * down until FinishWork sets NeedCollect. Collect pays out rewards and treasure, resets
 * formulaId[0] to "0" and decrements capacity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EventDrivenCore;
using UnityEngine;

public class Animal : Unit, IHandCaller, IProduct
{
    /// <summary>
    /// Returns the feed material sid, which is the first key of the current level's Obj table.
    /// </summary>
    public int takeSid 
    {
        get { return _materialProduct; }
    }

    #region UNITS
	/// <summary>
	/// Feed material sid for the current level; Start sets it and Collect replaces it after a
	/// level-up.
	/// </summary>
	private int _materialProduct;
	/// <summary>
	/// Marker shown above the sprite. MarkNeedFeed creates it lazily, and Collect nulls it so the
	/// next MarkNeedFeed builds a fresh one.
	/// </summary>
	private FeedSample _activeFeedSample;
	/// <summary>
	/// First key of the current level's Rew table; passed to the marker as the product to show.
	/// </summary>
	private int _productSid;
	/// <summary>
	/// Seconds left in production. Tick decrements it and RefreshTime recomputes it from crafted.
	/// </summary>
	private int _productTime;
	/// <summary>
	/// Unix start and finish of the current production, passed to the speed-up window; start equals
	/// finish minus the duration.
	/// </summary>
	private int _startTime;
	private int _finishTime;
	#endregion

	private Walk _walk;

	private GameDataModel.AnimalData _unitInfo;

	#region DOUBLE_CLICK
	/// <summary>
	/// True for 0.2 s after a click, while WaitToClick runs; a click in that window counts as a
	/// double click.
	/// </summary>
	private bool _waitDoubleClick;
	#endregion

	/// <summary>
	/// Filled by CheckEnough. OpenPurchaseWindow reads it, so CheckEnough must run first, as it
	/// does in both callers.
	/// </summary>
	private Dictionary<int, int> _need;

	#region UNITY
	public override void Start()
	{
		base.Start();
		_walk = gameObject.GetComponent<Walk>();
		_walk.walkCenter = replace.positionInGrid;
		_unitInfo = GameData.GetModel<GameDataModel.AnimalDataModel>().GetAnimal(sid);

		_unitDataObj = _unitInfo;

		// A unit restored from a save in the player's own world waits until all units load, then
		// resumes its saved crafted time and formula through StartWork. A unit bought from the
		// shop instead takes its capacity from Count, or from the level's Req entry when Count is
		// zero.
		if (!replace.fromShop)
		{
		    if (!(WorldManager.instance.IsFriendWorld))
		    {
                UnitsManager.instance.InvokedOnAllUnitsLoad += this.StartWorkOnAllUnitsLoad;
		    }
		}
		else
		{
			if (_unitInfo.Count == 0)
			{
				capacity = _unitInfo.Devel.Req[unitLevel].c;
			}
			else
			{
				capacity = _unitInfo.Count;
			}
		}

		// Walk levels are one-based: unitLevel 0 maps to SetLevel(1).
		_walk.SetLevel(unitLevel + 1);

        // First() throws if the level's Obj table is empty.
        _materialProduct = _unitInfo.Devel.Obj[unitLevel].Keys.First();

    }

    /// <summary>
    /// Removes the static event handlers so a destroyed animal is no longer ticked or refreshed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

    private void StartWorkOnAllUnitsLoad()
	{
		StartWork(0, crafted, formulaId[0]);
        // The handler unsubscribes itself so it runs only once.
        UnitsManager.instance.InvokedOnAllUnitsLoad -= this.StartWorkOnAllUnitsLoad;
    }
	#endregion

	public override bool OnHelp(object param)
	{
		// Pans the camera over two seconds to the animal, 2 units below its parent, then
		// highlights it and handles it as a click.
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash
		              (
			"x", transform.position.x,
			"y", transform.parent.transform.position.y - 2,
			"time", 2.0f
		));
		HighlightUtil.HighlightObject(this.gameObject, true, false, true, true, true);
		Clicked();

		return true;
	}
	#region INTERFACES
	//IHandCaller
	public void TakeHand(int inSid)
	{
		if (unitState == UnitState.NeedCollect && Hand.instance.IsMouseClickOnHand == true)
		{
			if (inSid != 259 && inSid == 0)
			{
				Action("Gather");
				return;
			}
		}

		// Feeding happens only when the hand carries this animal's material and the animal is idle
		// (None or Initializing).
		if (_materialProduct == inSid)
		{
            if (unitState == UnitState.None || unitState == UnitState.Initializing)
            {
                Action("Feed");
            }
		}
	}
	#endregion

	/// <summary>
	/// Ignored in a friend's world. While producing, the click goes to the base handler; in other
	/// states it opens the hand or window.
	/// </summary>
	public override void Clicked()
	{
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

		if (unitState == UnitState.Product)
		{
			base.Clicked();
		}
		else
		{
			OpenWindow();
		}
	}
	public override void OpenWindow()
	{
		// While producing, queues the speed-up window with the production's start and finish
		// times.
		if (unitState == UnitState.Product)
		{
			Hashtable contentParams = new Hashtable();
			contentParams.Add("startTime", _startTime);
			contentParams.Add("finishTime", _finishTime);

            WindowManager.instance.AddWindowToQueue(WindowUtility.speedWindowAnimal, WindowPriority.Low, contentParams);
		}
		else
		{
			if (replace != null)
			{
				if (!replace.isBlocked)
				{
					// A second click inside the 0.2 s window skips the hand and acts at once.
					if (_waitDoubleClick)
					{
						DoubleClick();
						return;
					}

					// Started by name so DoubleClick can stop it with the same string.
					StartCoroutine("WaitToClick");

					// NeedCollect shows a harvest hand with sid 0; every other state shows a feed
					// hand carrying _materialProduct.
					switch (unitState)
					{
						case UnitState.NeedCollect:
							Hand.instance.CreateHand(this, Hand.HandStates.Harvest, 0);
							break;
						default:
							Hand.instance.CreateHand(this, Hand.HandStates.Feed, _materialProduct);
							break;
					}
				}
			}
		}
	}

	private void DoubleClick()
	{
		if (!CheckEnough())
		{
			OpenPurchaseWindow();
			return; 
		}

		Hand.instance.HideHand();

		// Gathers when ready to collect, otherwise feeds.
		string actionStr = unitState.Equals(UnitState.NeedCollect) ? "Gather" : "Feed";
		Action(actionStr);
		// Stopping the timer and clearing the flag means a third click starts a new single-click
		// cycle.
		StopCoroutine("WaitToClick");
		_waitDoubleClick = false;
	}

	/// <summary>
	/// Rebuilds _need on each call from the current level's Obj table and asks Stock whether every
	/// amount is available.
	/// </summary>
	private bool CheckEnough()
	{
		DictInt_Int needDict = _unitInfo.Devel.Obj[unitLevel];
		_need = new Dictionary<int, int>();
		foreach (int id in needDict.Keys)
		{
			_need.Add(id, needDict[id]);
		}
		return Stock.instance.CheckMaterial(_need);
	}

	private IEnumerator WaitToClick()
	{
		_waitDoubleClick = true;
		float waitTime = 0.2f;
		yield return new WaitForSeconds(waitTime);

		_waitDoubleClick = false;
	}
	/// <summary>
	/// Ignored while producing. In NeedCollect, "Feed" is ignored; other strings punch the scale
	/// and collect the marker, and only "Gather" pays out rewards. In any other state the animal is
	/// fed if the materials suffice.
	/// </summary>
	public override void Action(string paramsString)
	{
		if (unitState == UnitState.Product)
		{
			return;
		}
		if (unitState == UnitState.NeedCollect)
		{
			if (paramsString == "Feed")
			{
				return;
			}

			iTween.PunchScale(gameObject, iTween.Hash
						      (
				"y", -0.2f,
				"time", 1.0f,
				"easetype", iTween.EaseType.easeOutElastic
			));

			_activeFeedSample.Collect();

			if (paramsString == "Gather")
			{
				Collect(false);
			}
		}
		else
		{
			Stock stock = Stock.instance;
			if (CheckEnough())
			{
				GameServicesManager.instance.ReportLeaderboardScore(LeaderboardType.Animals, 1);
				// Removes the exact amounts that CheckEnough just placed in _need.
				stock.TakeAll(_need);

				int nowTime = UnixTime.instance.GetNowTime();
				int t = 0;
				// A nonzero unit Duration overrides the per-level time. For example, with Duration
				// 0, Req[level].t 300 and now 1000, crafted becomes 1300.
				if (_unitInfo.Duration != 0)
				{
					t = _unitInfo.Duration;
				}
				else
				{
					t = _unitInfo.Devel.Req[unitLevel].t;
				}

				crafted = nowTime + t;

				ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, new Vector3(0, 0f, 0));

                DictInt_Int inData = _unitInfo.Devel.Obj[unitLevel];

                // Copies the table into a plain Dictionary for the falling-objects animation.
                var d = inData.Keys.ToDictionary(matSid => matSid, matSid => inData[matSid]);

				Treasures.instance.GenerateFallingObjects(d, gameObject);

				// Formula "1" marks a feeding in progress, so StartWork shows the product marker
				// and starts ticking.
				StartWork(0, crafted, "1");

				QuestManager.instance.CheckAction(type, "feed", sid, 1, 0.5f);
			}
			else
			{
				OpenPurchaseWindow();
			}
		}
	}

	public override void AfterPurchase()
	{
		// Only the first key of the level's Rew table is used as the product sid.
		DictInt_Int rew = _unitInfo.Devel.Rew[unitLevel];

        foreach (int sid in rew.Keys)
        {
            _productSid = sid;
            break;
        }
        

		MarkNeedFeed(false);
		_walk.SetLevel(unitLevel + 1);
	}

	#region UNITS

	/// <summary>
	/// Every 10 to 15 seconds it resumes walking, unless the unit came from the shop or its walk is
	/// stopped, then restarts itself. The loop lasts until the coroutine is stopped or the object
	/// is destroyed.
	/// </summary>
	public IEnumerator StartWalk()
	{
		float rndTime = UnityEngine.Random.Range(10f, 15f);
		yield return new WaitForSeconds(rndTime);

		if (!replace.fromShop)
		{
			if (!_walk.walkStoped)
			{
                _walk.StartWalk();
            }            
		}

		StartCoroutine(StartWalk());
	}
	public override void StartWork(int upgrade, int crafted, string fId)
	{
        base.StartWork(upgrade,crafted,fId);
        _finishTime = crafted;
        // Example: crafted 1300 and now 1100 give _productTime 200. A time already past gives a
        // negative value, which finishes on the next Tick.
        _productTime = crafted - UnixTime.instance.GetNowTime();

        GameDataModel.AnimalData unit = _unitInfo;
        DictInt_Int rew = unit.Devel.Rew[unitLevel];
        var keys = rew.Keys;

        foreach (var key in keys)
        {
            _productSid = key;
            break;
        }

        int t = 0;
        if (unit.Duration != 0)
        {
            t = unit.Duration;
        }
        else
        {
            t = unit.Devel.Req[unitLevel].t;
        }
        
        _startTime = _finishTime - t;

        // Formula "1" blocks clicks, adds a shine and shows the marker with the product; any other
        // id shows the marker without product data.
        if (fId == "1")
        {
            cantClick = true;
            ParticleManager.instance.GenerateParticle(ParticleType.Shining, transform, Vector3.zero, -5);
            MarkNeedFeed(true);

            formulaId[0] = fId;
        }
        else
        {
            MarkNeedFeed(false);
        }

        _walk.walkStoped = false;

        // An idle formula ("0", empty or absent) means nothing to count down, so ticking is not
        // started.
        if (CheckForStartTick())
        {
            return;
        }
       
        PrepareForStartTick();
    }

    private bool CheckForStartTick()
    {
        return (formulaId[0] == "0" || formulaId.Count == 0 || formulaId[0].Equals(string.Empty));
    }

    /// <summary>
    /// Subscribes the per-tick countdown and server resync, starts the walking loop, enters Product
    /// state and pushes the StartProduct trigger.
    /// </summary>
    private void PrepareForStartTick()
    {
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;

        StartCoroutine(StartWalk());

        unitState = UnitState.Product;

        ((IProduct) this).StartProduct();
    }

    private void StopWalk()
	{
		if (_walk != null)
		{
			_walk.StopWalk();
		}
	}

	/// <summary>
	/// Counts down one per tick and finishes on the tick after reaching zero. Starting at 200,
	/// ticks 1 to 200 bring it to 0, and tick 201 calls FinishWork.
	/// </summary>
	private void Tick()
	{
		if (_productTime > 0)
		{
			_productTime--;
		}
		else
		{
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            FinishWork();
		}
	}

	/// <summary>
	/// Stops walking and initializes the child FeedSample with the product sid and the remaining
	/// time.
	/// </summary>
	protected override void Product()
	{
		base.Product();
		StopWalk();

		FeedSample feedSample = GetComponentInChildren<FeedSample>();
		feedSample.Initialization(_productSid, _productTime);
	}

	/// <summary>
	/// Resets the formula and crafted, spends one capacity, then adds the level's Rew amounts and a
	/// treasure roll to Stock with bonus animations.
	/// </summary>
	public override void Collect(bool isConstruct)
	{
		_activeFeedSample = null;

		QuestManager.instance.CheckAction(type, "storage", sid, 1, 0.5f);

		formulaId[0] = "0";
		crafted = 0;
		capacity--;

		#region RESULT
		DictInt_Int rew = null;

        rew = _unitInfo.Devel.Rew[unitLevel];

		Dictionary<int, int> results = new Dictionary<int, int>();
		foreach (int matSid in rew.Keys) 
		{
			int count = rew[matSid];
			results.Add(matSid, count);
			
			QuestManager.instance.CheckAction(type, "storage", matSid, count, 0.5f);
		}
		
		Stock.instance.AddAll(results);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(results), transform.position + new Vector3(0f, 1f, 0f), true));

        unitState = UnitState.None;
		#endregion

		Dictionary<int, int> secretResults = new Dictionary<int, int>();

		// The final use of the last level rolls the unit's Treasure, and any other collection
		// rolls the level's tr. Example: with Req.Count 3, unitLevel 2 and capacity 0, Treasure is
		// used.
		string resultTreasure = capacity <= 0 && _unitInfo.Devel.Req.Count <= unitLevel + 1
			? _unitInfo.Treasure
			: _unitInfo.Devel.Req[unitLevel].tr;

		List<TreasuresItemVO> secretResultsList = Treasures.instance.Generate(resultTreasure, false, ref secretResults, Treasures.TreasureType.SIMPLE);
		Stock.instance.AddAll(secretResults);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(secretResultsList, transform.position + new Vector3(0f, 1f, 0f), true));

        // With capacity spent, the last level disables the collider, removes the unit from the
        // world and destroys the parent after 2 s. Earlier levels advance a level, take that
        // level's capacity and feed material, and play the smoke transition.
        if (capacity <= 0)
		{
			if (_unitInfo.Devel.Req.Count <= unitLevel + 1)
		    {
			    GetComponent<Collider>().enabled = false;
                WorldManager.instance.DestroyUnit(replace);
				Destroy(transform.parent.gameObject, 2f);
				return;
            }
			
			unitLevel++;
			capacity = _unitInfo.Devel.Req[unitLevel].c;
			_materialProduct = _unitInfo.Devel.Obj[unitLevel].Keys.First();

		    StartCoroutine(TransformationSmoke());
		}

		MarkNeedFeed(false);

		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

    private IEnumerator TransformationSmoke()
    {
        // The walk level switches 0.25 s after the smoke starts, so the change happens inside the
        // smoke.
        ParticleManager.instance.GenerateParticle(ParticleType.HideInSmoke, transform, Vector3.zero);

        yield return new WaitForSeconds(0.25f);

        _walk.SetLevel(unitLevel + 1);
    }

	/// <summary>
	/// Product runs before CompleteProduct because Product initializes the marker. The repeated
	/// unsubscribes cover calls that don't come through Tick.
	/// </summary>
	public override void FinishWork()
	{
		base.FinishWork();

	    _productTime = 0;
		Product();
		crafted = UnixTime.instance.GetNowTime();
        _activeFeedSample.CompleteProduct();
		unitState = UnitState.NeedCollect;
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;

        ((IProduct) this).FinishProduct();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

	/// <summary>
	/// After a server time sync, recomputes the remaining time from crafted so the local countdown
	/// matches server time; the marker updates only while producing.
	/// </summary>
	protected override void RefreshTime()
	{
        if (WorldManager.instance.IsFriendWorld)
        {
	        return;
        }

        _productTime = crafted - UnixTime.instance.GetNowTime();
	    
        if (unitState == UnitState.Product)
        {
            _activeFeedSample.RefreshTime(_productTime);
        }
	}
	#endregion

	/// <summary>
	/// Creates the marker once and parents it to the animal, 0.8 above the sprite's centre. It
	/// mirrors the marker's x scale to the animal's facing and sorts every non-cloud renderer above
	/// the animal. When product is true, it also loads the product sid and time into the marker.
	/// </summary>
	private void MarkNeedFeed(bool product)
	{
		if (_activeFeedSample == null)
		{
			GameObject newWalkMark = Instantiate(PrefabsManager.instance.feedSample, Vector3.zero, Quaternion.identity);
			_activeFeedSample = newWalkMark.GetComponent<FeedSample>();
			_activeFeedSample.tag = "Cloud";
			_activeFeedSample.background.GetComponent<SpriteRenderer>().sprite = _activeFeedSample.stage[0];

			newWalkMark.transform.parent = transform;

			//перемещаем марктеру в центр локального пространства спрайта
			SpriteRenderer sr = GetComponent<SpriteRenderer>();

			float x = sr.sprite.bounds.center.x;
			float y = sr.sprite.bounds.center.y + 0.8f;

			newWalkMark.transform.localPosition = new Vector3(x, y, 0);

			Vector3 scale = newWalkMark.transform.localScale;
			// If the animal's x scale is negative, the marker's x scale becomes negative too, so
			// the marker faces the same way.
			scale.x = Mathf.Abs(scale.x) * Mathf.Sign(transform.localScale.x);
			newWalkMark.transform.localScale = scale;

			newWalkMark.transform.localEulerAngles = Vector3.zero;
			newWalkMark.GetComponent<FeedSample>().sid = _productSid;
			newWalkMark.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(_materialProduct);


			SpriteRenderer[] spriteRenderers = newWalkMark.GetComponentsInChildren<SpriteRenderer>();

			foreach (SpriteRenderer spriteRenderer in spriteRenderers)
			{
				if (Cloud.CheckCloud(spriteRenderer))
				{
					continue;
				}

				spriteRenderer.sortingLayerName = sr.sortingLayerName;
				// Adding the animal's sorting order plus 2 keeps each marker layer above the
				// animal while keeping their own relative order.
				spriteRenderer.sortingOrder = sr.sortingOrder + spriteRenderer.sortingOrder + 2;
			}
		}

		if (product)
		{
			_activeFeedSample.Initialization(_productSid, _productTime);
		}
    }

    #region INTERFACES
    //IHandCaller

    public void OnHarvest(int inSid)
    {
        // Applies the same harvest gate as TakeHand.
        if (unitState == UnitState.NeedCollect && Hand.instance.IsMouseClickOnHand == true)
        {
            Action("Gather");
            return;
        }
    }


    /// <summary>
    /// Applies the same feed gate as TakeHand.
    /// </summary>
    public void OnFeed(int inSid)
    {
        if (_materialProduct == inSid)
        {
            if (unitState == UnitState.None || unitState == UnitState.Initializing)
            {
                Action("Feed");
            }
        }
    }

    /// <summary>
    /// Planting has no effect on animals.
    /// </summary>
    public void OnPlant(int inSid)
    {
        
    }

    #endregion


    /// <summary>
    /// Opens a purchase window for only the first missing material in _need, as left by the latest
    /// CheckEnough.
    /// </summary>
    private void OpenPurchaseWindow()
    {
        foreach (var item in _need)
        {
            if (!Stock.instance.CheckMaterial(item.Key, item.Value))
            {
                WindowManager.instance.helper.OpenPurchaseWindow(item.Key, WindowPriority.Normal, null);
                break;
            }
        }
    }

    public void ConfirmedSpeedUpByPercent(int boostTime, int startTime)
	{
		// Moves the finish time earlier by boostTime, mirrors it into upgrade, and saves the unit.
		crafted -= boostTime;
		startTime = crafted - _unitInfo.Duration;
		upgrade = crafted;
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }



    #region EventDriven

    /// <summary>
    /// Pushes the trigger through the event-driven base.
    /// </summary>
    void IProduct.StartProduct()
    {
        Push(PushTriggers.StartProduct);
    }

    void IProduct.FinishProduct()
    {
        Push(PushTriggers.FinishProduct);
    }

    #endregion

    /// <summary>
    /// Returns the sid of the product the animal yields.
    /// </summary>
    public int GetOutSid()
    {
        return _productSid;
    }
}
