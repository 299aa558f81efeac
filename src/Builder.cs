/*
 * Runs a building through construction levels and then a queue of crafting recipes whose ids sit
 * in formulaId, where "0" marks an upgrade in progress. StartWork, or StartWorkOnAllUnitsLoad
 * after loading, subscribes Tick and RefreshTime. Tick counts workTime down once per Timer tick,
 * and RefreshTime recomputes it from server time. When workTime reaches zero, Upgrade or Product
 * sets NeedCollect. Product chains into the next queued recipe, starting it from the previous
 * finish time, so time passed offline can finish several items at once. Collect then raises the
 * level, or grants finished recipes to Stock and trims them from the queue, and
 * WorldManager.UpdateUnit saves each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SearchUnit;
using UnityEngine;

public class Builder : Unit, EventDrivenCore.IProduct
{
	public delegate void buildingDelegate();

	public event Builder.buildingDelegate OnProduct;

	/// <summary>
	/// True once construction is over, that is once unitLevel is at least openProductLevel, the
	/// number of requirement entries. Below that the building shows construction notifications and
	/// windows.
	/// </summary>
	public bool IsBuilded
	{
		get
		{
			return this.unitLevel >= this.openProductLevel;
		}
	}

	public override void Start()
	{
		base.Start();
		this._spriteHeight = base.GetComponent<SpriteRenderer>().sprite.rect.height;
		this.currentQueueNumber = 0;
		UnitsManager.instance.AddBuilding();
		this._unitInfo = GameData.GetModel<GameDataModel.BuildingDataModels>().GetBuilding(this.sid);
		this.curWorkers = new List<Workers.TechnoModel>();
		this.animator = base.GetComponent<Animator>();
		this.helpFromQuest = false;
		base.GetComponent<Replace>().oldSortingLayerName = base.GetComponent<SpriteRenderer>().sortingLayerName;
		foreach (int num in this._unitInfo.Devel.Craft.Keys)
		{
			this.openProductLevel = num;
			break;
		}
		// This assignment decides the threshold. For example, 3 requirement entries make levels 0
		// to 2 construction levels, and level 3 enables production.
		this.openProductLevel = this._unitInfo.Devel.Req.Count;
		if (!base.replace.fromShop)
		{
			base.unitState = Unit.UnitState.None;
			// Saved work is resumed only after every unit has loaded. lastCrafted is taken from
			// the saved crafted time so the first queued recipe is timed from it.
			if (base.formulaId.Count > 0)
			{
				this.lastCrafted = this.crafted;
				UnitsManager.instance.InvokedOnAllUnitsLoad += this.StartWorkOnAllUnitsLoad;
			}
			else if (this.unitLevel < this.openProductLevel)
			{
				this.CreateNotification(this.type);
				this.UpdateSamplePosition();
			}
		}
		else
		{
			base.unitState = Unit.UnitState.None;
		}
		this.maxLevel = this._unitInfo.Devel.Obj.Count;
		this.animator.SetInteger("Level", this.unitLevel);
		// A positive workTime here comes from saved data, so the animator is put straight into its
		// producing state.
		if (this.workTime > 0)
		{
			this.animator.ResetTrigger("Ready");
			this.animator.SetTrigger("Product");
		}
		if (this.IsBuilded)
		{
			base.gameObject.GetComponent<CapsuleCollider>().enabled = false;
		}
	}

	/// <summary>
	/// Runs once: it unsubscribes itself at the end. The first queue entry decides between resuming
	/// an upgrade and resuming production.
	/// </summary>
	private void StartWorkOnAllUnitsLoad()
	{
		Timer.OnTick += this.Tick;
		if (base.formulaId[0] == "0")
		{
			this.StartUpgrade();
		}
		else
		{
			this.StartProduct();
		}
		UnixTime.OnServerTimeSync += this.RefreshTime;
		UnitsManager.instance.InvokedOnAllUnitsLoad -= this.StartWorkOnAllUnitsLoad;
	}

	public override bool NeedCheckZone
	{
		get
		{
			return false;
		}
	}

	public override bool OnHelp(object param)
	{
		base.StartCoroutine(this.help_cor(param));
		return true;
	}

	/// <summary>
	/// The level is raised to the building's configured start level and never lowered.
	/// </summary>
	public override void AfterPurchase()
	{
		if (!WorldManager.instance.IsTeachPhase)
		{
			base.AfterPurchase();
		}
		int start = this._unitInfo.Start;
		if (start > this.unitLevel)
		{
			this.unitLevel = start;
		}
		if (this.unitLevel < this.openProductLevel)
		{
			this.CreateNotification(this.type);
			this.UpdateSamplePosition();
		}
	}

	public override void Clicked()
	{
		if (this.IsBuilded && this.sid != 309)
		{
			base.gameObject.GetComponent<CapsuleCollider>().enabled = false;
		}
		this.Click();
	}

	/// <summary>
	/// In a friend's world clicks do nothing. Stored treasure is handed out before finished work is
	/// collected, and only when neither applies does the base click behaviour run.
	/// </summary>
	public void Click()
	{
		if (WorldManager.instance.IsFriendWorld)
		{
			return;
		}
		if (this._unitData.capacity > 0)
		{
			this.giveTreasure();
		}
		else if (base.unitState == Unit.UnitState.NeedCollect)
		{
			this.Collect(false);
		}
		else
		{
			base.Clicked();
		}
	}

	/// <summary>
	/// Each call spends one unit of capacity and adds one generated loot set to Stock. It also
	/// spawns the bonus visuals at the building and saves the unit.
	/// </summary>
	private void giveTreasure()
	{
		if (this._unitInfo.Treasure == string.Empty)
		{
			return;
		}
		if (this._unitData.capacity <= 0)
		{
			return;
		}
		this._unitData.capacity--;
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		List<TreasuresItemVO> loot_Items = Treasures.instance.Generate(this._unitInfo.Treasure, false, ref dictionary, Treasures.TreasureType.SIMPLE);
		Stock.instance.AddAll(dictionary);
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(loot_Items, base.transform.position, true));
		WorldManager.instance.UpdateUnit(base.replace.unitIsland.name, this);
	}

	/// <summary>
	/// During an upgrade the speed-up window gets the start and finish times. A finished building
	/// opens nothing, and an unfinished one queues the construction window with its development
	/// data.
	/// </summary>
	public override void OpenWindow()
	{
		Hashtable hashtable = new Hashtable();
		if (base.unitState == Unit.UnitState.Upgrade)
		{
			WindowManager.instance.helper.OpenSpeedWindow(this.startTime, this.finishTime);
			return;
		}
		if (this.unitLevel >= this.openProductLevel)
		{
			return;
		}
		hashtable.Add("data", this._unitInfo.Devel);
		WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, hashtable);
	}

	/// <summary>
	/// Each branch that starts work subscribes Tick and RefreshTime; Upgrade or the final Product
	/// unsubscribes them. The "0" branch writes to formulaId[0], so it needs a list that already
	/// holds an entry.
	/// </summary>
	public override void StartWork(int upgrade, int crafted, string fId)
	{
		WorldManager.instance.UpdateUnit(base.replace.unitIsland.name, this);
		if (fId == "0")
		{
			this.upgrade = upgrade;
			this.crafted = crafted;
			this.lastCrafted = this.crafted;
			base.formulaId[0] = "0";
			this.StartUpgrade();
			UnixTime.OnServerTimeSync += this.RefreshTime;
			Timer.OnTick += this.Tick;
		}
		else if (base.formulaId.Count == 0)
		{
			this.upgrade = upgrade;
			this.crafted = crafted;
			this.lastCrafted = this.crafted;
			base.formulaId.Add(fId);
			this.StartProduct();
			UnixTime.OnServerTimeSync += this.RefreshTime;
			Timer.OnTick += this.Tick;
		}
		else if (base.formulaId.Count == 1 && (base.formulaId[0] == string.Empty || base.formulaId[0] == "0"))
		{
			this.upgrade = upgrade;
			this.crafted = crafted;
			this.lastCrafted = this.crafted;
			base.formulaId[0] = fId;
			this.currentQueueNumber = 0;
			this.StartProduct();
			UnixTime.OnServerTimeSync += this.RefreshTime;
			Timer.OnTick += this.Tick;
		}
		else
		{
			// While a recipe is running, the new id is only appended. Product starts it when the
			// current item finishes.
			base.formulaId.Add(fId);
		}
	}

	/// <summary>
	/// From zero capacity the result is 2 (0 becomes 1, then 2). Otherwise it grows by one.
	/// </summary>
	public void OpenProductSlot()
	{
		if (capacity == 0)
		{
			capacity = 1;
		}
		capacity++;
	}

	/// <summary>
	/// Waits one frame first. It then collects any finished work and opens the production help
	/// window if the level is above 0, or the construction help window at level 0.
	/// </summary>
	private IEnumerator help_cor(object param)
	{
		yield return null;
		if (base.unitState == Unit.UnitState.NeedCollect)
		{
			this.Collect(false);
		}
		this.Clicked();
		OnHelpParameter hp = param as OnHelpParameter;
		JsonData incomeData = hp.jsonData;
		if (incomeData.Keys.Contains("event") && incomeData["event"].ToString() == "reward")
		{
			this.helpFromQuest = true;
		}
		else
		{
			this.helpFromQuest = false;
		}
		if (this.unitLevel > 0)
		{
			UnitWindowHelp.Instance.WindowHelpSub(hp.jsonData, UnitWindowHelp.WindowType.ProductionWindow);
		}
		else
		{
			UnitWindowHelp.Instance.WindowHelpSub(null, UnitWindowHelp.WindowType.ConstructionWindow);
		}
		yield break;
	}

	/// <summary>
	/// Timing example: lastCrafted 1000 and a recipe Time of 300 give finishTime 1300. At now 1200,
	/// workTime is 100. At now 1400, workTime clamps to 0 and Product runs at the end of this
	/// method.
	/// </summary>
	private void StartProduct()
	{
		((EventDrivenCore.IProduct)this).StartProduct();
		// An already finished, uncollected item keeps the NeedCollect state while the next recipe
		// runs.
		if (base.unitState != Unit.UnitState.NeedCollect)
		{
			base.unitState = Unit.UnitState.Product;
		}
		GameDataModel.CraftingData crafting = GameData.GetModel<GameDataModel.CraftingDataModels>().GetCrafting(int.Parse(base.formulaId[this.currentQueueNumber]));
		int time = crafting.Time;
		this.finishTime = this.lastCrafted + time;
		this.workTime = this.finishTime - UnixTime.instance.GetNowTime();
		if (this.workTime <= 0)
		{
			this.workTime = 0;
		}
		else if (this.specialEffect != null)
		{
			ParticleSystem.EmissionModule emission = this.specialEffect.emission;
			emission.enabled = true;
		}
		TopPanelBridge.UIPanel.Refresh();
		int time2 = crafting.Time;
		this.startTime = this.finishTime - time2;
		this.animator.ResetTrigger("Ready");
		this.animator.SetTrigger("Product");
		// One sample object is created per building. Later recipes are added to its existing
		// queue.
		if (this.materialSampleQueue == null)
		{
			this._material = UnityEngine.Object.Instantiate<GameObject>(PrefabsManager.instance.materialSampleQueue);
			this.materialSampleQueue = this._material.GetComponent<MaterialSampleQueue>();
			this.materialSampleQueue.Create(this, base.formulaId[this.currentQueueNumber], this.workTime);
			this.UpdateMaterialSample();
		}
		else
		{
			this.materialSampleQueue.Add(base.formulaId[this.currentQueueNumber], this.workTime);
		}
		if (this.workTime <= 0)
		{
			this.Product();
		}
	}

	/// <summary>
	/// upgrade holds the absolute finish timestamp. startTime is derived from the current level's
	/// requirement time so the speed window can show progress.
	/// </summary>
	private void StartUpgrade()
	{
		base.unitState = Unit.UnitState.Upgrade;
		this.finishTime = this.upgrade;
		this.workTime = this.upgrade - UnixTime.instance.GetNowTime();
		if (this.workTime <= 0)
		{
			this.workTime = 0;
		}
		else if (this._unitInfo.Devel.Obj[this.unitLevel].Keys.Contains(8))
		{
			TopPanelBridge.UIPanel.Refresh();
		}
		this.startTime = this.finishTime - this._unitInfo.Devel.Req[this.unitLevel].t;
		if (this.upgrade != 0)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(PrefabsManager.instance.constructConfirm);
			gameObject.transform.parent = base.transform;
			// The confirm marker sits at 0.9 of the scaled sprite height, for example a 200 pixel
			// sprite puts it at y 1.8.
			float num = this._spriteHeight * 0.01f * 0.9f;
			gameObject.transform.localPosition = new Vector3(0f, num, 0f);
			gameObject.transform.localEulerAngles = Vector3.zero;
			SpriteRenderer[] componentsInChildren = gameObject.GetComponentsInChildren<SpriteRenderer>();
			int num2 = 0;
			while (num2 < componentsInChildren.Length)
			{
				if (!Cloud.CheckCloud(componentsInChildren[num2]))
				{
					// Each non-cloud renderer is offset by the building's sorting order plus 2 so
					// it draws above the building.
					componentsInChildren[num2].sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + componentsInChildren[num2].sortingOrder + 2;
				}
				num2++;
			}
			gameObject.GetComponent<ConstructConfirm>().Initialization(this.workTime);
		}
		this.HideNotification();
		// An upgrade whose time has already passed is completed immediately through FinishWork's
		// upgrade branch.
		if (this.workTime == 0)
		{
			this.FinishWork();
		}
	}

	/// <summary>
	/// Each tick spends one unit of workTime. On the tick that finds it at zero, the work is
	/// completed according to the state, and in NeedCollect a nonzero upgrade decides between
	/// Upgrade and Product.
	/// </summary>
	private void Tick()
	{
		if (this.workTime > 0)
		{
			this.workTime--;
			return;
		}
		Unit.UnitState unitState = base.unitState;
		if (unitState == Unit.UnitState.Upgrade)
		{
			this.Upgrade();
			return;
		}
		if (unitState == Unit.UnitState.Product)
		{
			this.Product();
			return;
		}
		if (unitState != Unit.UnitState.NeedCollect)
		{
			return;
		}
		if (this.upgrade != 0)
		{
			this.Upgrade();
			return;
		}
		this.Product();
	}

	/// <summary>
	/// Recomputes the remaining time from finishTime and the server clock instead of trusting the
	/// tick count. A friend's world and idle units are skipped.
	/// </summary>
	protected override void RefreshTime()
	{
		if (WorldManager.instance.IsFriendWorld)
		{
			return;
		}
		if (base.unitState == Unit.UnitState.None)
		{
			return;
		}
		this.workTime = this.finishTime - UnixTime.instance.GetNowTime();
		if (base.unitState == Unit.UnitState.Product && this.materialSampleQueue != null)
		{
			this.materialSampleQueue.RefreshTime(this.workTime);
		}
	}

	/// <summary>
	/// Construction finished: the level itself rises only later in Collect, which checks the
	/// nonzero upgrade value.
	/// </summary>
	protected override void Upgrade()
	{
		base.Upgrade();
		TopPanelBridge.UIPanel.Refresh();
		base.unitState = Unit.UnitState.NeedCollect;
		UnixTime.OnServerTimeSync -= this.RefreshTime;
		Timer.OnTick -= this.Tick;
	}

	protected override void Product()
	{
		if (this.specialEffect != null)
		{
			ParticleSystem.EmissionModule emission = this.specialEffect.emission;
			emission.enabled = false;
		}
		TopPanelBridge.UIPanel.Refresh();
		// currentQueueNumber is both the count of finished, uncollected items and the index of the
		// next recipe. lastCrafted takes this finish time so the next item is timed from it, not
		// from now.
		this.currentQueueNumber++;
		this.lastCrafted = this.finishTime;
		base.unitState = Unit.UnitState.NeedCollect;
		((EventDrivenCore.IProduct)this).FinishProduct();
		// When more recipes wait, the timers stay subscribed. Otherwise they are removed and the
		// animator switches to the ready state.
		if (base.formulaId.Count > this.currentQueueNumber)
		{
			this.StartProduct();
		}
		else
		{
			this.replace.isStatic = false;
			UnixTime.OnServerTimeSync -= this.RefreshTime;
			Timer.OnTick -= this.Tick;
			this.animator.ResetTrigger("Product");
			this.animator.SetTrigger("Ready");
		}
	}

	/// <summary>
	/// A nonzero upgrade means a finished construction step. Otherwise the finished recipes at the
	/// front of the queue are granted.
	/// </summary>
	public override void Collect(bool isConstruct)
	{
		if (this.upgrade != 0)
		{
			ParticleManager.instance.GenerateConstructParticle(base.transform);
			this.unitLevel++;
			if (this.unitLevel < this.openProductLevel)
			{
				this.CreateNotification(string.Empty);
				this.UpdateSamplePosition();
			}
			this.upgrade = 0;
			this.animator.SetInteger("Level", this.unitLevel);
			// Rewards are read for the level just completed. For example, going from level 1 to 2
			// reads Rew[1].
			DictInt_Int rew = this._unitInfo.Devel.Rew[this.unitLevel - 1];
			Dictionary<int, int> dictionary = new Dictionary<int, int>(rew.Count);
			foreach (int key in rew.Keys)
			{
				dictionary.Add(key, rew[key]);
			}
			base.formulaId.Clear();
			ConstructConfirm componentInChildren = GetComponentInChildren<ConstructConfirm>();
			if (componentInChildren != null)
			{
				componentInChildren.Take(dictionary);
			}
			WorldManager.instance.UpdateUnit(base.replace.unitIsland.name, this);
			base.unitState = Unit.UnitState.None;
			return;
		}
		// Recipe collection goes ahead only through the material sample child. Without it, a
		// pending bonus item blocks the collect, or a cloud child receives the click instead.
		if (GetComponentInChildren<MaterialSampleQueue>())
		{
			GetComponentInChildren<MaterialSampleQueue>().Take();
		}
		else
		{
			if (GetComponentInChildren<BonusItem>())
			{
				return;
			}
			if (GetComponentInChildren<Cloud>())
			{
				GetComponentInChildren<Cloud>().MouseUp();
			}
			return;
		}
		this.crafted = this.lastCrafted;
		// Only the first currentQueueNumber entries are finished. Each one reports a storage
		// action to the quest system, where a failure is only logged, and then adds its output to
		// Stock.
		for (int i = 0; i < this.currentQueueNumber; i++)
		{
			GameDataModel.CraftingData crafting = GameData.GetModel<GameDataModel.CraftingDataModels>().GetCrafting(int.Parse(base.formulaId[i]));
			int output = crafting.Out;
			int count = crafting.Count;
			try
			{
				QuestManager.instance.CheckAction(this.type, "storage", output, count, 0f);
			}
			catch
			{
				Debug.LogError("No pair TYPE-EVENT in quest.json");
			}
			GameDataModel.MaterialsData material = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(output);
			// A lucky bag adds every item listed in each of its entries instead of the bag
			// material itself.
			if (material.Type == "Luckybag")
			{
				for (int j = 0; j < material.LuckyBagItems.Count; j++)
				{
					foreach (int itemKey in material.LuckyBagItems[j].Keys)
					{
						Stock.instance.Add(itemKey, material.LuckyBagItems[j][itemKey]);
					}
				}
			}
			else
			{
				Stock.instance.Add(output, count);
			}
		}
		// Example: with queue [A, B, C] and currentQueueNumber 2, A and B are granted, the queue
		// becomes [C] at index 0, and the state returns to Product.
		for (int k = 0; k < this.currentQueueNumber; k++)
		{
			base.formulaId.RemoveAt(0);
		}
		this.currentQueueNumber = 0;
		if (base.formulaId.Count == 0)
		{
			this.animator.ResetTrigger("Ready");
			this.crafted = 0;
			base.unitState = Unit.UnitState.None;
		}
		else
		{
			base.unitState = Unit.UnitState.Product;
		}
		WorldManager.instance.UpdateUnit(base.replace.unitIsland.name, this);
	}

	/// <summary>
	/// Speeds up the current work. For production, finishTime and crafted are pulled back by the
	/// remaining workTime so the item counts as finished now. For example, finishTime 1300 with
	/// workTime 100 becomes 1200, and the next item is timed from there.
	/// </summary>
	public override void FinishWork()
	{
		Unit.UnitState unitState = base.unitState;
		if (unitState != Unit.UnitState.Upgrade)
		{
			if (unitState == Unit.UnitState.NeedCollect || unitState == Unit.UnitState.Product)
			{
				this.finishTime -= this.workTime;
				this.crafted -= this.workTime;
				this.workTime = 0;
				this.materialSampleQueue.Finish();
				WorldManager.instance.UpdateUnit(base.replace.unitIsland.name, this);
				this.Product();
				if (this.OnProduct != null)
				{
					this.OnProduct();
				}
			}
		}
		else
		{
			SoundManager.Instance.PlaySingle("FinishBuilding");
			this.Upgrade();
			// A nonzero upgrade value makes the following Collect take the construction branch.
			this.upgrade = UnixTime.instance.GetNowTime();
			GetComponentInChildren<ConstructConfirm>().CompleteProduct();
		}
	}

	/// <summary>
	/// For example, a boost of 60 with workTime 100 leaves 40 and moves finishTime, crafted and
	/// lastCrafted 60 earlier. The sample queue timer is shortened by the same amount and the unit
	/// is saved.
	/// </summary>
	public void TakeAwayProductLeftTime(int boostTime)
	{
		this.workTime -= boostTime;
		this.finishTime -= boostTime;
		this.crafted -= boostTime;
		this.lastCrafted = this.crafted;
		this.materialSampleQueue.TakeOffProductTime(boostTime);
		this.GenerateHudText(boostTime);
		WorldManager.instance.UpdateUnit(base.replace.unitIsland.name, this);
	}

	/// <summary>
	/// Shows the boosted time as green floating text, for example "- " followed by the formatted
	/// time. The object is then placed at the building's position.
	/// </summary>
	private void GenerateHudText(int boostTime)
	{
		Color green = Color.green;
		Vector3 mousePosition = InputController.InputPosition;
		mousePosition.z = 10f;
		Vector3 relativePosition = Camera.main.ScreenToWorldPoint(mousePosition) - base.transform.position;
		Vector3 position = relativePosition;
		GameObject gameObject = HUDText.CreateTextUnparent("- " + TimeConverter.timeToCuts(boostTime), base.GetComponent<SpriteRenderer>().sortingOrder, position, base.transform, true);
		gameObject.transform.position = base.transform.position;
		HUDText.SetTextParams(gameObject, green, 0.04f);
	}

	/// <summary>
	/// Parents the sample to the building at x 0.25 and y = sprite height × 0.018 × 0.7, for
	/// example 2.52 for a 200 pixel sprite. Its renderers are moved to the building's stored
	/// sorting layer, 2 orders above the building.
	/// </summary>
	private void UpdateMaterialSample()
	{
		this._material.transform.parent = base.transform;
		float num = this._spriteHeight * 0.018f * 0.7f;
		this._material.transform.localPosition = new Vector3(0.25f, num, 0f);
		this._material.transform.localEulerAngles = Vector3.zero;
		SpriteRenderer[] componentsInChildren = this._material.GetComponentsInChildren<SpriteRenderer>();
		int num2 = 0;
		while (num2 < componentsInChildren.Length)
		{
			if (!Cloud.CheckCloud(componentsInChildren[num2]))
			{
				componentsInChildren[num2].sortingLayerName = base.GetComponent<Replace>().oldSortingLayerName;
				componentsInChildren[num2].sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + componentsInChildren[num2].sortingOrder + 2;
			}
			num2++;
		}
		this.UpdateSamplePosition();
	}

	/// <summary>
	/// Stopping by name before starting keeps only one poll running at a time.
	/// </summary>
	private void UpdateSamplePosition()
	{
		base.StopCoroutine("LazySampleUpdate");
		base.StartCoroutine("LazySampleUpdate");
	}

	/// <summary>
	/// Polls every 0.1 seconds for about 3 seconds in total. If the sprite height changes, for
	/// example after the animator swaps the level sprite, the notification and material sample are
	/// repositioned once and the poll ends. Repositioning the sample starts a fresh poll measured
	/// from the new height.
	/// </summary>
	private IEnumerator LazySampleUpdate()
	{
		float secondsToWait = 3f;
		SpriteRenderer buildingSprite = base.GetComponent<SpriteRenderer>();
		float firstSpriteHeight = this._spriteHeight;
		while (secondsToWait > 0f)
		{
			yield return new WaitForSeconds(0.1f);
			secondsToWait -= 0.1f;
			this._spriteHeight = buildingSprite.sprite.rect.height;
			if (firstSpriteHeight != this._spriteHeight)
			{
				NotificationSample ns = base.GetComponentInChildren<NotificationSample>();
				if (ns)
				{
					ns.SetPos(base.gameObject);
				}
				if (this._material)
				{
					this.UpdateMaterialSample();
				}
				break;
			}
		}
		yield break;
	}

	/// <summary>
	/// Builds six search criteria and passes them in this order to ChooseUnitBySids. Every
	/// criterion except the last carries a level condition.
	/// </summary>
	public override SearchUnitModule.UnitSearchResult FindUnit(List<int> sids, bool needCollect, string targetSid = "")
	{
		SearchUnitModule.findUnitArg[] array = null;
		array = new SearchUnitModule.findUnitArg[6];
		SearchUnitModule.findUnitEnum[] value = new SearchUnitModule.findUnitEnum[]
		{
			SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO
		};
		array[0] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.FREE,
			addArg = value,
			del = null
		};
		array[1] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
			addArg = value,
			del = null
		};
		SearchUnitModule.findUnitEnum[] value2 = new SearchUnitModule.findUnitEnum[]
		{
			SearchUnitModule.findUnitEnum.UNIT_LVL_ZERO
		};
		array[2] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
			addArg = value,
			del = null
		};
		array[3] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.BUSY,
			addArg = value,
			del = null
		};
		array[4] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.UNFINISHED,
			addArg = value2,
			del = null
		};
		array[5] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.BLOCKED,
			addArg = null,
			del = null
		};
		return SearchUnitModule.Instance.ChooseUnitBySids(sids, array, targetSid);
	}

	/// <summary>
	/// The explicit interface methods only push the matching trigger. StartProduct and Product call
	/// them through casts.
	/// </summary>
	void EventDrivenCore.IProduct.StartProduct()
	{
		base.Push(EventDrivenCore.PushTriggers.StartProduct);
	}

	void EventDrivenCore.IProduct.FinishProduct()
	{
		base.Push(EventDrivenCore.PushTriggers.FinishProduct);
	}

	public override Unit.UnitCratedType GetCraftedType()
	{
		return Unit.UnitCratedType.Recipe;
	}

	/// <summary>
	/// Instance of the material sample prefab that holds materialSampleQueue.
	/// </summary>
	private GameObject _material;

	public ParticleSystem specialEffect;

	[HideInInspector]
	public int lastCrafted;

	private MaterialSampleQueue materialSampleQueue;

	/// <summary>
	/// Number of finished items awaiting collection, and the index in formulaId of the recipe being
	/// worked.
	/// </summary>
	private int currentQueueNumber;

	/// <summary>
	/// Remaining work, counted down one per Timer tick and reset from server time by RefreshTime.
	/// </summary>
	public int workTime;

	private int startTime;

	/// <summary>
	/// Absolute finish time, in UnixTime.GetNowTime units, of the current upgrade or recipe.
	/// </summary>
	private int finishTime;

	/// <summary>
	/// Height in pixels of the current sprite's rect, used to place the markers above the building.
	/// </summary>
	private float _spriteHeight;

	private bool helpFromQuest;

	private Animator animator;

	private GameDataModel.BuildingData _unitInfo;

	private List<Workers.TechnoModel> curWorkers;
}
