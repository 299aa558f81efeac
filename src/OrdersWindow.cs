/*
 * Shows a grid of order slots from an OrdersModel with a detail panel for the selected order: its
 * requirements, coin and experience rewards, character picture and complete or cancel buttons.
 * OpenWindow stores the model and calls Initialization, which starts initOrderItems; that
 * coroutine rebuilds the slots, subscribes to stock, click and reload events, and lets updateItems
 * bind each slot to its order and pick a selection. Order state drives the view: 0 marks a
 * cancelled order waiting to reload, 1 an order the stock can fill, 2 one it cannot, and 4 a slot
 * just given a new order, which InitAnim later resolves to 1 or 2. CloseWindow removes every
 * subscription made while opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrdersWindow : Window
{
	/// <summary>
	/// Order index of the last selected slot; -1 means none yet. updateItems reselects the slot
	/// with this order.
	/// </summary>
	private int _lastItemOrder = -1;

	[SerializeField]
	private UILabel _Title;

	[SerializeField]
	private UISprite _RewardBack;
	[SerializeField]
	private UILabel _RequiredLabel;
	[SerializeField]
	private UILabel _RequiredLevelLabel;
	[SerializeField]
	private UIGrid _OrderItemsGrid;

	[SerializeField]
	private UI2DSprite _QuestPicture;
	[SerializeField]
	private UIButton _CompleteButton;
	[SerializeField]
	private UILabel _CompleteLabel;
	[SerializeField]
	private UILabel _RewardLabel;
	[SerializeField]
	private UILabel _DescriptionLabel;
	[SerializeField]
	private UIButton _CancelButton;
	[SerializeField]
	private GameObject _RequireGrid;
	[SerializeField]
	private GameObject _RequirePrefab;
	[SerializeField]
	private GameObject _OrderItemPrefab;

	[SerializeField]
	private UILabel _CoinsRewardCountLabel;
	[SerializeField]
	private UILabel _ExpRewardCountLabel;

	[SerializeField]
	private string ActiveBtnSprite;
	[SerializeField]
	private string InActiveBtnSprite;

	[SerializeField]
	private UISprite CompleteButtonSprite;

	/// <summary>
	/// Kept so ClearSprite can unload the last loaded portrait.
	/// </summary>
	private Sprite loadedPersonageSprite;

	private OrdersModel Model;
	private OrderItem _selectedItem;
	private List<OrderItem> orderItems;
	private List<OrderRequireItem> requireItems;
	/// <summary>
	/// Non-null while UpdateRequireTab is running; it clears itself at the end, so a second rebuild
	/// is not started over a running one.
	/// </summary>
	private Coroutine UpdateRequireCoroutine = null;

	protected override void Initialization()
	{
		Timer.OnTick += Tick;
		StartCoroutine(initOrderItems());
	}

	IEnumerator initOrderItems()
	{
		// Destroy is deferred, so the coroutine waits for the end of the frame before spawning new
		// slots.
		foreach(Transform t in _OrderItemsGrid.gameObject.transform)
		{
			Destroy(t.gameObject);
		}
		yield return new WaitForEndOfFrame();

		Stock.OnStockUpdate += UpdateSelectOrder;
		OrderItem.OnClickAction += onItemSelect;
		OrderItem.RequestNewOrderVO += onReloadComplete;

		orderItems = new List<OrderItem>();

		// One slot per Model.currentMaxItems; updateItems indexes Model.OrderItemsVOs by slot, so
		// that list needs at least as many entries.
		for(int i = 0; i < Model.currentMaxItems; i++)
		{
			GameObject newObj = NGUITools.AddChild(_OrderItemsGrid.gameObject, _OrderItemPrefab);
			
			OrderItem script = newObj.GetComponent<OrderItem>();
			orderItems.Add(script);
		}

		_OrderItemsGrid.Reposition();

		SetLocales();
		updateItems();
		Model.CallChangeEvent();
	}

	void UpdateSelectOrder()
	{
		// Passing the current item makes onItemSelect take its refresh branch rather than rebuild
		// the panel.
		onItemSelect(_selectedItem);
	}

	void SetLocales()
	{
		_Title.text = Lang.GetTitle(Model.Sid);
		_RequiredLabel.text = Lang.localeDictionary["flash:1505815785707"];
		_RewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
		_CompleteLabel.text = Lang.localeDictionary["flash:1505815889642"];
	}

	void onItemSelect(OrderItem item)
	{
		// A different item rebuilds the panel; the same item only refreshes the requirement rows,
		// button and rewards.
		if(_selectedItem != item)
		{
			// A locked slot shows its unlock text and placeholder portrait and returns without
			// becoming the selection.
			if(item.OrderVO.isOpen == false)
			{
				_RequiredLevelLabel.enabled = true;
				_RequiredLevelLabel.text = Locale.Concat("flash:1382952380233", null) + " " + item.OrderVO.order;
				_CancelButton.gameObject.SetActive(false);
				_RewardLabel.gameObject.SetActive(false);
				_RequireGrid.gameObject.SetActive(false);
				_DescriptionLabel.gameObject.SetActive(false);
				_CompleteButton.gameObject.SetActive(false);

				UpdateBack();
				ClearSprite();
				UpdatePersonage(0);
				UpdateRewardCounter();
				SpriteManager.MakeSpritePerfect(_QuestPicture, 224, 224);

				return;
			}
			else if(item.OrderVO.state == 0) //If item is reloaded and not active
			{
				ClearRequirePanel();
			}
			else //If item is active
			{
				_RewardBack.enabled = true;
				_CancelButton.gameObject.SetActive(true);
				_RewardLabel.gameObject.SetActive(true);
				_RequireGrid.gameObject.SetActive(true);
				_DescriptionLabel.gameObject.SetActive(true);
				_CompleteButton.gameObject.SetActive(true);
				_RequiredLabel.text = Lang.localeDictionary["flash:1505815785707"];
				_CoinsRewardCountLabel.gameObject.transform.parent.gameObject.SetActive(true);
				_ExpRewardCountLabel.gameObject.transform.parent.gameObject.SetActive(true);

				UpdateBack();

				_RequiredLevelLabel.enabled = false;
			}
				
			// Reached for both reloading and active orders, so a reloading order can be selected
			// to show its countdown.
			_selectedItem = item;

			_lastItemOrder = _selectedItem.OrderVO.order;

			updateSelectedItemView();
			UpdateRewardCounter();
		}
		else
		{
			if(UpdateRequireCoroutine == null)UpdateRequireCoroutine = StartCoroutine(UpdateRequireTab(_selectedItem.OrderVO.requireList));
			UpdateCompleteButton();

			UpdateBack();
			UpdateRewardCounter();
		}
	}

	/// <summary>
	/// Layout for a cancelled order: everything but the level label is hidden, and Tick writes the
	/// reload countdown into that label.
	/// </summary>
	void ClearRequirePanel()
	{
		_RequiredLevelLabel.enabled = true;
		_RewardBack.enabled = false;
		_RequiredLabel.text = Lang.localeDictionary["flash:1505983688226"];
		_CancelButton.gameObject.SetActive(false);
		_RewardLabel.gameObject.SetActive(false);
		_RequireGrid.gameObject.SetActive(false);
		_DescriptionLabel.gameObject.SetActive(false);
		_CompleteButton.gameObject.SetActive(false);
		_CoinsRewardCountLabel.gameObject.transform.parent.gameObject.SetActive(false);
		_ExpRewardCountLabel.gameObject.transform.parent.gameObject.SetActive(false);

		ClearSprite();
		UpdateBack();
		UpdatePersonage(0);
		UpdateRewardCounter();
		SpriteManager.MakeSpritePerfect(_QuestPicture, 224, 224);
	}


	private void Tick()
	{
		// Runs on every timer tick; once LeftTime is zero or less the countdown label is hidden.
		if(_selectedItem != null)
		{
			if(_selectedItem.LeftTime > 0)
			{
				_RequiredLevelLabel.text = TimeConverter.timeToCuts(_selectedItem.LeftTime);
			}
			else
			{
				_RequiredLevelLabel.enabled = false;
			}
		}
	}

	void onReloadComplete(OrderItem item)
	{
		// After the slot gets its next order, state 4 marks it as new until InitAnim resolves it
		// to 1 or 2.
		Model.reinitItem(item);
		item.OrderVO.state = 4;
		item.updateItemToState();
		StartCoroutine(InitAnim(item));
	}

	public void updateSelectedItemView()
	{
		_DescriptionLabel.text = Lang.localeDictionary["personages:" + _selectedItem.OrderVO.characterID + ":message"];		
		
		// Stops a running rebuild so two coroutines never add rows to the grid at once.
		if(UpdateRequireCoroutine != null)
		{
			StopCoroutine(UpdateRequireCoroutine);
		}
		UpdateRequireCoroutine = StartCoroutine(UpdateRequireTab(_selectedItem.OrderVO.requireList));
		UpdateRewardCounter();
		UpdateQuestCharacterPic();
		UpdateCompleteButton();
		UpdateBack();
	}

	void UpdateBack()
	{
		foreach(OrderItem _item in orderItems)
		{
			// Slots are matched by order number, not by reference; the match is tinted pale yellow
			// and the rest white.
			if(_selectedItem != null && _item.OrderVO != null && _item.OrderVO.order == _selectedItem.OrderVO.order)
			{
				_item.wholeBacking.color = Colors.HexToColor("FEFFA5FF");
				_item.tornBacking.color = Colors.HexToColor("FEFFA5FF");
                _item.tornBacking2.color = Colors.HexToColor("FEFFA5FF");
			}
			else
			{
				_item.wholeBacking.color = Color.white;
				_item.tornBacking.color = Color.white;
                _item.tornBacking2.color = Color.white;
			}
		}
	}

	void UpdateRewardCounter()
	{
		if(_selectedItem == null)
		{
			return;
		}
		_CoinsRewardCountLabel.text = _selectedItem.OrderVO.coinsReward.ToString();
		_ExpRewardCountLabel.text = _selectedItem.OrderVO.expReward.ToString();
	}

	void UpdateCompleteButton()
	{
		// Only states 1 and 2 get buttons, and every call re-evaluates stock and can switch
		// between them: enough stock sets 1 with the active 220-wide button and hides cancel,
		// otherwise 2 with the inactive 148-wide button and cancel shown.
		if(_selectedItem.OrderVO.state == 2 || _selectedItem.OrderVO.state == 1)
		{
			CompleteButtonSprite.gameObject.SetActive(true);
			if(Stock.instance.CheckMaterial(_selectedItem.OrderVO.getRequireList()) == true)
			{
				_selectedItem.OrderVO.state = 1;
				CompleteButtonSprite.spriteName = ActiveBtnSprite;
				_CompleteButton.normalSprite = ActiveBtnSprite;
				CompleteButtonSprite.SetDimensions(220, 54);
				_CompleteLabel.SetDimensions(220, 54);
				_CancelButton.gameObject.SetActive(false);

				_selectedItem.updateItemToState();
			}
			else
			{
				_selectedItem.OrderVO.state = 2;
				CompleteButtonSprite.spriteName = InActiveBtnSprite;
				CompleteButtonSprite.SetDimensions(148, 54);
				_CompleteLabel.SetDimensions(148, 54);
				_CompleteButton.normalSprite = InActiveBtnSprite;
				_CancelButton.gameObject.SetActive(true);

				_selectedItem.updateItemToState();
			}
		}
		else
		{
			CompleteButtonSprite.gameObject.SetActive(false);
			_CancelButton.gameObject.SetActive(false);
		}
	}
	
	void UpdateQuestCharacterPic()
    {
		ClearSprite();
		// Portrait 0 is the placeholder used for reloading orders.
		if (_selectedItem.OrderVO.state == 0)
		{
			UpdatePersonage(0);
		}
		else
		{
			UpdatePersonage(_selectedItem.OrderVO.characterID);
		}

		SpriteManager.MakeSpritePerfect(_QuestPicture, 244, 244);
    }

	public void OnOrderCompleteClick()
	{
		// Stock is checked again at click time; on failure every requirement row is outlined
		// instead.
		if(Stock.instance.CheckMaterial(_selectedItem.OrderVO.getRequireList()) == true)
		{
			QuestManager.instance.CheckAction("trades", "done", Model.Sid, 1, 0.5f);
			
			Stock.instance.TakeAll(_selectedItem.OrderVO.getRequireList(), null);

			Stock.instance.AddAll(_selectedItem.OrderVO.getReward());

			// The reward is read here, before Model.reinitItem is asked to reinitialize the slot
			// below, so the flying icons use the finished order's reward.
			Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(_selectedItem.OrderVO.getReward()), transform.position, true));
			
			StartCoroutine(startRewardAnim(_selectedItem.OrderVO.getReward()));
			
			Model.reinitItem(_selectedItem);

			_selectedItem.OrderVO.state = 4;
			_selectedItem.updateItemToState();

			_selectedItem.StartFallAnim();

			UpdateBack();

			StartCoroutine(InitAnim(_selectedItem));
			
			GameServicesManager.instance.ReportLeaderboardScore(LeaderboardType.Orders, 1, true);
			GameServicesManager.instance.ReportAchievementProgress(AchievementType.Orders, "increase", 1, 0);
			IngameAchievementManager.SetIngameAchievementProgress("trades", "done", 0, 1, true);
		}
		else
		{
			foreach(OrderRequireItem item in requireItems)
			{
				item.MakeItemOutline();

			}
		}
	}

	IEnumerator InitAnim(OrderItem item)
	{
		// Waits let the fall animation play before the slot reappears and its new state is set.
		yield return new WaitForSeconds(0.3f);
		item.StartAppearAnim();
		yield return new WaitForSeconds(0.4f);
		
		if(Stock.instance.CheckMaterial(item.OrderVO.getRequireList()) == true)
		{
			item.OrderVO.state = 1;
		}
		else
		{
			item.OrderVO.state = 2;
		}

		item.updateItemToState();

		if(_selectedItem.OrderVO.order == item.OrderVO.order) {
			// The slot now holds a new order, so the whole detail panel is rebuilt for it.
			_selectedItem = null;
			onItemSelect(item);
		}
	}


	IEnumerator startRewardAnim(Dictionary<int, int> items)
	{
		double count = 1;
		foreach (KeyValuePair<int, int> entry in items)
		{
			// One icon per started ten units: 25 gives Ceiling(2.5) = 3 icons, 10 gives 1 and 0
			// gives none.
			count = Math.Ceiling(entry.Value / 10.0);
			if(count < 0)
			{
				count = 1;
			}
			for(int i = 0; i<count; i++)
			{
				MakeFly(entry.Key, _CompleteButton.transform);
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.03f, 0.1f));
			}
		}
	}

	private void MakeFly(int rewardId, Transform parentTrans)
	{
		// count is fixed at 1, so each call spawns exactly one flying icon.
		int count = 1;
		Vector3 scales = new Vector3(1.6f, 1.6f, 1.6f);
		OverDepthItems.instance.SetActive(true);
		for(int i = 0; i<count; i++)
		{
			GameObject newObj = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
			newObj.transform.position = parentTrans.position;
			newObj.transform.localScale = scales;
			// Random.Range on ints excludes the upper bound, so this yields 0 or 1, mapped to a
			// direction sign of 1 or -1.
			int ints = UnityEngine.Random.Range(0, 2);
			Vector3 finalPos = new Vector3(170, -230, 0);
			if (ints == 0)
			{
				ints = 1;
			}
			else
			{
				ints = -1;
			}
			newObj.GetComponent<CollectedItem>().sid = rewardId;
			newObj.GetComponent<CollectedItem>().achievement = true;
			NGUITools.SetActive(newObj.GetComponent<CollectedItem>().shine, true);
			newObj.GetComponent<CollectedItem>().StartCoroutine(newObj.GetComponent<CollectedItem>().boom(true, finalPos, 2.5f, ints));
			OverDepthItems.instance.LastObjectSpawned(newObj);
		}
	}

	IEnumerator UpdateRequireTab(List<OrderRequireVO> requireList)
	{
		if(requireItems != null)
		{
			foreach(OrderRequireItem item in requireItems)
			{
				// Old rows go at once with DestroyImmediate, so they are out of the grid before
				// the new rows are added.
				DestroyImmediate(item.gameObject);
			}
		}

		requireItems = new List<OrderRequireItem>();

		yield return new WaitForSeconds(0.2f);

		foreach(OrderRequireVO rVO in requireList)
		{
			GameObject newObj = NGUITools.AddChild(_RequireGrid, _RequirePrefab);
			
			OrderRequireItem script = newObj.GetComponent<OrderRequireItem>();

			script.Initialization(rVO.sid, rVO.count);

			requireItems.Add(script);
		}

		_RequireGrid.GetComponent<UIGrid>().Reposition();
		// Clearing the handle lets onItemSelect start the next refresh.
		UpdateRequireCoroutine = null;
	}

	IEnumerator UpdateRequireTabWithoutDelete(List<OrderRequireVO> requireList)
	{
		foreach(Transform child in _RequireGrid.transform)
		{
			var script = child.GetComponent<OrderRequireItem>();

			requireItems = new List<OrderRequireItem>();

			yield return new WaitForSeconds(0.2f);

			foreach(OrderRequireVO rVO in requireList)
			{
				script.Initialization(rVO.sid, rVO.count);

				requireItems.Add(script);
			}
		}

		_RequireGrid.GetComponent<UIGrid>().Reposition();
	}

	private void updateItems()
	{
		for(int i = 0; i < orderItems.Count; i++)
		{
			// Slot i is open when i ≤ userLevel − 1: at level 3, slots 0, 1 and 2 are open and
			// slot 3 onward are locked.
			Model.OrderItemsVOs[i].order = i;
			if(Model.OrderItemsVOs[i].order > (User.instance.userLevel - 1))
			{
				Model.OrderItemsVOs[i].isOpen = false;
			}
			else
			{
				Model.OrderItemsVOs[i].isOpen = true;
			}

			if(Model.OrderItemsVOs[i].state == 2 || Model.OrderItemsVOs[i].state == 1)
			{
				if(Stock.instance.CheckMaterial(Model.OrderItemsVOs[i].getRequireList()) == true)
				{
					Model.OrderItemsVOs[i].state = 1;
				}
				else
				{
					Model.OrderItemsVOs[i].state = 2;
				}
			}

			orderItems[i].Initialization(Model.OrderItemsVOs[i]);

			// On first opening the first slot lacking materials is selected; on later openings the
			// slot with the remembered order is.
			if(_lastItemOrder == -1 && _selectedItem == null && Model.OrderItemsVOs[i].state == 2)
			{
				onItemSelect(orderItems[i]);
			}
			else if(orderItems[i].OrderVO.order == _lastItemOrder)
			{
				onItemSelect(orderItems[i]);
			}

			// A slot left in state 4 replays its fall and appear animations.
			if(orderItems[i].OrderVO.state == 4)
			{
				orderItems[i].updateItemToState();
				orderItems[i].StartFallAnim();

				UpdateBack();

				StartCoroutine(InitAnim(orderItems[i]));
			}
		}
		
		// Falls back to slot 0 when no slot matched.
		if(_selectedItem == null)
		{
			onItemSelect(orderItems[0]);
		}
	}
	
	public override void OpenWindow (int id, Hashtable contentParams = null)
	{
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
		// contentParams must hold an OrdersModel under "model"; it has to be set before
		// Initialization because initOrderItems reads it.
		Model = (OrdersModel)contentParams["model"];
		base.OpenWindow(id, contentParams);
		Initialization();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		if(transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
		
		OrderItem.OnClickAction -= onItemSelect;
		OrderItem.RequestNewOrderVO -= onReloadComplete;
		Stock.OnStockUpdate -= UpdateSelectOrder;

		Timer.OnTick -= Tick;
		
		ClearSprite();

		base.CloseWindow(CascadeClose);

		Model.CallChangeEvent();
	}

	private void ClearSprite()
	{
		// The portrait is detached before its asset is unloaded.
		_QuestPicture.sprite2D = null;
		Resources.UnloadAsset(loadedPersonageSprite);
	}
	
	public void UpdatePersonage(int personageID)
	{
		Sprite personageSprite;

		// For personage 7 the path is "BigSprites/Quests/QuestPic_v_7"; id 0 loads the
		// placeholder.
		string bigSpritePath = "BigSprites/Quests/" + "QuestPic_" + "v_"+personageID;

		loadedPersonageSprite = Resources.Load<Sprite>(bigSpritePath);
		personageSprite = loadedPersonageSprite;

		_QuestPicture.sprite2D = personageSprite;
	}


	public void OnCancelOrderClick()
	{
		_selectedItem.OrderVO.state = 0;
		// The order reloads reloadTime after the current UnixTime value, for example 1000 + 300 =
		// 1300.
		_selectedItem.OrderVO.reloadCompleteTime = UnixTime.instance.GetNowTime() + _selectedItem.OrderVO.reloadTime;
		_RequiredLabel.text = Lang.localeDictionary["flash:1505983688226"];

		_selectedItem.updateItemToState();
		// State is now 0, so the refresh branch hides both buttons, and ClearRequirePanel then
		// switches the panel to the reload layout.
		onItemSelect(_selectedItem);
		_selectedItem.StartFallAnim();

		Model.CallChangeEvent();
		ClearRequirePanel();
	}


}
