using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Singledecor : Unit {
	public ParticleSystem specialEffect;
	MaterialSampleQueue materialSampleQueue;
	private GameDataModel.SingledecorData unitInfo;
	int currentQueueNumber;
	public int workTime;
	int startTime;
	int finishTime;
	Animator animator;

    bool IsBuilded
    {
        get
        {
            return unitLevel >= openProductLevel;
        }
    }

	public override void Start () {
        base.Start();

        unitInfo = GameData.GetModel<GameDataModel.SingledecorDataModel>().GetSingledecor(sid);
        animator = GetComponent<Animator>();
        GetComponent<Replace>().oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;

        maxLevel = unitInfo.Devel.Obj.Count;
        openProductLevel = maxLevel;

        animator.SetInteger("Level", unitLevel);

        if (unitLevel >= maxLevel && unitInfo.deleteAfterUpgrade)
        {
            DeleteUnitAfterAnim();
        } 

        if (!IsBuilded)
        {
            CreateNotification(type);
        }
	}

    public override bool OnHelp(object param)
    {
        base.OnHelp(null);

        RaycastThrow.Instance.pickedUnit = gameObject;
        Clicked();

        return true;
    }

    public override void AfterPurchase()
    {
        if (unitLevel < openProductLevel)
        {
            CreateNotification(type);
        }
    }

	public override void Clicked ()
	{
        Click();
    }

    public void Click()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

#if UNITY_EDITOR
        Debug.Log("!! singledecor click");
#endif
        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        else
        {
            base.Clicked();
        }
    }

	public override void OpenWindow ()
	{
        Hashtable param = new Hashtable();

		if(unitLevel < openProductLevel)
		{
			param.Add("data", unitInfo.Devel);
			WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, param);
		}
		else
		{
			WindowManager.instance.helper.OpenSimpleWindow(sid, WindowPriority.Normal, null, SimpleWindowType.Singledecor);
		}
    }

	public override void StartWork (int upgrade, int crafted, string fId)
	{
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

       
        if (fId == "0")
        {
            this.upgrade = upgrade;
            formulaId[0] = "0";
            StartUpgrade();
            UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
        }
        else
        {
            formulaId.Add(fId);
		}
	}

	void StartProduct()
	{
		((EventDrivenCore.IProduct)this).StartProduct();

        if (unitState != UnitState.NeedCollect)
        {
            unitState = UnitState.Product;
        }
		

		GameDataModel.CraftingData craftInfo = GameData.GetModel<GameDataModel.CraftingDataModels>().GetCrafting(int.Parse(formulaId[currentQueueNumber]));
		int productTime = craftInfo.Time;

        finishTime = UnixTime.instance.GetNowTime() + productTime;
        workTime = finishTime - UnixTime.instance.GetNowTime();
		if (workTime <= 0)
			workTime = 0;
		else{
			if(specialEffect != null)
			{
				var particles = specialEffect.emission;
				particles.enabled = true;
			}
		}
	}

    void StartUpgrade()
    {
        unitLevel++;
        animator.SetInteger("Level", unitLevel);
        unitState = UnitState.Upgrade;
        finishTime = upgrade;
        workTime = upgrade - UnixTime.instance.GetNowTime();
        if (workTime <= 0)
        {
            workTime = 0;
        }

        startTime = finishTime - 1;

        if (upgrade != 0)
        {
            GameObject cloud = Instantiate(PrefabsManager.instance.constructConfirm);
            cloud.transform.parent = transform;
            var d = 0.009f;
            cloud.transform.localPosition = new Vector3(0, d, 0);
            cloud.transform.localEulerAngles = Vector3.zero;
            var sprites = cloud.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spr in sprites)
            {
                if (!Cloud.CheckCloud(spr))
                {
                    spr.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + spr.sortingOrder + 2;
                }
			}
            
			cloud.GetComponent<ConstructConfirm>().Initialization(workTime);
        }

        HideNotification();

        if (workTime == 0)
        {
            FinishWork();
        }
    }

    void Tick()
    {
        if (workTime > 0)
        {
			workTime--;
        }else
		{
			switch (unitState)
			{
				case UnitState.Upgrade:
					Upgrade();
					break;
                case UnitState.Product:
					Product();
					break;
                case UnitState.NeedCollect:
                    if (upgrade != 0)
                    {
                        Upgrade();
                    }
                    else
                    {
                        Product();
                    }
					break;
			}
		}
    }

	protected override void Upgrade()
	{
		base.Upgrade();
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;

        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

	protected override void Product()
	{
		if(specialEffect != null)
		{
			var particles = specialEffect.emission;
			particles.enabled = false;
		}
        TopPanelBridge.UIPanel.Refresh();
		currentQueueNumber++;
        unitState = UnitState.NeedCollect;
        ((EventDrivenCore.IProduct)this).FinishProduct();

        if (formulaId.Count > currentQueueNumber)
        {
            StartProduct();
        }
        else
        {
            replace.isStatic = false;

            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
        }
	}

	void DeleteUnitAfterAnim()
	{
		replace.FreeAfterDelete();
		replace.DeleteUnit();
	}

	public override void Collect (bool isConstruct)
	{
		if (upgrade != 0)
		{
			ParticleManager.instance.GenerateConstructParticle(transform);

			if (unitLevel < openProductLevel)
			{
				CreateNotification(string.Empty);
			}
			upgrade = 0;

			DictInt_Int craftCoins = unitInfo.Devel.Rew[unitLevel-1];
			Dictionary<int, int> rewarded = new Dictionary<int, int>(craftCoins.Count);
			foreach (int key in craftCoins.Keys)
				rewarded.Add(key, craftCoins[key]);

			Stock.instance.AddAll(rewarded);
			Hashtable param = new Hashtable();
			param.Add("id", sid);
			param.Add("SingledecorUpgradeReward", rewarded);

			if(unitLevel >= maxLevel)
			{
				animator.SetTrigger("End");
				WindowManager.instance.AddWindowToQueue(WindowUtility.singledecorRewardWindow, WindowPriority.Normal, param);
			}

			formulaId.Clear();

            ConstructConfirm cloud = GetComponentInChildren<ConstructConfirm>();
            if (cloud != null)
            {
                cloud.Take(rewarded);
            }

            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);


            unitState = UnitState.None;
        }
        else
        {
            MaterialSampleQueue materialSampleQueue = GetComponentInChildren<MaterialSampleQueue>();
            if (materialSampleQueue)
            {
                materialSampleQueue.Take();
            }
            else
            {
                BonusItem bonusItem = GetComponentInChildren<BonusItem>();
                if (bonusItem)
                {
                    return;
                }
                else
                {
                    Cloud cloud = GetComponentInChildren<Cloud>();
                    if (cloud)
                    {
                        cloud.MouseUp();
                    }
                    return;
                }
            }
            for (int i = 0; i < currentQueueNumber; i++)
			{
				GameDataModel.CraftingData craftInfo = GameData.GetModel<GameDataModel.CraftingDataModels>().GetCrafting(int.Parse(formulaId[i]));
				int productId = craftInfo.Out;
				int productCount = craftInfo.Count;
				try
				{
					QuestManager.instance.CheckAction(type, "storage", productId, productCount);
				}
				catch{
					Debug.LogError("No pair TYPE-EVENT in quest.json");
				}

				//Если полученый ресурс - лакибаг, тогда производим добавление вместо лакибага ресурсы из лакибага
				GameDataModel.MaterialsData materialInfo = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(productId);
				if(materialInfo.Type == "Luckybag")
				{
					for (int d = 0; d < materialInfo.LuckyBagItems.Count; d++)
					{
						foreach (int key in materialInfo.LuckyBagItems[d].Keys)
							Stock.instance.Add(key, materialInfo.LuckyBagItems[d][key]);
					}
				}
				else
				{
					Stock.instance.Add(productId, productCount);
				}
			}
			for (int i = 0; i < currentQueueNumber; i++)
			{
				formulaId.RemoveAt(0);
			}
			currentQueueNumber = 0;

			if (formulaId.Count == 0)
				unitState = UnitState.None;
			else
				unitState = UnitState.Product;

			WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
		}
	}

	public override void FinishWork ()
	{
		switch (unitState)
		{
			case UnitState.Upgrade:
				SoundManager.Instance.PlaySingle("FinishBuilding");
				Upgrade();
				upgrade = UnixTime.instance.GetNowTime();
				ConstructConfirm confirm = GetComponentInChildren<ConstructConfirm>();
				if (confirm != null)
				{
					confirm.CompleteProduct();
				}

				break;
			case UnitState.Product:
			case UnitState.NeedCollect:
				finishTime -= workTime;
                crafted -= workTime;
                workTime = 0;
				materialSampleQueue = GetComponentInChildren<MaterialSampleQueue>();
				if (materialSampleQueue)
				{
					materialSampleQueue.Finish();
				}
				WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

				Product();

				break;
		}
	}

    void OnDisable()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }
}
