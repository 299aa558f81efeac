/*
 * Shows the player's stock in a paged grid with category buttons and a search box. UpdateItemsList
 * sorts each positive stock entry into category lists. OnChooseItemCategory or Search then picks
 * the ids in _activeItemIDs, and InitializePool fills the pooled containers from them. UpdatePool
 * recycles the end container as the player scrolls, moving _indexFirstShopItem in steps of four.
 * Initialization runs on the first OpenWindow and later openings call Refresh instead; while the
 * window is open, stock changes re-run Refresh. HighlightItem can bring one item to the front and
 * mark it with a particle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dict = System.Collections.Generic.Dictionary<int, int>;
using UnityEngine;

public class StockWindow : Window
{
	[SerializeField] 
	private GameObject _stockWindowContainer;

	[SerializeField] 
	private UICenterOnChild _centerOnChild;
	
	public StockScrollContainer StockScrollContainer;

	[SerializeField] 
	private StockItemTypeButtonsContainer ItemTypeButtonsContainer;

	/// <summary>
	/// Maps each category to a list of (sid, 1) pairs. The second value is always 1 as added here,
	/// not the stock count, and every listed item also appears under All.
	/// </summary>
	private Dictionary<GameDataType, List<KeyValuePair<int, int>>> _stockItemsList;

	/// <summary>
	/// Item ids feeding the grid, in display order. The list is replaced on each category choice
	/// and refilled by Search.
	/// </summary>
	private List<int> _activeItemIDs;

	private GameDataType _currentActiveItemType;

	#region ui block container fields
	public Collider BackgroundCloseCollider;
	
	[SerializeField] 
	private UIScrollView _gridScrollView;

	private SharpScroll _sharpScroll;

	public UINewPool _uiObjectsPool;

	public UILabel _paginatorLabel;
	
	/// <summary>
	/// Index in _activeItemIDs of the first item on the visible page. It moves in steps of four.
	/// </summary>
	private int _indexFirstShopItem;
	#endregion

	[SerializeField] 
	private UILabel titleLabel;
	
	public UIAttachedParticle HighlightParticle;

	[SerializeField] 
	private UIScrollArrows _uiScrollArrows;
	
	[SerializeField] 
	private UILabel _dolarCountLabel;
	
	[SerializeField] 
	private UILabel _coinCountLabel;

	[SerializeField] 
	private TweenWidth _searchTweenWidth;
	
	[SerializeField]
	private UIInput _searchInput;
	
	private bool IsInitialize;
	private string fromText;

	public static readonly Dictionary<GameDataType, string> IconsSpriteNames = new Dictionary<GameDataType, string>
	{
		{GameDataType.All, "All"},
		{GameDataType.FoodPlants, "Harvest"},
		{GameDataType.Material, "Material"},
		{GameDataType.Decor, "Decor"},
	};
	
	public static readonly Dictionary<GameDataType, int> ButtonTypesOrder = new Dictionary<GameDataType, int>
	{
		{GameDataType.All, 0},
		{GameDataType.FoodPlants, 1},
		{GameDataType.Material, 2},
		{GameDataType.Decor, 3},
	};

	private StockItem _highlightedStockItem;
	private int _highlightItemId;

	/// <summary>
	/// Static, so it is shared by every StockWindow. It maps each sid to its localized title and is
	/// read only by Search.
	/// </summary>
	private static Dictionary<int, string> _sidTitleDictionary;
	/// <summary>
	/// Built in Initialization from fromText, which SetLocales fills, so SetLocales must run first.
	/// </summary>
	private string _paginatorSeparator;
	
	public StockWindow()
	{
	}

	public StockWindow(Collider backgroundCloseCollider)
	{
		BackgroundCloseCollider = backgroundCloseCollider;
	}

	public GameDataType CurrentActiveItemType
	{
		get { return _currentActiveItemType; }
	}
	
	public Dictionary<GameDataType, List<KeyValuePair<int, int>>> StockItemsList
	{
		get { return _stockItemsList; }
	}

	public int IndexFirstShopItem
	{
		set { _indexFirstShopItem = value; }
	}

	public bool IsSwitchedTab { get; set; }

	/// <summary>
	/// Rebuilds the category lists and redraws the grid. If the current category has no items left,
	/// it falls back to the first button's type. UpdateActiveItemsIDList never returns null, so the
	/// Count test decides.
	/// </summary>
	public void Refresh()
	{
		UpdateItemsList();
		
		var activeItemIds = UpdateActiveItemsIDList(CurrentActiveItemType);
		if (activeItemIds == null || activeItemIds.Count == 0)
		{
			OnChooseItemCategory(GetFirstOrderButtonType());
		}
		else
		{
			OnChooseItemCategory(CurrentActiveItemType);
		}
	}

	/// <summary>
	/// Runs on the first OpenWindow. The pool and scroll hooks are set up before
	/// OnChooseItemCategory, because drawing fills pooled containers and updates _sharpScroll.
	/// </summary>
	protected override void Initialization()
	{
		IsSwitchedTab = false;
		
		base.Initialization();
		_paginatorSeparator = " " + fromText + " ";
		_stockItemsList = new Dictionary<GameDataType, List<KeyValuePair<int, int>>>();

		var pool = grid.GetComponent<UIGrid>();
		_uiObjectsPool.CreatePool<StockScrollContainer>(pool.gameObject);
		_uiObjectsPool.SetExtremeObjects();

		_centerOnChild.Recenter();

		_sharpScroll = _gridScrollView.GetComponent<SharpScroll>();
		if (_sharpScroll != null)
		{
			_sharpScroll.InitializeScroll();
			// Each scroll step then recycles a container through UpdatePool.
			_sharpScroll.OnScrollAction += UpdatePool;
		}

		_gridScrollView.onDragStarted += ToolTipManager.instance.HideToolTip;

		ParseItemsStorageData();

		ItemTypeButtonsContainer.CreateItemTypesButtons(StockItemsList);
		
		//to set correct item in header
		OnChooseItemCategory(GetFirstOrderButtonType());
		
		IsInitialize = true;
	}

	/// <summary>
	/// contentParams is ignored, and the base receives null.
	/// </summary>
	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		
		UpdateMoneyLabel();
			
		// Added on every open and removed in CloseWindow, so stock changes redraw the grid and
		// money labels only while the window is open.
		Stock.OnStockUpdate += this.Refresh;
		Stock.OnStockUpdate += this.UpdateMoneyLabel;
			
		if (!IsInitialize)
		{
			Initialization();
		}
		else
		{
			Refresh();
			// Refresh redraws the grid, and this call then re-reads every pooled slot.
			RefreshStockItems();
		}

		ItemTypeButtonsContainer.CreateItemTypesButtons(StockItemsList);
		
		BackgroundCloseCollider.enabled = true;
		
		iTween.Stop(gameObject);
		
		// Places the panel 850 units up, then slides it to y 0 in 0.15 s. OnShowTweenEnd adds the
		// punch effect when the move ends.
		_stockWindowContainer.transform.localPosition = new Vector3(_stockWindowContainer.transform.localPosition.x, 850, _stockWindowContainer.transform.localPosition.z);
		
		iTween.MoveTo(_stockWindowContainer, iTween.Hash
		(
			"islocal", true,
			"y", 0,
			"movetopath", false,
			"time", 0.15f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnShowTweenEnd",
			"oncompletetarget", gameObject
		));
		TopPanelBridge.UIPanel.RemoveStockBuildingsCounter();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		Stock.OnStockUpdate -= this.Refresh;
		Stock.OnStockUpdate -= this.UpdateMoneyLabel;
		
		// The panel slides down 850 units over 0.5 s, and DelayCloseWindowBase deactivates the
		// object when the move ends.
		CloseWindowWithDelay(false);
		
		iTween.Stop(gameObject);

		iTween.MoveTo(_stockWindowContainer, iTween.Hash
		(
			"islocal", true,
			"y", -850f,
			"movetopath", false,
			"time", 0.5f,
			"oncomplete", "DelayCloseWindowBase",
			"oncompletetarget", gameObject
		));

		_highlightItemId = 0;

		BackgroundCloseCollider.enabled = false;
		ClearObjects();
	}
	
	/// <summary>
	/// Keeps the pooled containers ahead of the scroll. After the index moves by four, if the
	/// scroll has no node past the active one and items exist that way, the container at the far
	/// end moves beside the near end and is refilled. Example for Next: with 10 ids, index 0
	/// becomes 4, and 4 + 4 &lt; 10. The first container moves right of the last and shows items 8
	/// and 9, and its other slots are empty.
	/// </summary>
	public void UpdatePool(SharpScroll.ScrollDirection direction)
	{
		var first = _uiObjectsPool.GetFirst<StockScrollContainer>();
		var last = _uiObjectsPool.GetLast<StockScrollContainer>();

		#region Scrolling previous
		if (direction.Equals(SharpScroll.ScrollDirection.Previous))
		{
			_indexFirstShopItem -= 4;
			
			// True when a page exists before the new first page. For example, index 4 gives 0, so
			// the recycled container shows items 0 to 3.
			var lessEdge = _indexFirstShopItem - 4 >= 0;
			
			if (_sharpScroll.ActiveNode.Previous == null && lessEdge)
			{
				var lastPosition = last.transform.localPosition;
				lastPosition.x = first.transform.localPosition.x - grid.GetComponent<UIGrid>().cellWidth;
				last.transform.localPosition = lastPosition;
				
				for (var i = 0; i < last.StockItems.Length; i++)
				{
					var itemID = _indexFirstShopItem - 4 + i;

					if (itemID < _activeItemIDs.Count)
					{
						last.StockItems[i].gameObject.SetActive(true);
						last.StockItems[i].UpdateItem(_activeItemIDs[itemID], _currentActiveItemType);
					}
					else
					{
						last.StockItems[i].UpdateItemAsEmpty();
					}
				}

				// Called after the move so the pool and the scroll pages account for the
				// repositioned container.
				_uiObjectsPool.UpdateLastElement();
				_sharpScroll.UpdatePages();
			}
		}
		#endregion

		#region Scrolling next
		if (direction.Equals(SharpScroll.ScrollDirection.Next))
		{
			_indexFirstShopItem += 4;
			
			var moreEdge = _indexFirstShopItem + 4 < _activeItemIDs.Count;
			
			if (_sharpScroll.ActiveNode.Next == null && moreEdge)
			{
				var firstPosition = first.transform.localPosition;
				firstPosition.x = last.transform.localPosition.x + grid.GetComponent<UIGrid>().cellWidth;
				first.transform.localPosition = firstPosition;

				for (var i = 0; i < first.StockItems.Length; i++)
				{
					var itemID = _indexFirstShopItem + 4 + i;

					if (itemID < _activeItemIDs.Count)
					{
						first.StockItems[i].gameObject.SetActive(true);
						first.StockItems[i].UpdateItem(_activeItemIDs[itemID], _currentActiveItemType);
					}
					else
					{
						first.StockItems[i].UpdateItemAsEmpty();
					}
				}

				_uiObjectsPool.UpdateFirstElement();
				_sharpScroll.UpdatePages();
			}
		}
		#endregion

		UpdateUIArrows();
	}

	/// <summary>
	/// Scrolls one page and centres on the scroll's new active node.
	/// </summary>
	public void OnScrollNext()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		_sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
		_centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
	}
	
	public void OnScrollPrevious()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		_sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
		_centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
	}

	/// <summary>
	/// Calls the parameterless UpdateItem on every slot of every pooled container. Unlike
	/// InitializePool, it does not reassign ids.
	/// </summary>
	public void RefreshStockItems()
	{
		for (int i = 0; i < _uiObjectsPool.Count; i++)
		{
			var container = _uiObjectsPool[i] as StockScrollContainer;
			
			foreach (var item in container.StockItems)
			{
				item.UpdateItem();
			}
		}
	}

	/// <summary>
	/// The highlight starts only when itemType has an entry in _stockItemsList. TryGetValue
	/// replaces the list built above.
	/// </summary>
	public void HighlightItem(int itemID, GameDataType itemType)
	{
		var stockItemsListByType = new List<KeyValuePair<int, int>>();
		var itemAmount = GameData.GetModel<GameDataModel.StorageDataModel>().GetOrder(itemID);
		stockItemsListByType.Add(new KeyValuePair<int, int> (itemID, itemAmount));
		
		if (_stockItemsList.TryGetValue(itemType, out stockItemsListByType))
		{
			StartCoroutine(Highlight(itemID, itemType));
		}
	}

	/// <summary>
	/// Waits until Initialization has finished, then puts itemID first in its category. It
	/// therefore lands in the first slot of the first container, which gets the particle and the
	/// shine.
	/// </summary>
	IEnumerator Highlight(int itemID, GameDataType itemType)
	{
		while (!IsInitialize)
		{
			yield return null;
		}
		
		OnChooseItemCategory(itemType, itemID);

		var firstItem = _uiObjectsPool.GetFirst<StockScrollContainer>().StockItems.First();
		_highlightedStockItem = firstItem;
		HighlightParticle.ShowParticle(firstItem.transform);
		StartCoroutine(firstItem.ShineItem());
		// Removing before adding keeps a single handler even if Highlight runs again on the same
		// item.
		firstItem.OnChangeVisible -= HighlightShopItem;
		firstItem.OnChangeVisible += HighlightShopItem;
	}
	#region drawing
	/// <summary>
	/// Resets the page index and fills containers in order from the start of _activeItemIDs. A
	/// container whose first slot would fall past the end is hidden. Example with 6 ids and four
	/// slots each: the first container shows 0 to 3, the second shows 4 and 5 plus two empty slots,
	/// and any further container is hidden.
	/// </summary>
	private void InitializePool()
	{
		var pool = grid.GetComponent<UIGrid>();
        
		_indexFirstShopItem = 0;

		int itemID = 0;

		_uiObjectsPool.ResetElementsOrder();

		for (int i = 0; i < _uiObjectsPool.Count; i++)
		{
			var container = _uiObjectsPool[i] as StockScrollContainer;
			
			if (itemID >= _activeItemIDs.Count)
			{
				NGUITools.SetActive(container.gameObject, false);
				continue;
			}
			
			NGUITools.SetActive(container.gameObject, true);

			for (var j = 0; j < container.StockItems.Length; j++)
			{
				if (itemID < _activeItemIDs.Count)
				{
					container.StockItems[j].gameObject.SetActive(true);
					container.StockItems[j].UpdateItem(_activeItemIDs[itemID], _currentActiveItemType); 
				}
				else
				{
					container.StockItems[j].UpdateItemAsEmpty();
				}
                
				++itemID;
			}
		}
        
		_sharpScroll.UpdatePages();
		_sharpScroll.SetToDefault(-1);
		pool.Reposition();

		UpdateUIArrows();
	}

	private void DrawShopItemsGrid()
	{
		ShowShopItemsGrid();

		var pool = grid.GetComponent<UIGrid>();
		InitializePool();
		pool.Reposition();
	}
	
	private void ShowShopItemsGrid()
	{
		if (grid.activeInHierarchy)
		{
			return;
		}

		NGUITools.SetActive(grid, true);
	}
	#endregion

	#region chooseItemCategory
	/// <summary>
	/// Clears the search text, switches the button, hides the particle and redraws from the first
	/// page with every id of the category.
	/// </summary>
	public void OnChooseItemCategory(GameDataType itemType)
	{
		ClearSearchField();
		
		ActivateItemType(itemType);
		
		if (HighlightParticle.IsPlay)
		{
			HighlightParticle.HideParticle();
		}

		var button = ItemTypeButtonsContainer.GetButton(itemType);

		_activeItemIDs = UpdateActiveItemsIDList(itemType);
		
		DrawShopItemsGrid();
	}
	
	/// <summary>
	/// Moves itemID to the front. Remove drops only its first occurrence, and Insert adds it even
	/// when it was not in the category. Unlike the other overload, this one keeps the search text
	/// and the particle.
	/// </summary>
	public void OnChooseItemCategory(GameDataType itemType, int itemID)
	{
		ActivateItemType(itemType);

		_activeItemIDs = UpdateActiveItemsIDList(itemType);
		
		_activeItemIDs.Remove(itemID);
		_activeItemIDs.Insert(0, itemID);

		_highlightItemId = itemID;
		
		DrawShopItemsGrid();
	}

	/// <summary>
	/// If itemType has no button, nothing changes here and _currentActiveItemType keeps its old
	/// value, although callers still rebuild the list for itemType.
	/// </summary>
	private void ActivateItemType(GameDataType activateItemType)
	{
		var button = ItemTypeButtonsContainer.GetButton(activateItemType);

		if (button == null)
		{
			return;
		}

		var currentButton = ItemTypeButtonsContainer.GetButton(CurrentActiveItemType);
		if (currentButton != null)
		{
			currentButton.MakeUnactive();
		}
		
		_currentActiveItemType = activateItemType;
		
		button.MakeActive();
	}

	/// <summary>
	/// Returns a new list of the category's sids in stored order. An unknown category gives an
	/// empty list, never null.
	/// </summary>
	public List<int> UpdateActiveItemsIDList(GameDataType itemType)
	{
		List<int> iDs = new List<int>();
		
		List<KeyValuePair<int, int>> outValue = null;
		
		_stockItemsList.TryGetValue(itemType, out outValue);

		if (outValue != null)
		{
			iDs = outValue.Select(key => key.Key).ToList();
		}

		return iDs;
	}
	#endregion
	
	#region close window
	private void DelayCloseWindowBase()
	{
		NGUITools.SetActive(gameObject, false);
	}
	#endregion
	
	#region  tweens
	private void OnShowTweenEnd()
	{
		Helper.TweenPunchScale(Background, new Vector2(0, 0.08f));
		Helper.TweenPunchPosition(Background, new Vector2(0, 0.1f));
		Helper.TweenPunchPosition(grid, new Vector2(0, 0.1f));
	}
	#endregion

	#region parse items
	/// <summary>
	/// Rebuilds both dictionaries from the filtered stock and skips non-positive counts. Every
	/// handled type goes into All. Decor kinds also go into Decor, and fields and food plants into
	/// FoodPlants. Materials go into FoodPlants when a plant produces them, otherwise into
	/// Material. Unknown types are logged and left out of the search titles too.
	/// </summary>
	private void UpdateItemsList()
	{
		_stockItemsList = new Dictionary<GameDataType, List<KeyValuePair<int, int>>>();
		_sidTitleDictionary = new Dictionary<int, string>();

		Dictionary<int, int> temp = Stock.instance.helper.FilterStock(true, true);
		foreach (KeyValuePair<int, int> pair in temp)
		{
			if (pair.Value <= 0) continue;
			switch (GameData.GetModel<GameDataModel.IndexerDataModel>().GetSIDType(pair.Key))
			{
				case GameDataType.Animal:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Barter:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Box:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Building:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Decor:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.Decor, pair.Key);
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Singledecor:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.Decor, pair.Key);
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Golden:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.Decor, pair.Key);
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Material:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.All, pair.Key);
					if(IsFoodProduct(pair.Key))
					{
						AddToStockItem(GameDataType.FoodPlants, pair.Key);
					}
					else
					{
						AddToStockItem(GameDataType.Material, pair.Key);
					}
					break;
				case GameDataType.Resource:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Walkgolden:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.Decor, pair.Key);
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.FoodPlants:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.FoodPlants, pair.Key);
					AddToStockItem(GameDataType.All, pair.Key);
					break;
				case GameDataType.Field:
					_sidTitleDictionary.Add(pair.Key, Lang.GetTitle(pair.Key));
					AddToStockItem(GameDataType.FoodPlants, pair.Key);
					AddToStockItem(GameDataType.All, pair.Key);
					break;
			   default:
					Debug.LogError(pair.Key + " Not found category!!!");
					break;
			}
		}
	}

	private void AddToStockItem(GameDataType key, int sid)
	{
		if (GameData.GetModel<GameDataModel.MaterialsDataModel>().Contains(sid))
		{
			var material = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
			// Materials flagged invisible are kept out of every category, though their title is
			// already in _sidTitleDictionary.
			if (material.Visible == 0) return;
		}
		
		if (!_stockItemsList.ContainsKey(key))
		{
			_stockItemsList.Add(key, new List<KeyValuePair<int, int>>());
			_stockItemsList[key].Add(new KeyValuePair<int, int>(sid, 1));
		}
		else
		{
			_stockItemsList[key].Add(new KeyValuePair<int, int>(sid, 1));
		}
	}

	/// <summary>
	/// A linear scan that returns true if any plant's Outs or any food plant's Out lists the sid.
	/// </summary>
	private bool IsFoodProduct (int sid)
	{
		foreach (var plantId in GameData.GetModel<GameDataModel.PlantDataModel>().GetKeys())
		{
			var plant = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(plantId);
			foreach (var pair in plant.Outs)
			{
				if (sid == pair.Key) return true;
			}
		}

		foreach (var food in GameData.GetModel<GameDataModel.FoodPlantDataModel>()._foodData)
		{
			foreach (var pair in food.Value.Out)
			{
				if (sid == pair.Key) return true;
			}
		}

		return false;
	}
	

	private void ParseItemsStorageData()
	{
		UpdateItemsList();
	}
	#endregion

	/// <summary>
	/// Falls back to All when there is no first button. The bool test is Unity's object check.
	/// </summary>
	private GameDataType GetFirstOrderButtonType()
	{
		GameDataType type = GameDataType.All;

		var firstButton = ItemTypeButtonsContainer.GetFirstButton();
		if (firstButton)
		{
			type = firstButton.StockItemType;
		}

		return type;
	}

	#region particle and highlight
	/// <summary>
	/// Runs when the highlighted slot changes visibility. The particle stays only while that slot
	/// still holds the highlighted sid and is visible.
	/// </summary>
	private void HighlightShopItem()
	{
		var idIsCorrect = _highlightItemId.Equals(_highlightedStockItem.ItemData.ItemSid);
		var itemIsFind = _highlightedStockItem.Visible;

		if (idIsCorrect && itemIsFind)
		{
			HighlightParticle.ShowParticle(_highlightedStockItem.transform);
		}
		
		if (!idIsCorrect || !itemIsFind)
		{
			HighlightParticle.HideParticle();
		}
	}
	#endregion
	
	#region scroll arrows
	/// <summary>
	/// Each arrow shows only when a page exists on that side. The label reads page, separator,
	/// total. The total is count / 4 plus 0.3, rounded: 10 ids give 2.8, so 3, and 8 ids give 2.3,
	/// so 2. An empty list shows 0 and 0.
	/// </summary>
	private void UpdateUIArrows()
	{
		_uiScrollArrows.PreviousButton.gameObject.SetActive(_indexFirstShopItem > 0);

		_uiScrollArrows.NextButton.gameObject.SetActive
        (
            _indexFirstShopItem + 4 < _activeItemIDs.Count
        );

        #region update paginator label
        
		// Example: index 8 gives page 3.
		var pageNumber = _activeItemIDs.Count > 0
			? _indexFirstShopItem / 4 + 1
			: 0;
        
		_paginatorLabel.text = pageNumber +
		                       _paginatorSeparator +
		                       Mathf.RoundToInt(_activeItemIDs.Count / 4f + 0.3f);
		
        #endregion
	}
	#endregion
	
	/// <summary>
	/// fromText is read by Initialization, so SetLocales has to run before it.
	/// </summary>
	private void Awake()
	{
		UpdateMoneyLabel();
		SetLocales();
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.localeDictionary["flash:1382952379767"];
		fromText = Lang.localeDictionary["flash:1382952379993"];
	}

	private void UpdateMoneyLabel()
	{
		_dolarCountLabel.text = Stock.instance.GetMaterialCount(Stock.GEMS).ToString();
		_coinCountLabel.text = Stock.instance.GetMaterialCount(Stock.COINS).ToString();
	}

	#region search
	private bool _searchIsActive;
	/// <summary>
	/// -1 marks that the placeholder's original alpha has not been captured yet.
	/// </summary>
	private float _searchDefaultAlpha = -1f;

	/// <summary>
	/// Toggles the search box. Opening widens it and, when the tween ends, enables and clears the
	/// input and sets the placeholder to half its first captured alpha. Closing shrinks it and
	/// disables the input at once. It also swaps in an empty finish callback, so the opening setup
	/// does not run when the reverse tween ends.
	/// </summary>
	public void SwitchSearch()
	{
		if (!_searchIsActive)
		{
			_searchTweenWidth.PlayForward();
			_searchTweenWidth.SetOnFinished(() =>
			{
				_searchInput.enabled = true;
				_searchInput.label.enabled = true;
				_searchInput.value = string.Empty;
				_searchInput.label.text = string.Empty;
				_searchInput.defaultText = Lang.localeDictionary["flash:1494511754351"];
				if (_searchDefaultAlpha < 0f)
				{
					_searchDefaultAlpha = _searchInput.defaultColor.a;
				}
				_searchInput.defaultColor = new Color(_searchInput.defaultColor.r ,
					_searchInput.defaultColor.g ,
					_searchInput.defaultColor.b ,
					_searchDefaultAlpha / 2);
			});
		}

		else
		{
			_searchTweenWidth.PlayReverse();
			_searchInput.enabled = false;
			_searchInput.label.enabled = false;
			_searchInput.value = string.Empty;
			_searchInput.label.text = string.Empty;
			_searchTweenWidth.SetOnFinished(() => { });
		}

		_searchIsActive = !_searchIsActive;
	}

	/// <summary>
	/// Keeps the current category's ids whose title contains the text, ignoring case and leading
	/// spaces. Empty text restores the full category.
	/// </summary>
	public void Search()
	{
		string searchText = _searchInput.value.TrimStart();
		_searchInput.value = searchText;		

		if (string.IsNullOrEmpty(searchText))
		{
			this.OnChooseItemCategory(_currentActiveItemType);
			return;
		}
	
		var ids = UpdateActiveItemsIDList(_currentActiveItemType);
		
		_activeItemIDs.Clear();
	   
		foreach (KeyValuePair<int, string> pair in _sidTitleDictionary)
		{
			// ids is a fresh list, so clearing _activeItemIDs does not touch it. Result order
			// follows _sidTitleDictionary.
			if (ids.Contains(pair.Key) && !_activeItemIDs.Contains(pair.Key) && pair.Value.ToLower().Contains(searchText.ToLower()))
			{
				_activeItemIDs.Add(pair.Key);
			}
		}

		if (_activeItemIDs.Count == 0)
		{
			// On no match, the last typed character is removed, so "cors" becomes "cor", and a
			// not-found window opens. searchText is non-empty here, so Length - 1 is at least 0.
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
	/// Collapses an open search so the next opening starts closed.
	/// </summary>
	private void OnDisable()
	{
		if (_searchIsActive)
		{
			SwitchSearch();
		}
	}
	#endregion
}
