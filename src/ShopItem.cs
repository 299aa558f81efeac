/*
 * Drives one cell of the shop grid. UpdateItem(sid, group) builds a fresh ShopItemData and then
 * reapplies every widget from its flags: button, icon, price, level label, click handler, backing,
 * sold-out marks, title, golden backing and prestige. UpdateItemAsEmpty hides all of them for a
 * blank cell. The click handler chosen during the refresh starts one of three flows: unlocking the
 * item with currency 3, buying a unit that is then placed on the map, or buying an energy item
 * straight into the stock with a flying pickup effect. The unlock and map-buy flows refresh the
 * cell afterwards. Update polls the widget's visibility and raises OnChangeVisible on each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    public UI2DSprite ItemSprite;
    public int ItemSpriteWidth;
    public int ItemSpriteHeight;
    
    public GameObject backShine;
    public TweenAlpha backShineAlphaTween;
    
    public UIShaderSprite BackgroundSprite;
    public Color AvailableSpriteColor;
    public Color NotAvailableSpriteColor;
    
    public UILabel ItemNameLabel;
    public UILabel RequiredLevelLabel;

    public UISprite EmptyIconSprite;

    public UILabel PriceCountLabel;
    public UISprite PriceCurrencySprite;
    public GameObject GoldCorner;

    public Color CoinColor;
    public Color GemColor;

    public Color CoinColorEffect;
    public Color GemColorEffect;

    public string CoinSpriteName;
    public string GemSpriteName;

    public UIButton Button;

    public UILabel ButtonCenterLabel;

    public UILabel OpenItemLabel;
    public UILabel OpenItemPriceLabel;
    public GameObject OpenItemContainer;

    public UISprite ButtonSprite;
    public string FindSpriteName;
    public string BuySpriteName;
    public string OpenSpriteName;
    public string NotAvailableName;

    private const string StandartShaderName = "Unlit/Transparent Colored";
    private const string GrayShaderName = "Hidden/Unlit/Transparent Gray 1";

    public UISprite SoldOutSprite;
    public UILabel SoldOutText;
    public UILabel SoldOutCounter;

    /// <summary>
    /// Template object cloned under OverDepthItems by ConfirmedBuyToStock for the flying pickup
    /// effect.
    /// </summary>
    public CollectedItem _collectedItem;

    /// <summary>
    /// Null marks an empty cell. UpdateItem() then shows the empty state instead of rebuilding.
    /// </summary>
    public ShopItemData ItemData;

	public GameObject NextUpdateBack;

	public UILabel NextUpdateLabel;

	public UILabel	PrestigeLabel;

	public GameObject PrestigeContainer;

	private string _buyLocalizationText;
	private string _findLocalizationText;
	private string _notAvailableText;

	private UIWidget _UIWidget;

	/// <summary>
	/// Raised at the end of every successful UpdateItem(sid, group), after all widgets are
	/// refreshed.
	/// </summary>
	public event Action<ShopItem> UpdateItemEvent;
	public event Action OnChangeVisible;

	/// <summary>
	/// Last visibility seen by Update. It starts false, so the first frame the widget is visible
	/// raises OnChangeVisible.
	/// </summary>
	private bool isVisible;

	private UIDragScrollView _dragScrollView;

    /// <summary>
    /// Buyable only when level, location and remaining count all allow it. One false flag hides the
    /// price and dims the icon and title.
    /// </summary>
    bool CanBuyItem
    {
        get { return ItemData.IsAvailableByLevel && ItemData.IsAvailableByLocation && ItemData.IsAvailableByCount; }
    }

    bool CanFindItem
    {
        get { return !ItemData.IsAvailableByLocation; }
    }

	public bool Visible
	{
		get
		{
			return _UIWidget.isVisible;
		}
	}

    /// <summary>
    /// Price is stored XOR-masked in ItemData, so it is unmasked on every read. Use this property,
    /// not ItemData.Price.
    /// </summary>
    public int ItemPrice
    {
        get { return ItemData.DecryptValue(ItemData.Price); }
    }

	void Awake()
	{
		_buyLocalizationText = Lang.localeDictionary["flash:1382952379751"];
		_findLocalizationText = Lang.localeDictionary["flash:1405687705056"];
		_notAvailableText = "Not Available";

		OpenItemLabel.text = Lang.localeDictionary["flash:1382952379890"];	

		_UIWidget = GetComponent<UIWidget>();

		// Starts with no data so that a parameterless UpdateItem before any sid is assigned
		// renders the empty cell.
		ItemData = null;

		SoldOutText.text = Lang.localeDictionary["flash:1403518557570"];


		NextUpdateLabel.text = Lang.localeDictionary["flash:1543998125017"];
	}

	public void Update()
	{
		// Fires only on a transition, not every frame. visible, visible, hidden raises the event
		// twice in total.
		if(isVisible != Visible)
		{
			isVisible = Visible;
			if(OnChangeVisible != null)
			{
				OnChangeVisible();
			}
		}
	}

    /// <summary>
    /// The null check never fails for a constructor call. The refresh always runs and replaces
    /// ItemData with a new snapshot built from current game data.
    /// </summary>
    public void UpdateItem(int sid, ShopItemType group)
    {
        ShopItemData newItem = new ShopItemData(sid, group);
        if (newItem != null)
        {
            ItemData = newItem;

            // UpdateButton runs first because it hides the button when the item is sold out.
            // UpdateBacksForGolden runs after UpdateBackgroundSprite so the golden backing name is
            // set last.
            UpdateButton();
            UpdateItemSprite();
            UpdatePriceContainer();
            UpdateRequiredLevelLabel();
            UpdateOnButtonClickEvent();
            UpdateBackgroundSprite();
            UpdateSoldOutLabel();
            UpdateTitleLabel();
            UpdateBacksForGolden();
            UpdatePrestige();

			// The next-update marker is cleared on every refresh, so ShowAvailableInNextUpdates
			// must be called after UpdateItem to stay visible.
			NGUITools.SetActive(NextUpdateBack, false);

			if (UpdateItemEvent != null)
            {
                UpdateItemEvent(this);
            }
        }
    }

    /// <summary>
    /// Returns true when the existing sid was rebuilt and false when the cell was shown as empty.
    /// </summary>
    public bool UpdateItem()
    {
        if (ItemData != null)
        {
            UpdateItem(ItemData.ItemSid, ItemData.ItemType);
            return true;
        }
        else
        {
            UpdateItemAsEmpty();
            return false;
        }
    }

    public void UpdateItemAsEmpty()
    {
        ItemData = null;

        NGUITools.SetActive(EmptyIconSprite.gameObject, true);

        NGUITools.SetActive(ItemSprite.gameObject, false);
        NGUITools.SetActive(ItemNameLabel.gameObject, false);
        NGUITools.SetActive(RequiredLevelLabel.gameObject, false);
        NGUITools.SetActive(PriceCountLabel.gameObject, false);
        NGUITools.SetActive(PriceCurrencySprite.gameObject, false);
        NGUITools.SetActive(Button.gameObject, false);
        NGUITools.SetActive(SoldOutSprite.gameObject, false);
        NGUITools.SetActive(SoldOutCounter.gameObject, false);
			NGUITools.SetActive(NextUpdateBack, false);
        NGUITools.SetActive(PrestigeContainer, false);
        // Resets the backing that UpdateBacksForGolden may have switched to the golden variant.
        BackgroundSprite.spriteName = "SimpleBacking";
        NGUITools.SetActive(GoldCorner, false);
    }

	public void ShowAvailableInNextUpdates()
	{
		NGUITools.SetActive(NextUpdateBack, true);
	}

    void UpdateButton()
    {
        // The button is hidden for sold-out items. The early return then skips the label and
        // sprite updates.
        NGUITools.SetActive(Button.gameObject, ItemData.IsAvailableByCount);

        if (!Button.gameObject.activeSelf)
            return;

        UpdateOpenItemLabel();
        UpdateButtonSprite();
    }

    void UpdatePriceContainer()
    {
        NGUITools.SetActive(PriceCurrencySprite.gameObject, CanBuyItem);
        NGUITools.SetActive(PriceCountLabel.gameObject, CanBuyItem);
        
        if(CanBuyItem)
        {
            string spriteName = string.Empty;
            Color color = PriceCountLabel.color;
            Color effectColor = PriceCountLabel.effectColor;
            
            switch (ItemData.Currency)
            {
                // soft
                case 2:
                    color = CoinColor;
                    effectColor = CoinColorEffect;
                    spriteName = CoinSpriteName;
                    break;

                // hard
                case 3:
                    color = GemColor;
                    effectColor = GemColorEffect;
                    spriteName = GemSpriteName;
                    break;

                // An unknown currency clears the icon and keeps the label's current colors.
                default:
                    spriteName = string.Empty;
                    break;
            }

            PriceCurrencySprite.spriteName = spriteName;
            PriceCountLabel.color = color;
            PriceCountLabel.effectColor = effectColor;
            PriceCountLabel.text = ItemPrice.ToString();
        }
    }
    
    void UpdateItemSprite()
    {
        NGUITools.SetActive(EmptyIconSprite.gameObject, false);
        NGUITools.SetActive(ItemSprite.gameObject, true);

        // Sold-out items are drawn with the gray shader. Items that are only locked keep the
        // normal shader and are tinted with NotAvailableSpriteColor below.
        string shader = ItemData.IsAvailableByCount ? StandartShaderName : GrayShaderName;
        ItemSprite.sprite2D = SpriteManager.instance.GetSprite(ItemData.ItemSid);
        ItemSprite.shader = Shader.Find(shader);
        // Scales the new sprite to fit the ItemSpriteWidth by ItemSpriteHeight box.
        SpriteManager.MakeSpritePerfect(ItemSprite, ItemSpriteWidth, ItemSpriteHeight);

        Color color = CanBuyItem ? AvailableSpriteColor : NotAvailableSpriteColor;
        ItemSprite.color = color;
    }

    void UpdateRequiredLevelLabel()
    {
        NGUITools.SetActive(RequiredLevelLabel.gameObject, ItemData.NeedOpenItem);

        if (ItemData.NeedOpenItem)
        {
            // Shown only while the item must be unlocked by level, with the required level
            // appended to the localized text.
            RequiredLevelLabel.text = Locale.Concat("flash:1382952380085", ItemData.RequiredLevel.ToString());
        }
    }

    void UpdateButtonText()
    {
        bool canChoose = CanBuyItem || CanFindItem;
        NGUITools.SetActive(ButtonCenterLabel.gameObject, canChoose);

        if (canChoose)
        {
            ButtonCenterLabel.text = CanBuyItem ? _buyLocalizationText : _findLocalizationText;
        }

        if (!ItemData.IsAvailableByCount)
        {
            ButtonCenterLabel.text = _notAvailableText;
        }
    }

    void UpdateOpenItemLabel()
    {
        NGUITools.SetActive(OpenItemContainer, false);
    }

    void UpdateSoldOutLabel()
    {
        NGUITools.SetActive(SoldOutSprite.gameObject, !ItemData.IsAvailableByCount);
        // The counter appears only when there is a cap and at least one copy exists. For example,
        // 2 copies with a cap of 5 show "2/5". A cap of 0 means unlimited, so no counter is shown.
        if (ItemData.MaxCount > 0 && ItemData.ItemsCount > 0)
        {
            SoldOutCounter.text = string.Format("{0}/{1}", ItemData.ItemsCount, ItemData.MaxCount);
            NGUITools.SetActive(SoldOutCounter.gameObject, true);
        }
        else
            NGUITools.SetActive(SoldOutCounter.gameObject, false);
    }

    void UpdateTitleLabel()
    {
        ItemNameLabel.text = ItemData.Name;
        Color color = ItemNameLabel.color;
        // Unbuyable items show their title at half opacity.
        color.a = CanBuyItem ? 1 : 0.5f;
        ItemNameLabel.color = color;
        NGUITools.SetActive(ItemNameLabel.gameObject, true);
    }

    void UpdateButtonSprite()
    {
        // Later checks override earlier ones. The final rule forces the open sprite for currency
        // 3, which ShopItemData also assigns to every level-locked item.
        string spriteName = string.Empty;

        if (ItemData.IsAvailableByLevel && ItemData.IsAvailableByLocation)
            spriteName = BuySpriteName;

        if (!ItemData.IsAvailableByLocation)
            spriteName = FindSpriteName;

        if (!ItemData.IsAvailableByLevel && ItemData.IsAvailableByLocation)
            spriteName =  OpenSpriteName;

        if (!ItemData.IsAvailableByCount)
            spriteName = NotAvailableName;

        if (ItemData.Currency == 3)
            spriteName = OpenSpriteName;

        ButtonSprite.spriteName = spriteName;
    }

    void UpdateOnButtonClickEvent()
    {
        // Checks run from lowest to highest priority, and each match replaces the delegate: open,
        // buy, find, buy-to-stock, then sold out. The sold-out case gets an empty delegate, so
        // clicking it does nothing.
        EventDelegate onClick = new EventDelegate();

        if (ItemData.NeedOpenItem)
        {
            onClick = new EventDelegate(OnClickOpenItem);
        }
        if (CanBuyItem)
        {
            onClick = new EventDelegate(OnClickBuyItem);
        }
        if (CanFindItem)
        {
            onClick = new EventDelegate(OnClickFindItem);
        }
        if (ItemData.IsStockItem)
        {
            onClick = new EventDelegate(OnClickBuyItemToStock);
        }
        if (!ItemData.IsAvailableByCount)
        {
            onClick = new EventDelegate();
        }

        // Assigns a new list instead of adding, so handlers from earlier refreshes do not pile up.
        Button.onClick = new List<EventDelegate> { onClick };
    }

    void UpdateBackgroundSprite()
    {
        string shader = ItemData.IsAvailableByCount ? StandartShaderName : GrayShaderName;
        BackgroundSprite.ReapplyShader(Shader.Find(shader));
    }

    void UpdateBacksForGolden()
    {
        // Items whose storage type is "golden" get the golden backing and corner. All other items
        // get the plain backing back.
        if (GameData.GetModel<GameDataModel.StorageDataModel>().GetStorageType (ItemData.ItemSid) == "golden") {
            BackgroundSprite.spriteName = "bank_golden_Backing";
            NGUITools.SetActive(GoldCorner, true);
        } else {
            BackgroundSprite.spriteName = "SimpleBacking";
            NGUITools.SetActive(GoldCorner, false);
        }
    }

    void UpdatePrestige()
    {
        // Prestige is hidden while the item is still locked, or when its value is zero or
        // negative.
        if(ItemData.NeedOpenItem || ItemData.Prestige <= 0)
        {
            NGUITools.SetActive(PrestigeContainer, false);
        } else
        {
            NGUITools.SetActive(PrestigeContainer, true);
            PrestigeLabel.text = ItemData.Prestige.ToString();
        }

    }

    public void OnClickOpenItem()
    {
        SoundManager.Instance.PlaySingle("Click");

        // Unlocking is paid in currency 3. For a locked item, ShopItemData sets the price to the
        // required level, so a level-12 item costs 12.
        if (Stock.instance.GetMaterialCount(3) < ItemPrice)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else
        {
            // Prices above 1000 need confirmation. Up to 1000 the item is unlocked immediately.
            if (ItemPrice > 1000)
            {
                WindowManager.instance.helper.OpenConfirmWindow(3, ItemPrice, ConfirmedOpenItem);
            }
            else
                ConfirmedOpenItem();
        }
    }

    public void ConfirmedOpenItem()
    {
        // Shows the spent amount as a negative hint at the button before the currency is taken.
        PurchaseTip.InitHint(Button.transform, (ItemPrice * -1));
        StatData statData = new StatData { StatType = StatisticType.objects, Controller = "shop", Action = "open", Sid = ItemData.ItemSid.ToString() };
        Stock.instance.Take(3, ItemPrice, statData);
        ItemSprite.color = Color.white;
        SceneGameData.instance.AddNewShopItem(ItemData.ItemSid);

        // Rebuilding recomputes level availability, prices and the click handler for the unlocked
        // item.
        UpdateItem(ItemData.ItemSid, ItemData.ItemType);
    }

    private void OnDisable()
    {
        // Hides the shine so a disabled cell does not come back still glowing.
        NGUITools.SetActive(backShine, false);
    }

    public IEnumerator ShineItem()
    {
        // Waits 0.6 seconds before restarting the fade tween from its first frame.
        yield return new WaitForSeconds(0.6f);
        NGUITools.SetActive(backShine, true);
        backShineAlphaTween.ResetToBeginning();
        backShineAlphaTween.PlayForward();
    }

    public void DisableGlow()
    {
        NGUITools.SetActive(backShine, false);
    }

    public void OnClickFindItem()
    {
        SoundManager.Instance.PlaySingle("Click");

        Hashtable showParams = new Hashtable();
        showParams.Add("sid", ItemData.ItemSid.ToString());
        showParams.Add("group", ((int)ItemData.ItemType).ToString()); 
        WindowManager.instance.AddWindowToQueue(WindowUtility.worldWindow, WindowPriority.Normal, showParams);
    }

	public void OnClickBuyItem()
    {
		SoundManager.Instance.PlaySingle("Click");

        // The check uses the item's own currency, not only currency 3.
        if(!Stock.instance.CheckMaterial(ItemData.Currency, ItemPrice))
        {
            // Dragging the scroll list is turned off while the purchase window opens. ActiveScroll
            // turns it back on at the next left-button release.
            _UIDragScrollView.enabled = false;
            StartCoroutine(ActiveScroll());
            WindowManager.instance.helper.OpenPurchaseWindow(ItemData.Currency);
        }
        else
        {
			// Puts the game into placement mode and clears queued windows before the unit prefab
			// is loaded. CreateUnitFromShop then runs as the load callback.
			App.instance.replaceMode = true;

			WindowManager.instance.ClearQueue();

            PrefabsManager.instance.TryLoadUnit(ItemData.ItemSid, CreateUnitFromShop);
            
            UpdateItem(ItemData.ItemSid, ItemData.ItemType);
        }
    }

    public void OnClickBuyItemToStock()
    {
        // Activates the effect layer first so the pickup spawned in ConfirmedBuyToStock is created
        // under an active parent.
        OverDepthItems.instance.gameObject.SetActive(true);
        SoundManager.Instance.PlaySingle("Click");
        if (Stock.instance.GetMaterialCount(3) < ItemPrice)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else
        {
            if(ItemPrice > 1000)
            {
                WindowManager.instance.helper.OpenConfirmWindow(3, ItemPrice, ConfirmedBuyToStock);
            }
            else
            {
                ConfirmedBuyToStock();
            }
        }
    }

    public void ConfirmedBuyToStock()
    {
        // One unit by default. An energy record replaces this with its own Count.
        int count = 1;

        PurchaseTip.InitHint(Button.transform, (ItemPrice * -1));
        StatData statData = new StatData { StatType = StatisticType.objects, Controller = "shop", Action = "buy", Sid = ItemData.ItemSid.ToString() };
        Stock.instance.Take(3, ItemPrice, statData);

        if (GameData.GetModel<GameDataModel.EnergyDataModel>().Contains(ItemData.ItemSid))
            count = GameData.GetModel<GameDataModel.EnergyDataModel>().GetEnergyData(ItemData.ItemSid).Count;

        // The stock receives the record's OutSid, not the shop sid itself.
        int outSid = GameData.GetModel<GameDataModel.EnergyDataModel>().GetEnergyData(ItemData.ItemSid).OutSid;
        Stock.instance.Add(outSid, count);

        float x = UnityEngine.Random.Range(-0.2f, 0.2f);
        // The target offset is 0.2 to 0.4 units vertically, with the sign picked at random, and up
        // to 0.2 units horizontally.
        float y = UnityEngine.Random.Range(-0.4f, -0.2f) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
        Vector3 spawnOffset = new Vector3(x, y, 0);

        float xForceAmount = UnityEngine.Random.Range(0.3f, 0.5f);
        Vector3 force = new Vector3(xForceAmount, 0f, 0f);
        Vector3 scale = new Vector3(1.2f, 1.2f, 1.2f);

        spawnOffset += (force * 0);

        GameObject spawnedObj = NGUITools.AddChild(OverDepthItems.instance.gameObject, _collectedItem.gameObject);
        CollectedItem newCollectedItem = spawnedObj.GetComponent<CollectedItem>();

        // On any failure while setting up the pickup, the exception is logged and the clone
        // destroyed. Currency and stock have already been changed by then.
        try
        {
            newCollectedItem.sid = ItemData.ItemSid;
            newCollectedItem.achievement = false;
            spawnedObj.transform.localScale = scale;
            spawnedObj.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), 0);
            Vector3 target = spawnOffset + spawnedObj.transform.position;
            newCollectedItem.StartCoroutine(newCollectedItem.boom(true, target, 1.5f));

            OverDepthItems.instance.LastObjectSpawned(spawnedObj);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Destroy(spawnedObj);
        }
    }

	public void CreateUnitFromShop()
	{
        // Drops the new unit at the grid cell under the current raycast position. It passes the
        // sid, currency and price on to DuplicateUnit.
        Vector2Int position = RaycastSingle.GetPositionInGrid(true);
		GameObject spawnedUnit = DuplicateController.instance.DuplicateUnit(position, true, ItemData.ItemSid, ItemData.Currency, ItemPrice);

        Replace unitReplace = spawnedUnit.GetComponentInChildren<Replace>();
        // Flags the unit as a fresh shop placement and makes it the unit being moved, with the
        // camera centered on it.
        unitReplace.fromShop = true;
		unitReplace.isStart = true;

        CameraScale.Instance.cameraControl.CenterToGameObject(spawnedUnit, false);
        RaycastThrow.Instance.activeUnitForReplace = unitReplace.gameObject;
	}

    /// <summary>
    /// Finds the child drag component lazily and caches it after the first lookup.
    /// </summary>
    public UIDragScrollView _UIDragScrollView
    {
        get
        {
            var temp = _dragScrollView ?? GetComponentInChildren<UIDragScrollView>();
            _dragScrollView = temp;
            return temp;
        }
    }

    IEnumerator ActiveScroll()
    {
        // Polls once per frame until the left mouse button is released.
        while(!Input.GetMouseButtonUp(0))
        {
            yield return null;
        }
        if(!_UIDragScrollView.enabled)
        {
            _UIDragScrollView.enabled = true;
        }
    }

    public void InitUnitData(Unit unit)
    {
        // Gives the unit a default UnitData keyed by its sid as a string.
        UnitData unitData = new UnitData(unit.sid.ToString(), 0, 0, 0, 1, 0, 0, 0, new List<string>(), 0);
        unit.unitData = unitData;
    }

    /// <summary>
    /// Editor menu action. It needs ItemData to be set already.
    /// </summary>
    [ContextMenu("UpdateItem")]
    public void UpdateItemFromEditor()
    {
        UpdateItem(ItemData.ItemSid, ItemData.ItemType);
    }
}
