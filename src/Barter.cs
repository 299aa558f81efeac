/*
 * Runs a building unit that is upgraded one level at a time until it reaches the number of
 * development entries in its data. Once built, a click opens a barter window instead of the
 * construction or speed-up window. In the player's own world, Start waits until all units have
 * loaded before resuming a saved upgrade. StartUpgrade then counts down through Tick, FinishWork
 * sets NeedCollect, and the next click runs Collect, which raises the level. In a friend's world,
 * clicks go to GuestClicked instead. OnHelp stores a digit-only id that OpenBarterWindow passes
 * once as the window's target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using LitJson;
using UnityEngine;


public class Barter : Unit
{
	private Animator _animator;
	private Hashtable searchParam = new Hashtable();

	private BarterUnitData unitInfo;

	private Dictionary<int, int> guestBonus;
	private Dictionary<int, int> refBonus = new Dictionary<int, int>();

	private int workTime;
	private int startTime;
	private int finishTime;

	private float _spriteHeight;

	private string matSid = null;

	/// <summary>
	/// True once unitLevel reaches openProductLevel. For example, with three development entries,
	/// levels 0 to 2 are still under construction.
	/// </summary>
	private bool IsBuilded
	{
		get { return unitLevel >= openProductLevel; }
	}

	public override void Start()
	{
		base.Start();
		// Gives LazySampleUpdate a starting height, so it can tell when the animator has swapped
		// the sprite.
		_spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;
		unitInfo = GameData.GetModel<BarterUnitModel>().GetBarter(sid);
		_animator = GetComponent<Animator>();
		_animator.SetInteger("Level", unitLevel);
		// Must be set before IsBuilded is read below.
		openProductLevel = unitInfo.Devel.Obj.Count;
		if (!replace.fromShop)
		{
			// The handler removes itself after its first call, so a saved upgrade is resumed only
			// once, after the whole world has loaded.
			if (!WorldManager.instance.IsFriendWorld)
				UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
			else if (IsBuilded)
				CreateBonusData();
			if (!IsBuilded)
				CreateNotification(type);
		}
	}

	private void StartWorkOnAllUnitsLoad()
	{
		StartWork(upgrade, crafted, formulaId[0]);
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
	}

	public override void AfterPurchase()
	{
		iTween.MoveTo(Camera.main.gameObject,
			iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2f, "time", 2f));
		Clicked();
		if (IsBuilded)
			return;
		CreateNotification(type);
		UpdateSamplePosition();
	}

	public override void Clicked()
	{
		if (WorldManager.instance.IsFriendWorld)
		{
			GuestClicked(unitInfo.Treasure);
			return;
		}

		if (unitState == UnitState.NeedCollect)
			Collect(false);
		else
			base.Clicked();
	}

	public override void OpenWindow()
	{
		if (IsBuilded)
		{
			OpenBarterWindow();
		}
		else
		{
			if (unitState == UnitState.Upgrade)
				WindowManager.instance.helper.OpenSpeedWindow(startTime, finishTime);
			else
			{
				var hash = new Hashtable();
				hash.Add("data", unitInfo.Devel);
				WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, hash);
			}
		}
	}

	private void OpenBarterWindow()
	{
		// The target id is used only once. The parameters are cleared and matSid is reset, so a
		// later plain click opens the window with no target.
		if (matSid != null)
		{
			searchParam.Add("target", int.Parse(matSid));
			WindowManager.instance.AddWindowToQueue(WindowUtility.barterWindow, WindowPriority.Normal, searchParam);
			searchParam.Clear();
			matSid = null;
		}
		else
		{
			WindowManager.instance.AddWindowToQueue(WindowUtility.barterWindow, WindowPriority.Normal, null);
		}
	}

	/// <summary>
	/// With fId "0", a nonzero upgrade timestamp starts the upgrade timer, and zero returns without
	/// saving. Any other fId saves the unit straight away.
	/// </summary>
	public override void StartWork(int upgrade, int crafted, string fId)
	{
		base.StartWork(upgrade, crafted, fId);
		if (fId == "0")
		{
			if (upgrade != 0)
				StartUpgrade();
			else
				return;
		}

		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	/// <summary>
	/// Counts the remaining seconds down on each timer tick. At zero it calls FinishWork, which
	/// unsubscribes this handler.
	/// </summary>
	void Tick()
	{
		if (workTime > 0)
			workTime--;
		else
			FinishWork();
	}

	protected override void RefreshTime()
	{
		if (WorldManager.instance.IsFriendWorld)
			return;

		// Recomputes the remaining time from the synced server time, so a drifting local countdown
		// is corrected.
		workTime = finishTime - UnixTime.instance.GetNowTime();
	}

	void StartUpgrade()
	{
		unitState = UnitState.Upgrade;
		// upgrade holds the finish time as a Unix timestamp. For example, a finish of 1000 with
		// now at 940 gives 60 seconds. A finish already in the past is clamped to 0 and completes
		// at the end of this method.
		finishTime = upgrade;

		workTime = upgrade - UnixTime.instance.GetNowTime();
		if (workTime <= 0)
			workTime = 0;
		else if (unitInfo.Devel.Obj[unitLevel].Keys.Contains(8))
			TopPanelBridge.UIPanel.Refresh();

		try
		{
			// startTime and finishTime are what OpenWindow hands to the speed window while the
			// upgrade runs.
			startTime = finishTime - 1;
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}

		if (upgrade != 0)
		{
			GameObject confirm = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity);
			confirm.transform.parent = transform;
			// The sprite height in pixels times 0.01 gives world units, and 0.9 places the timer
			// just below the top. For example, a 200-pixel sprite gives 1.8.
			float offset = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * .9f;
			confirm.transform.localPosition = new Vector3(0, offset, 0);
			confirm.transform.localEulerAngles = Vector3.zero;

			var timer = confirm.GetComponent<ConstructConfirm>();

			timer.Initialization(workTime);

			HideNotification();
			formulaId[0] = "0";

			timer.SetPos(gameObject);
		}

		// FinishWork, OnEndUpgrade and DeleteUnit each remove these subscriptions again.
		UnixTime.OnServerTimeSync += RefreshTime;
		SubscribeTimer(true, Tick);

		// Runs after subscribing, so an already-elapsed upgrade completes at once and FinishWork's
		// unsubscribe has something to remove.
		if (workTime == 0)
			FinishWork();
	}

	void OnEndUpgrade()
	{
		SoundManager.Instance.PlaySingle("FinishBuilding");
		UnixTime.OnServerTimeSync -= RefreshTime;
		SubscribeTimer(false, Tick);
		TopPanelBridge.UIPanel.Refresh();
		unitState = UnitState.NeedCollect;
	}

	/// <summary>
	/// Uses the Shake string when present and otherwise the Treasure string. Treasures.Generate
	/// fills refBonus from it.
	/// </summary>
	private void CreateBonusData()
	{
		string bonusStr = unitInfo.Shake;
		if (string.IsNullOrEmpty(bonusStr))
			bonusStr = unitInfo.Treasure;
		Treasures.instance.Generate(bonusStr, false, ref refBonus);
	}

	private void InstantiateBonusItem()
	{
		GameObject bonusItem = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
		bonusItem.transform.parent = transform;
		float offset = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f;
		// Short sprites get twice the offset. For example, an 80-pixel sprite gives 0.8, which
		// becomes 1.6.
		if (offset < 1f)
			offset *= 2;
		bonusItem.transform.localPosition = new Vector3(0, offset, 0);
		bonusItem.transform.localEulerAngles = Vector3.zero;

		SpriteRenderer[] rends = bonusItem.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer rend in rends)
		{
			if (!Cloud.CheckCloud(rend))
			{
				rend.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
				// Non-cloud child renderers are drawn on the building's layer, three orders above
				// the building plus their own order.
				rend.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + rend.sortingOrder + 3;
			}
		}

		// Shows material 2 if the bonus contains it, and otherwise the first key. The material's
		// collection sprite is used when its collection id is nonzero.
		int targetMatId = 2;
		if (!guestBonus.Keys.Contains(2))
			targetMatId = guestBonus.Keys.First();
		int matCol = GameData.GetModel<MaterialsDataModel>().GetMaterial(targetMatId).Collection;
		if (matCol != 0)
		{
			bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(matCol);
		}
		else
		{
			bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(targetMatId);
		}

		var bonusItemComp = bonusItem.GetComponent<BonusItem>();
		if (bonusItemComp != null)
		{
			bonusItemComp.SetPos(gameObject);
		}
	}

	/// <summary>
	/// isConstruct is ignored: collecting always finishes the upgrade and then saves the unit.
	/// </summary>
	public override void Collect(bool isConstruct)
	{
		CollectUpgrade();

		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	/// <summary>
	/// Clears the upgrade timestamps, raises the level and removes the construct timer. The
	/// animator then gets the new level. While still below the built level, the next stage's
	/// notification is shown.
	/// </summary>
	void CollectUpgrade()
	{
		ParticleManager.instance.GenerateConstructParticle(transform);

		unitState = UnitState.None;
		upgrade = 0;
		crafted = 0;
		unitLevel++;
		GetComponentInChildren<ConstructConfirm>().MouseUp();
		Destroy(GetComponentInChildren<ConstructConfirm>().gameObject);
		_animator.SetInteger("Level", unitLevel);
		if (!IsBuilded)
		{
			CreateNotification(type);
			formulaId[0] = "0";
			UpdateSamplePosition();
		}
		else
		{
			HideNotification();
		}
	}

	private void UpdateSamplePosition()
	{
		// Stopping by name first keeps a single polling loop running.
		StopCoroutine("LazySampleUpdate");
		StartCoroutine("LazySampleUpdate");
	}

	/// <summary>
	/// Polls every 0.1 seconds for about 3 seconds, roughly 30 steps. Whenever the sprite height
	/// differs from the starting one, it repositions the notification sample, catching an animator
	/// sprite swap that arrives late.
	/// </summary>
	private IEnumerator LazySampleUpdate()
	{
		float secondsToWait = 0.3f * 10;
		SpriteRenderer buildingSprite = GetComponent<SpriteRenderer>();
		float firstSpriteHeight = _spriteHeight;
		while (secondsToWait > 0)
		{
			yield return new WaitForSeconds(0.1f);
			secondsToWait -= 0.1f;
			_spriteHeight = buildingSprite.sprite.rect.height;
			if (firstSpriteHeight != _spriteHeight)
			{
				NotificationSample sample = GetComponentInChildren<NotificationSample>();
				if (sample)
				{
					sample.SetPos(gameObject);
				}
			}
		}
	}

	public override void FinishWork()
	{
		// Only the Upgrade state has work to finish. Its upgrade field is then overwritten with
		// the current time.
		switch (unitState)
		{
			case UnitState.Upgrade:
				OnEndUpgrade();
				upgrade = UnixTime.instance.GetNowTime();
				if (GetComponentInChildren<ConstructConfirm>())
				{
					GetComponentInChildren<ConstructConfirm>().CompleteProduct();
				}

				break;
		}

		UnixTime.OnServerTimeSync -= RefreshTime;
		SubscribeTimer(false, Tick);
	}


	public override bool OnHelp(object param)
	{
		OnHelpParameter oHP = (OnHelpParameter) param;
		JsonData jsonValue = oHP.jsonData;
		// Keeps every digit of the JSON text. For example, {"id":15} gives "15", and {"a":1,"b":2}
		// gives "12".
		matSid = System.Text.RegularExpressions.Regex.Replace(jsonValue.ToJson(), @"\D", string.Empty);
		StartCoroutine(MoveToBarter());
		return true;
	}

	IEnumerator MoveToBarter()
	{
		// After a short delay, the base help runs. The unit is then marked as picked and clicked,
		// so the barter window opens with the stored target.
		yield return new WaitForSeconds(0.2f);
		base.OnHelp(null);
		RaycastThrow.Instance.pickedUnit = gameObject;
		Clicked();
	}

	public override void DeleteUnit()
	{
		base.DeleteUnit();
		// A finished but uncollected upgrade is collected before deletion, so its level is saved.
		if (unitState == UnitState.NeedCollect)
			Collect(false);

		UnixTime.OnServerTimeSync -= RefreshTime;
		SubscribeTimer(false, Tick);
		enabled = false;
	}
}
