/*
 * Shows a paged shop grid for the current world, one category at a time. ParseItemsStorageData
 * builds category-to-sid lists from the land's shop data and the storage model. SortedShopItemList
 * orders one category into _activeItemIDs, and InitializePool spreads those sids over a small pool
 * of ShopScrollContainer pages. When SharpScroll reports a page turn, UpdatePool moves the
 * container at the far end of the pool to the other side and refills it, so a few containers cover
 * any number of pages. OpenWindow reads optional category filters and a highlight target, and the
 * highlight coroutine waits for IsInitialize before it draws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using UnityEngine;
using SuperBank;

public class ShopWindow : Window, IBankSection
{
	private const int MAX_NOT_AVAILABLE = 3;

	[SerializeField]
	private GameObject _shopWindowContainer;

	[SerializeField]
	private UICenterOnChild _centerOnChild;

	[SerializeField]
	private ItemTypeButtonsContainer ItemTypeButtonsContainer;

	/// <summary>
	/// Category to sids that exist in storage and are visible, filled by ParseItemsStorageData and
	/// emptied by HideSection on close.
	/// </summary>
	private Dictionary<ShopItemType, List<int>> _shopItemsList;

	/// <summary>
	/// Ordered sids of the current view; item n sits on page n / ON_PAGE, so with ON_PAGE 4 item 9
	/// is on the third page.
	/// </summary>
	private List<int> _activeItemIDs;

	private ShopItemType _currentActiveItemType;

	[SerializeField]
	private UIScrollView _gridScrollView;

	private SharpScroll _sharpScroll;

	public UINewPool _uiObjectsPool;

	private int _totalPages;

	/// <summary>
	/// Index in _activeItemIDs of the first item on the current page; UpdatePool steps it by
	/// ON_PAGE and InitializePool resets it to 0.
	/// </summary>
	private int _indexFirstShopItem;

	private bool IsInitialize;

	public UIAttachedParticle HighlightParticle;

	[SerializeField]
	private UIScrollArrows _uiScrollArrows;

	[SerializeField]
	private TweenWidth _searchTweenWidth;

	[SerializeField]
	private UIInput _searchInput;

	/// <summary>
	/// Static so HighlightedShopItem can be read without an instance; Highlight sets it to the
	/// first slot of the first container.
	/// </summary>
	private static ShopItem _highlightedShopItem;

	/// <summary>
	/// Sid pinned to the front by a highlight, or 0 when none; HighlightShopItem compares the
	/// slot's sid against it.
	/// </summary>
	private int _highlightItemId;

	/// <summary>
	/// Sid to localized title for every sid listed under an allowed category, including sids
	/// missing from storage; Search matches against it.
	/// </summary>
	private Dictionary<int, string> _sidTitleDictionary;

	private bool _searchIsActive;

	/// <summary>
	/// The paging arithmetic treats each pooled container as one page of ON_PAGE items.
	/// </summary>
	public int ON_PAGE = 4;

	/// <summary>
	/// Raised by UpdateUIArrows with the 1-based current page and the total page count.
	/// </summary>
	public event Action<int, int> OnScroll;

	public ShopItemType CurrentActiveItemType => _currentActiveItemType;

	public static ShopItem HighlightedShopItem => _highlightedShopItem;

	public Dictionary<ShopItemType, List<int>> ShopItemsList => _shopItemsList;

	public int MaximumShopItemIndex
	{
		get
		{
			// Even counts give count - 1 and odd counts give count, e.g. 6 gives 5 and 7 gives 7.
			return ((_activeItemIDs.Count % 2).Equals(0) ? (_activeItemIDs.Count - 1) : _activeItemIDs.Count);
		}
	}

	/// <summary>
	/// Pending highlight sid; a value of 0 or less means nothing is pending, and checkFindTarget
	/// resets it to -1 once it starts.
	/// </summary>
	private int findSid = -1;

	private ShopItemType findType = ShopItemType.Important;

	/// <summary>
	/// Set only when OpenWindow's params carry the key, so a value stays in place for later
	/// openings that omit it.
	/// </summary>
	private ShopItemType[] shopCategoryException;

	private ShopItemType? onlyShopCategory;

	/// <summary>
	/// Order matters: the category lists must be parsed before the buttons are built from them, and
	/// the buttons must exist before the first button's type can be chosen. IsInitialize is set
	/// last, which lets a waiting Highlight coroutine continue.
	/// </summary>
	protected override void Initialization()
	{
		base.Initialization();
		_shopItemsList = new Dictionary<ShopItemType, List<int>>();
		UIGrid component = grid.GetComponent<UIGrid>();
		_uiObjectsPool.CreatePool<ShopScrollContainer>(component.gameObject);
		_uiObjectsPool.SetExtremeObjects();
		_centerOnChild.Recenter();
		_sharpScroll = _gridScrollView.GetComponent<SharpScroll>();
		if (_sharpScroll != null)
		{
			_sharpScroll.InitializeScroll();
			_sharpScroll.OnScrollAction += UpdatePool;
		}
		_gridScrollView.onDragStarted += ToolTipManager.instance.HideToolTip;
		ParseItemsStorageData();
        
        this.ItemTypeButtonsContainer.CreateItemTypesButtons(this.ShopItemsList);
		OnChooseItemCategory(GetFirstOrderButtonType());
		IsInitialize = true;
	}

	/// <summary>
	/// contentParams must not be null, because its keys are read directly. The filters are read
	/// before Initialization or RefreshShopItems, since ParseItemsStorageData applies them.
	/// </summary>
	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		_searchTweenWidth.ResetToBeginning();
		if (contentParams.ContainsKey("shopCategoryException"))
		{
			shopCategoryException = (ShopItemType[])contentParams["shopCategoryException"];
		}
		if (contentParams.ContainsKey("onlyShopCategory"))
		{
			onlyShopCategory = (ShopItemType)contentParams["onlyShopCategory"];
		}
		if (!IsInitialize)
		{
			Initialization();
		}
		else
		{
			// Re-parsing adds every category key again, so it depends on HideSection having
			// emptied _shopItemsList when the window last closed.
			RefreshShopItems();
		}
		// A highlight needs both the sid and its category.
		if (contentParams.ContainsKey("highlightSid") && contentParams.ContainsKey("highlightType"))
		{
			int itemID = (int)contentParams["highlightSid"];
			ShopItemType itemType = (ShopItemType)contentParams["highlightType"];
			HighlightItem(itemID, itemType);
		}
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		CloseWindowWithDelay(false);
		iTween.Stop(base.gameObject);
		// Slides the container down 850 local units over 0.5 s; the base close runs from the
		// tween's oncomplete through DelayCloseWindowBase.
		iTween.MoveTo(_shopWindowContainer, iTween.Hash("islocal", true, "y", -850f, "movetopath", false, "time", 0.5f, "oncomplete", "DelayCloseWindowBase", "oncompletetarget", base.gameObject));
		HideSection();
	}

	public void HideSection()
	{
		_highlightItemId = 0;
		// _shopItemsList is created only in Initialization, so it is cleared only after that has
		// run.
		if (IsInitialize)
		{
			_shopItemsList.Clear();
		}
		ClearObjects();
	}

	/// <summary>
	/// Keeps the page ring ahead of the view. On Previous the index drops by ON_PAGE, and if
	/// SharpScroll has no earlier node and an earlier page exists, the last container moves one
	/// cell left of the first and is refilled. On Next, with ON_PAGE 4, index 4 becomes 8, which is
	/// page 3; if there are 5 pages, the first container moves one cell right of the last and is
	/// filled with items 12 to 15. Slots past the end are shown empty.
	/// </summary>
	public void UpdatePool(SharpScroll.ScrollDirection direction)
	{
		ShopScrollContainer first = _uiObjectsPool.GetFirst<ShopScrollContainer>();
		ShopScrollContainer last = _uiObjectsPool.GetLast<ShopScrollContainer>();
		if (direction.Equals(SharpScroll.ScrollDirection.Previous))
		{
			_indexFirstShopItem -= ON_PAGE;
			// True when a page exists before the one now shown, so the refill index below never
			// goes negative.
			bool flag = _indexFirstShopItem - ON_PAGE >= 0;
			if (_sharpScroll.ActiveNode.Previous == null && flag)
			{
				Vector3 localPosition = last.transform.localPosition;                
				localPosition.x = first.transform.localPosition.x - grid.GetComponent<UIGrid>().cellWidth;
				last.transform.localPosition = localPosition;
				for (int i = 0; i < last.ShopItems.Length; i++)
				{
					int num = _indexFirstShopItem - ON_PAGE + i;
					if (num < _activeItemIDs.Count)
					{
						last.ShopItems[i].gameObject.SetActive(true);
						last.ShopItems[i].UpdateItem(_activeItemIDs[num], _currentActiveItemType);
                        
					}
					else
					{
						last.ShopItems[i].UpdateItemAsEmpty();
					}
				}
				_uiObjectsPool.UpdateLastElement();
				_sharpScroll.UpdatePages();
			}
		}
		if (direction.Equals(SharpScroll.ScrollDirection.Next))
		{
			_indexFirstShopItem += ON_PAGE;
			int num2 = GetTotalPages();
			// 1-based page number of the new position.
			int num3 = _indexFirstShopItem / ON_PAGE + 1;
			bool flag2 = num2 > num3;
			if (_sharpScroll.ActiveNode.Next == null && flag2)
			{
				Vector3 localPosition2 = first.transform.localPosition;
				localPosition2.x = last.transform.localPosition.x + grid.GetComponent<UIGrid>().cellWidth;
				first.transform.localPosition = localPosition2;
				for (int j = 0; j < first.ShopItems.Length; j++)
				{
					int num4 = _indexFirstShopItem + ON_PAGE + j;
					if (num4 < _activeItemIDs.Count)
					{
						first.ShopItems[j].gameObject.SetActive(true);
						first.ShopItems[j].UpdateItem(_activeItemIDs[num4], _currentActiveItemType);
                       
					}
					else
					{
						first.ShopItems[j].UpdateItemAsEmpty();
					}
				}
				_uiObjectsPool.UpdateFirstElement();
				_sharpScroll.UpdatePages();
			}
		}
		// Recycled slots lose the marker, so it is reapplied across the whole pool.
		AddAvailableInNextUpdates();
		UpdateUIArrows();
	}

	public void OnScrollNext()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		_sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
		_centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
		UpdateSelectedItemGlow();
	}

	public void OnScrollPrevious()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		_sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
		_centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
		UpdateSelectedItemGlow();
	}

	/// <summary>
	/// The highlighted item is the first slot of the first page, so its glow is turned off once
	/// SharpScroll leaves page 0.
	/// </summary>
	private void UpdateSelectedItemGlow()
	{
		if (_sharpScroll.Index != 0 && _highlightedShopItem != null)
		{
			_highlightedShopItem.DisableGlow();
		}
	}

	/// <summary>
	/// Reloads the category data and redraws each pooled slot in place; _activeItemIDs and the page
	/// position are kept.
	/// </summary>
	public void RefreshShopItems()
	{
		ParseItemsStorageData();
		for (int i = 0; i < _uiObjectsPool.Count; i++)
		{
			ShopScrollContainer shopScrollContainer = _uiObjectsPool[i] as ShopScrollContainer;
			foreach (ShopItem shopItem in shopScrollContainer.ShopItems)
			{
				shopItem.UpdateItem();
			}
		}
		UpdateUIArrows();
		AddAvailableInNextUpdates();
	}

	/// <summary>
	/// Walks every pooled slot in pool order. The first empty slot gets the next-updates marker
	/// once. A running count tracks items with NeedOpenItem: while it is exactly 4, every filled
	/// slot shows the marker, and once it passes 4 the slots are shown empty, which pairs with the
	/// three-item allowance in CalcTotalPages.
	/// </summary>
	private void AddAvailableInNextUpdates()
	{
		int num = 0;
		int num2 = 0;
		bool flag = false;
		for (int i = 0; i < _uiObjectsPool.Count; i++)
		{
			ShopScrollContainer shopScrollContainer = _uiObjectsPool[i] as ShopScrollContainer;
			foreach (ShopItem shopItem in shopScrollContainer.ShopItems)
			{
				if (shopItem.ItemData == null)
				{
					if (!flag)
					{
						shopItem.ShowAvailableInNextUpdates();
						flag = true;
					}
				}
				else
				{
					if (shopItem.ItemData.NeedOpenItem)
					{
						num++;
					}
					if (num == 4)
					{
						shopItem.ShowAvailableInNextUpdates();
						flag = true;
					}
					else if (num > 4)
					{
						shopItem.UpdateItemAsEmpty();
					}
				}
				num2++;
			}
		}
	}

	/// <summary>
	/// Stores the target so checkFindTarget can start it now, or from Awake or OnEnable if the
	/// object is inactive.
	/// </summary>
	private void HighlightItem(int itemID, ShopItemType itemType)
	{
		if (_shopItemsList.Keys.Contains(itemType))
		{
			findSid = itemID;
			findType = itemType;
			checkFindTarget();
		}
	}

	/// <summary>
	/// Clearing findSid after starting ensures one request produces one coroutine.
	/// </summary>
	private void checkFindTarget()
	{
		if (findSid > 0 && gameObject.active)
		{
			StartCoroutine(Highlight(findSid, findType));
			findSid = -1;
		}
	}

	public void OnEnable()
	{
		checkFindTarget();
	}

	/// <summary>
	/// Yields a frame at a time until Initialization finishes. It then relies on
	/// OnChooseItemCategory having put itemID at index 0, so the first slot of the first container
	/// holds the target. The handler is removed before it is added so it is never subscribed twice.
	/// </summary>
	private System.Collections.IEnumerator Highlight(int itemID, ShopItemType itemType)
	{
		while (!IsInitialize)
		{
			yield return null;
		}
		OnChooseItemCategory(itemType, itemID);
		OnChooseItemCategory(itemType, itemID);
		ShopItem firstItem = _uiObjectsPool.GetFirst<ShopScrollContainer>().ShopItems.First();
		_highlightedShopItem = firstItem;
		HighlightParticle.ShowParticle(firstItem.transform);
		StartCoroutine(firstItem.ShineItem());
		firstItem.OnChangeVisible -= HighlightShopItem;
		firstItem.OnChangeVisible += HighlightShopItem;
	}

	/// <summary>
	/// Fills the containers in order, ON_PAGE sids each. A container is hidden once the running
	/// index reaches count + 1. For example, with 5 sids the second container holds item 4 plus
	/// empty slots and the third is hidden; with 4 sids the second container stays active but
	/// empty; with 0 sids the first container shows only empty slots.
	/// </summary>
	private void InitializePool()
	{
		UIGrid component = grid.GetComponent<UIGrid>();
		_indexFirstShopItem = 0;
		int num = 0;
		_uiObjectsPool.ResetElementsOrder();
		for (int i = 0; i < _uiObjectsPool.Count; i++)
		{
			ShopScrollContainer shopScrollContainer = _uiObjectsPool[i] as ShopScrollContainer;
			if (num >= _activeItemIDs.Count + 1)
			{
				NGUITools.SetActive(shopScrollContainer.gameObject, false);
				continue;
			}
			NGUITools.SetActive(shopScrollContainer.gameObject, true);
			for (int j = 0; j < shopScrollContainer.ShopItems.Length; j++)
			{
				if (num < _activeItemIDs.Count)
				{
					shopScrollContainer.ShopItems[j].gameObject.SetActive(true);
					shopScrollContainer.ShopItems[j].UpdateItem(_activeItemIDs[num], _currentActiveItemType);
				}
				else
				{
					shopScrollContainer.ShopItems[j].UpdateItemAsEmpty();
				}
				num++;
			}
		}
		_sharpScroll.UpdatePages();
		_sharpScroll.SetToDefault(-1);
		// The page total must be cached before UpdateUIArrows reads it through GetTotalPages.
		_totalPages = CalcTotalPages();
		AddAvailableInNextUpdates();
		component.Reposition();
		UpdateUIArrows();
	}

	/// <summary>
	/// Items needing NeedOpenItem beyond the first three are not counted, to match
	/// AddAvailableInNextUpdates. For example, 10 items with 5 such items gives (10 - 2) / 4 + 1 =
	/// 3.
	/// </summary>
	private int CalcTotalPages()
	{
		int num = 0;
		for (int i = 0; i < _activeItemIDs.Count; i++)
		{
			ShopItemData shopItemData = new ShopItemData(_activeItemIDs[i], _currentActiveItemType);
			if (shopItemData.NeedOpenItem)
			{
				num++;
			}
		}
		if (num > 3)
		{
			num -= 3;
		}
		else
		{
			num = 0;
		}
		return (_activeItemIDs.Count - num) / ON_PAGE + 1;
	}

	/// <summary>
	/// Activates the grid, refills the pool from _activeItemIDs, and scrolls the view back to its
	/// start.
	/// </summary>
	private void DrawShopItemsGrid()
	{
		ShowShopItemsGrid();
		UIGrid component = grid.GetComponent<UIGrid>();
		InitializePool();
		component.Reposition();
		_gridScrollView.ResetPosition();
	}

	private void ShowShopItemsGrid()
	{
		if (!grid.activeInHierarchy)
		{
			NGUITools.SetActive(grid, true);
		}
	}

	private void HideShopItemsGrid()
	{
		if (grid.activeInHierarchy)
		{
			NGUITools.SetActive(grid, false);
		}
	}

	/// <summary>
	/// Clears any search text, re-sorts the whole category and redraws from page one.
	/// </summary>
	public void OnChooseItemCategory(ShopItemType shopType)
	{
		ClearSearchField();
		ActivateItemType(shopType);
		if (HighlightParticle.IsPlay)
		{
			HighlightParticle.HideParticle();
		}
		ChooseItemTypeButton button = this.ItemTypeButtonsContainer.GetButton(shopType);
		_activeItemIDs = SortedShopItemList(shopType);
		if (_highlightedShopItem != null)
		{
			_highlightedShopItem.DisableGlow();
		}
		DrawShopItemsGrid();
	}

	/// <summary>
	/// Moves itemID to the front of the list; if it is not in the category, Remove does nothing and
	/// Insert still adds it. The search field is left as it is.
	/// </summary>
	public void OnChooseItemCategory(ShopItemType itemType, int itemID)
	{

		ActivateItemType(itemType);
		_activeItemIDs = SortedShopItemList(itemType);
		_activeItemIDs.Remove(itemID);
		_activeItemIDs.Insert(0, itemID);
		_highlightItemId = itemID;
		DrawShopItemsGrid();
	}

	/// <summary>
	/// If no button exists for the type, this only logs, and _currentActiveItemType stays unchanged
	/// while callers still load the requested type's list.
	/// </summary>
	private void ActivateItemType(ShopItemType activateItemType)
	{
		ChooseItemTypeButton button = this.ItemTypeButtonsContainer.GetButton(activateItemType);
		if (button == null)
		{
			Debug.Log("ShopItemType " + activateItemType + " not found");
		}
		else
		{
			ChooseItemTypeButton button2 = this.ItemTypeButtonsContainer.GetButton(CurrentActiveItemType);
			if (button2 != null)
			{
				button2.MakeInactive();
			}
			_currentActiveItemType = activateItemType;
			button.MakeActive();
		}
	}

	private void OnShowTweenEnd()
	{
		Helper.TweenPunchScale(Background, new Vector2(0f, 0.08f));
		Helper.TweenPunchPosition(Background, new Vector2(0f, 0.1f));
		Helper.TweenPunchPosition(grid, new Vector2(0f, 0.1f));
	}

	/// <summary>
	/// Rebuilds the titles and adds to _shopItemsList. The world name is parsed as the land id. The
	/// scene's categories are replaced by onlyShopCategory when it is set, or else reduced by the
	/// exception list.
	/// </summary>
	private void ParseItemsStorageData()
	{
		_sidTitleDictionary = new Dictionary<int, string>();
		string currentWorldName = WorldManager.instance.currentWorldName;
		DictInt_DictIntInt shop = GameData.GetModel<LandsDataModel>().GetLand(int.Parse(currentWorldName)).Shop;
		List<ShopItemType> list = SceneConfigManager.CurrentSceneConfig.ShopItemTypes.ToList();
		if (onlyShopCategory.HasValue)
		{
			list = new List<ShopItemType>(new ShopItemType[1] { onlyShopCategory.Value });
		}
		else if (shopCategoryException != null)
		{
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
			for (int num = list.Count - 1; num >= 0; num--)
			{
				if (shopCategoryException.Contains(list[num]))
				{
					list.RemoveAt(num);
				}
			}
		}
		foreach (int key in shop.Keys)
		{
			DictInt_Int dictInt_Int = shop[key];
			// Enum.Parse accepts any numeric string, even one no member defines, hence the
			// IsDefined check below.
			ShopItemType shopItemType = (ShopItemType)Enum.Parse(typeof(ShopItemType), key.ToString());
			bool flag = list.Contains(shopItemType);
			bool flag2 = Enum.IsDefined(typeof(ShopItemType), shopItemType);
			if (!flag2 || !flag)
			{
				continue;
			}
			List<int> list2 = new List<int>();
			foreach (int key2 in dictInt_Int.Keys)
			{
				_sidTitleDictionary.Add(key2, Lang.GetTitle(key2));
				if (!GameData.GetModel<StorageDataModel>().Contains(key2))
				{
					Debug.Log($"Item with sid: {key2}, category: {(int)shopItemType}_{shopItemType} not found in Storage");
					continue;
				}
				bool flag3 = !GameData.GetModel<StorageDataModel>().IsVisible(key2);
				if (!flag3)
				{
					list2.Add(key2);
				}
			}
			_shopItemsList.Add(shopItemType, list2);
		}
	}

	/// <summary>
	/// Orders a category as: available by level and count, then items whose shop value is 0, then
	/// up to three level-locked items with the lowest RequiredLevel, then items not available by
	/// count. Union drops sids already placed, so [A,B], [B,C], [D] and [C,E] give A, B, C, D, E.
	/// Level-locked items beyond those three are left out unless another group includes them.
	/// </summary>
	private List<int> SortedShopItemList(ShopItemType shopItemType)
	{
		if (!_shopItemsList.Keys.Contains(shopItemType))
		{
			return new List<int>();
		}
		List<int> list = _shopItemsList[shopItemType];
		Dictionary<int, ShopItemData> itemDataInfo = new Dictionary<int, ShopItemData>();
		foreach (int item in list)
		{
			itemDataInfo.Add(item, new ShopItemData(item, shopItemType));
		}
		StorageDataModel model = GameData.GetModel<StorageDataModel>();
		List<int> list2 = (from sid in list
			where !itemDataInfo[sid].IsAvailableByCount
			select sid).OrderBy((int sid) => model.GetOrder(sid)).ToList();
		List<int> list3 = (from sid in list
			where itemDataInfo[sid].IsAvailableByLevel && itemDataInfo[sid].IsAvailableByCount
			select sid).OrderBy((int sid) => model.GetOrder(sid)).ToList();
		List<int> list4 = (from sid in list
			where !itemDataInfo[sid].IsAvailableByLevel
			select sid).OrderBy((int sid) => itemDataInfo[sid].RequiredLevel).Take(3)
			.ToList();
		string currentWorldName = WorldManager.instance.currentWorldName;
		DictInt_DictIntInt shop = GameData.GetModel<LandsDataModel>().GetLand(int.Parse(currentWorldName)).Shop;
		DictInt_Int categoryItemList = shop[(int)shopItemType];
		List<int> list5 = (from sid in list
			where !Convert.ToBoolean(int.Parse(categoryItemList[sid].ToString()))
			select sid).OrderBy((int sid) => model.GetOrder(sid)).ToList();
		return list3.Except(list5)
			.Concat(list5)
			.Union(list4)
			.Union(list2)
			.ToList();
	}

	/// <summary>
	/// Falls back to Important when the container has no first button.
	/// </summary>
	private ShopItemType GetFirstOrderButtonType()
	{
		ShopItemType result = ShopItemType.Important;
		ChooseItemTypeButton firstButton = this.ItemTypeButtonsContainer.GetFirstButton();
		if ((bool)firstButton)
		{
			result = firstButton.ShopItemType;
		}
		return result;
	}

	/// <summary>
	/// Runs when the highlighted slot's visibility changes. Because containers are recycled, the
	/// slot may now hold another sid, so the effect plays only while it still holds
	/// _highlightItemId and is visible.
	/// </summary>
	private void HighlightShopItem()
	{
		bool flag = _highlightItemId.Equals(_highlightedShopItem.ItemData.ItemSid);
		bool visible = _highlightedShopItem.Visible;
		if (flag && visible)
		{
			HighlightParticle.ShowParticle(_highlightedShopItem.transform);
			StartCoroutine(_highlightedShopItem.ShineItem());
		}
		if (!flag || !visible)
		{
			HighlightParticle.HideParticle();
		}
	}

	private void UpdateUIArrows()
	{
		int totalPages = GetTotalPages();
		// Current 1-based page, e.g. index 8 with ON_PAGE 4 gives page 3.
		int num = _indexFirstShopItem / ON_PAGE + 1;
		_uiScrollArrows.PreviousButton.gameObject.SetActive(_indexFirstShopItem > 0);
		_uiScrollArrows.NextButton.gameObject.SetActive(totalPages > num);
		if (this.OnScroll != null)
		{
			this.OnScroll(num, totalPages);
		}
	}

	private int GetTotalPages()
	{
		return _totalPages;
	}

	private void HideArrows()
	{
		_uiScrollArrows.PreviousButton.gameObject.SetActive(false);
		_uiScrollArrows.NextButton.gameObject.SetActive(false);
	}

	private void Awake()
	{
		checkFindTarget();
	}

	/// <summary>
	/// Opening plays the expand tween and enables input only when it finishes, halving the current
	/// placeholder alpha each time. Closing disables input at once and replaces the finish callback
	/// with an empty one, so the open callback cannot re-enable input after the reverse tween.
	/// </summary>
	public void SwitchSearch()
	{
		if (!_searchIsActive)
		{
			_searchTweenWidth.PlayForward();
			_searchTweenWidth.SetOnFinished(delegate
			{
				_searchInput.enabled = true;
				_searchInput.label.enabled = true;
				UILabel obj = _searchInput.label;
				string value;
				_searchInput.value = (value = string.Empty);
				obj.text = value;
				_searchInput.defaultText = Lang.localeDictionary["flash:1494511754351"];
				_searchInput.defaultColor = new Color(_searchInput.defaultColor.r, _searchInput.defaultColor.g, _searchInput.defaultColor.b, _searchInput.defaultColor.a / 2f);
			});
		}
		else
		{
			_searchTweenWidth.PlayReverse();
			_searchInput.enabled = false;
			_searchInput.label.enabled = false;
			UILabel obj2 = _searchInput.label;
			string value2;
			_searchInput.value = (value2 = string.Empty);
			obj2.text = value2;
			_searchTweenWidth.SetOnFinished(delegate
			{
			});
		}
		_searchIsActive = !_searchIsActive;
	}

	/// <summary>
	/// Leading spaces are trimmed and written back. An empty query restores the category view.
	/// Otherwise sids in the current category whose title contains the query, ignoring case, are
	/// kept in the dictionary's order rather than the sorted order. If nothing matches, the last
	/// typed character is removed and a not-found window opens.
	/// </summary>
	public void Search()
	{
		string text3 = _searchInput.value = _searchInput.value.TrimStart();
		if (string.IsNullOrEmpty(text3))
		{
			OnChooseItemCategory(_currentActiveItemType);
			return;
		}
		List<int> list = SortedShopItemList(_currentActiveItemType);
		_activeItemIDs.Clear();
		foreach (KeyValuePair<int, string> item in _sidTitleDictionary)
		{
			if (list.Contains(item.Key) && !_activeItemIDs.Contains(item.Key) && item.Value.ToLower().Contains(text3.ToLower()))
			{
				_activeItemIDs.Add(item.Key);
			}
		}
		if (_activeItemIDs.Count == 0)
		{
			_searchInput.value = _searchInput.value.Remove(_searchInput.value.Length - 1);
			ShowWindowNotFound();
		}
		else
		{
			DrawShopItemsGrid();
		}
	}

	private void ShowWindowNotFound()
	{
		WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.NotFound);
	}

	private void ClearSearchField()
	{
		_searchInput.value = string.Empty;
	}

	/// <summary>
	/// Collapses an open search field so it starts closed next time.
	/// </summary>
	private void OnDisable()
	{
		if (_searchIsActive)
		{
			SwitchSearch();
		}
	}

	/// <summary>
	/// Sprite name for each category.
	/// </summary>
	public static readonly Dictionary<ShopItemType, string> IconsSpriteNames = new Dictionary<ShopItemType, string>
	{
		{
			ShopItemType.Important,
			"Special"
		},
		{
			ShopItemType.FruitPlants,
			"Harvest"
		},
		{
			ShopItemType.Production,
			"Material"
		},
		{
			ShopItemType.Decor,
			"Decor"
		},
		{
			ShopItemType.Golden,
			"GoldenDec"
		},
		{
			ShopItemType.Animals,
			"Animal"
		},
		{
			ShopItemType.Resources,
			"Resource"
		}
	};

	/// <summary>
	/// Rank for each category, starting at 0 for Important.
	/// </summary>
	public static readonly Dictionary<ShopItemType, int> ButtonTypesOrder = new Dictionary<ShopItemType, int>
	{
		{
			ShopItemType.Important,
			0
		},
		{
			ShopItemType.Animals,
			1
		},
		{
			ShopItemType.Production,
			2
		},
		{
			ShopItemType.FruitPlants,
			3
		},
		{
			ShopItemType.Golden,
			4
		},
		{
			ShopItemType.Decor,
			5
		},
		{
			ShopItemType.Resources,
			6
		}
	};

	public bool IsThinDown => false;
}
