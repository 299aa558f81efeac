/*
 * A unit that is built through instant upgrade steps and, once built, repeats a timed cycle that
 * produces a treasure bonus. StartWork chooses StartUpgrade or StartProduct. The product countdown
 * runs through Tick and ends in Product, which spawns a BonusItem child whose rewards Treasures
 * writes into refBonus. Collecting that bonus adds refBonus to Stock and restarts the cycle with a
 * new crafted time, while collecting an upgrade only clears the confirmation cloud. In a friend's
 * world, Start and Clicked stop early, so no timer starts and nothing is collected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Tribute : Unit, EventDrivenCore.IProduct {
	int startTime;
	int finishTime;
	int productTime;
	Animator animator;

	public GameDataModel.TributeData UnitInfo { get; set; }
	/// <summary>
	/// Holds the rewards for the current bonus: filled by GenerateAndInstantiateTreasure and
	/// emptied once collected.
	/// </summary>
	Dictionary<int, int> refBonus = new Dictionary<int, int>();

    public bool IsBuilded
    {
        get
        {
            return unitLevel >= openProductLevel;
        }
    }



    public override void Start()
    {
        base.Start();
        UnitInfo = GameData.GetModel<GameDataModel.TributeDataModel>().GetTribute(sid);
        animator = GetComponent<Animator>();

        maxLevel = UnitInfo.Devel.Obj.Count;
        openProductLevel = maxLevel;

        animator.SetInteger("Level", unitLevel);

        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        if (!IsBuilded)
        {
            CreateNotification(type);
        }
        else
        {
            // Resumes production from the saved crafted timestamp.
            StartWork(0, crafted, "0");
        }
	}

	public override void Clicked ()
	{
        base.Clicked();

        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        if (unitState == UnitState.NeedCollect)
		{
            Collect(IsBuilded);
		}
    }

    public override void OpenWindow()
    {
        Hashtable param = new Hashtable();

        if (!IsBuilded)
        {
            param.Add("data", UnitInfo.Devel);
            WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, param);
        }

        if (unitState == UnitState.Product)
        {
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, finishTime);
        }
    }

    public override void StartWork(int upgrade, int crafted, string fid)
    {
        base.StartWork(upgrade, crafted, fid);

        if (!IsBuilded)
        {
            StartUpgrade();
        }
        else
        {
            StartProduct();
        }
    }

    void StartUpgrade()
    {
        unitState = UnitState.Upgrade;
        if (upgrade != 0)
        {
            ConfirmUpgradeNotification();
            HideNotification();
        }
        // FinishWork sees the Upgrade state set above, so each upgrade step completes at once
        // through Upgrade.
        FinishWork();
    }

	void StartProduct()
	{
		unitState = UnitState.Product;

		((EventDrivenCore.IProduct)this).StartProduct();
		
		int nowTime = UnixTime.instance.GetNowTime();
		int time = 0;

		// crafted is an absolute finish time: with crafted 1000 and now 940, the countdown is 60
		// ticks, and a time already passed still waits 1 tick.
		finishTime = crafted;
		time = crafted - nowTime;
		
		if (time <= 0)
			time = 1;

		int productTime = UnitInfo.Time;
		// startTime and finishTime span one full production period and feed the speed-up window in
		// OpenWindow.
		startTime = finishTime - productTime;

		cantClick = true;
        this.productTime = time;
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;
    }

    void Tick()
    {
        // Unity's overloaded null check is true once the object is destroyed, so the static events
        // are released here.
        if (this == null)
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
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

	void ConfirmUpgradeNotification()
	{
		GameObject cloud = Instantiate(PrefabsManager.instance.constructConfirm);
		cloud.transform.parent = transform;
		var d = 2.3f;
		cloud.transform.localPosition = new Vector3(0, d, 0);
		cloud.transform.localEulerAngles = Vector3.zero;
		var sprites = cloud.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spr in sprites)
		{
			if (!Cloud.CheckCloud(spr))
			{
				// Non-cloud sprites are pushed two orders above the unit's own sprite so the
				// confirmation draws on top.
				spr.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + spr.sortingOrder + 2;
			}
		}
		cloud.GetComponent<ConstructConfirm>().Initialization(0);
	}


	protected override void Upgrade()
	{
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        unitLevel++;

        animator.SetInteger("Level", unitLevel);

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

	protected override void Product()
	{
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        ((EventDrivenCore.IProduct)this).FinishProduct();

        GenerateAndInstantiateTreasure();
    }

	public void GenerateAndInstantiateTreasure ()
	{
        // Only one bonus exists at a time, so a call while one is present does nothing.
        if (GetComponentInChildren<BonusItem>() != null)
        {
            return;
        }
        // Requires formulaId to already hold an element.
        formulaId[0] = "1";
		string treasure = UnitInfo.Treasure;

		Treasures.instance.Generate(treasure, false, ref refBonus, Treasures.TreasureType.SIMPLE);

		GameObject treasure_obj = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
		treasure_obj.transform.parent = transform;

		// Height is the sprite's pixel height times 0.01: an 80-pixel sprite gives 0.8, doubled to
		// 1.6, while 150 pixels give 1.5.
		float d = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f;
		if(d < 1f)
		{
			d *= 2;
		}
		treasure_obj.transform.localPosition = new Vector3(0, d, 0);
        treasure_obj.transform.localEulerAngles = Vector3.zero;
        var sprites = treasure_obj.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spr in sprites)
        {
            if (!Cloud.CheckCloud(spr))
            {
                spr.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                spr.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + spr.sortingOrder + 3;
            }
		}

		// Material 2 is preferred for the icon when it is among the rewards; otherwise the first
		// reward key is used, and First() throws if refBonus is empty.
		int definedSid = 2;
		if (!refBonus.Keys.Contains(2))
		{
			definedSid = refBonus.Keys.First();
		}

        int materialSprite = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(definedSid).Collection;

        //Берем код коллекции(если 0 - нет коллекции, 1, 2, 3 - номера родителей коллекций)
        // Если 0 - ставим обычный спрайт
        if (materialSprite != 0)
        {
            treasure_obj.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(materialSprite);
        }
        else
        {
            treasure_obj.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(definedSid);
        }
		BonusItem bonus_item = treasure_obj.GetComponent<BonusItem>();
		if (bonus_item != null) {
			bonus_item.SetPos (gameObject);
		}

		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	public override void FinishWork ()
	{
		switch (unitState)
		{
			case UnitState.Product:
				Product();
				break;
			case UnitState.Upgrade:
				Upgrade();
				break;
		}
	}

	public override void Collect (bool isConstruct)
	{
        // A built unit collects its bonus; otherwise the finished upgrade step is collected.
        if (IsBuilded)
        {
            CollectProduction();
        }
        else
        {
            CollectUpgrade();
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }


	private void CollectUpgrade()
	{
		if (GetComponentInChildren<ConstructConfirm>() != null)
		{
			Destroy(GetComponentInChildren<ConstructConfirm>().gameObject);
		}

		// Unless this step finished construction, the notification is recreated for the next step.
		if (!IsBuilded)
		{
			CreateNotification(type);
		}
	}



	private void CollectProduction()
	{
		if (GetComponentInChildren<ConstructConfirm>() != null)
		{
			Destroy(GetComponentInChildren<ConstructConfirm>().gameObject);

			// A leftover confirmation cloud means construction has just finished, and it is
			// replaced by the first bonus.
			GenerateAndInstantiateTreasure();
		}
		else if (GetComponentInChildren<BonusItem>() != null)
		{
			GetComponentInChildren<BonusItem>().MakeBonus(refBonus);
			Stock.instance.AddAll(refBonus);
			
			refBonus.Clear();
            int nowTime = UnixTime.instance.GetNowTime();
            // The next cycle ends one production period from now: with now 5000 and Time 3600,
            // crafted becomes 8600.
            crafted = nowTime + UnitInfo.Time;
			StartWork(0, crafted, "0");
		}
	}
	void EventDrivenCore.IProduct.StartProduct ()
	{
		Push(EventDrivenCore.PushTriggers.StartProduct);
	}

	void EventDrivenCore.IProduct.FinishProduct ()
	{
		Push(EventDrivenCore.PushTriggers.FinishProduct);
	}

    public override bool OnHelp(object param)
    {
        base.OnHelp(param);
        // Helping acts as a click, so a ready unit is collected.
        Clicked();
        return true;
    }
}
