/*
 * Drives one slot of a stock list. It builds a StockItemData record for an item sid and shows the
 * item's sprite, name, count and sell price. The slot then either sells a chosen quantity for
 * coins or closes the window so the item can be placed as a unit. UpdateItem fetches fresh data
 * and then runs the Update* helpers, which all read ItemData and the encoded sell count. Plus and
 * minus buttons change that count once on press, then keep changing it through a coroutine until
 * release. Price and sell count are kept XORed with a per-instance key that is created on first
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StockItem : MonoBehaviour
{
    public UI2DSprite ItemSprite; 
    public UILabel ItemNameLabel;
    public UILabel CountInStock;
    public UISprite EmptyIconSprite;

    public UILabel PriceCountLabel;
    public UISprite PriceCurrencySprite;

    public UIButton Button;
    public UILabel ButtonCenterLabel;
    public GameObject SoldObject;

    public UIButton PlusBtn;
    public UIButton MinusBtn;


    public UILabel CountSoldLabel;
    public UILabel CantSoldLabel;
    

    /// <summary>
    /// Null means the slot is empty. Most Update* helpers dereference it without a check, so they
    /// must run only after data is assigned.
    /// </summary>
    public StockItemData ItemData;

    private UIWidget _UIWidget;

    public event Action<StockItem> UpdateItemEvent;
    /// <summary>
    /// Raised from Update whenever the widget's visibility flips, in either direction.
    /// </summary>
    public event Action OnChangeVisible;

    /// <summary>
    /// Quantity chosen for selling, stored XORed in _wantSoldCount. A raw 0 means never set and
    /// reads as 0 before clamping, so the getter gives at least 1 once ItemData exists, or 0
    /// without data. For example, ItemCount 5 and a stored 9 read back as 5. The setter clamps the
    /// same way and needs ItemData to be non-null.
    /// </summary>
    private int WantSoldCount
    {
        get
        {
            int count = _wantSoldCount == 0 ? 0 : DecryptValue(_wantSoldCount);
            if (ItemData != null)
                return Mathf.Clamp(count, 1, ItemData.ItemCount);
            return 0;
        }
        set { _wantSoldCount = EncryptValue(Mathf.Clamp(value, 1, ItemData.ItemCount)); }
    }

    /// <summary>
    /// -1 marks a key not yet generated; EncryptValue and DecryptValue create it lazily on first
    /// call.
    /// </summary>
    private int XORKey = -1;

    private bool CanSoldItem
    {
        get { return ItemData.CanSold; }
    }

    public bool Visible
    {
        get { return _UIWidget.isVisible; }
    }

    /// <summary>
    /// Unit price decoded from ItemData.Price, which GetShopItemData stored encrypted with this
    /// instance's key; 0 when the slot is empty.
    /// </summary>
    public int ItemPrice
    {
        get { return ItemData == null ? 0 : DecryptValue(ItemData.Price); }
    }

    private bool isVisible;

    private UIDragScrollView _dragScrollView;
    public UIDragScrollView _UIDragScrollView
    {
        get { return _dragScrollView ?? (_dragScrollView = GetComponentInChildren<UIDragScrollView>()); }
    }

    /// <summary>
    /// Handle of the running repeat coroutine, kept so the matching Release method can stop it.
    /// </summary>
    private IEnumerator coroutineCountSold;
    /// <summary>
    /// Delay before the next repeat step. It starts at max, is divided by _devider after each step
    /// and is clamped between min and max.
    /// </summary>
    private float _current;
    private float _devider = 1.4f;
    private float max = 0.6f;
    private float min = 0.08f;

    public GameObject backShine;
    public TweenAlpha backShineAlphaTween;

    private int _wantSoldCount;

    /// <summary>
    /// Count and price captured in SoldBtnEvent before the stock changes, then used for the coin
    /// payout and achievement progress.
    /// </summary>
    private int currentWantSoldCount;
    private int currentItemPrice;



    void Awake()
    {
        _UIWidget = GetComponent<UIWidget>();
        // Unity's serializer gives a public serializable field like this an instance, so it is
        // cleared here; the slot then counts as empty until UpdateItem assigns data.
        ItemData = null;
    }

    public void Update()
    {
        // Polls the widget each frame. Because isVisible starts false, the event also fires on the
        // first frame the widget is visible.
        if (isVisible != Visible)
        {
            isVisible = Visible;
            if (OnChangeVisible != null) OnChangeVisible();
        }
    }

    /// <summary>
    /// Rebuilds ItemData from the sid and redraws the slot. The group argument does not affect the
    /// lookup, because GetShopItemData resolves the type from the sid itself.
    /// </summary>
    public void UpdateItem(int sid, GameDataType group)
    {
        // GetShopItemData always returns a new object, so this check always passes.
        var data = GetShopItemData(sid, group);

        if (data != null)
        {
            ItemData = data;

            UpdateButton();

            UpdateItemSprite();

            UpdatePriceContainer();

            UpdateTitleLabel();

            UpdateCoutLabel();

            // Must follow UpdateTitleLabel: it replaces the fixed text set there with the
            // localized one, resets the chosen count to 1 and redraws the price row.
            UpdateCantSold();

            UpdateCantSoldLabel();

            if (UpdateItemEvent != null)
                UpdateItemEvent(this);
        }
    }

    public void UpdateItem()
    {
        if (ItemData != null)
        {
            UpdateItem(ItemData.ItemSid, ItemData.ItemType);
        }
        else
        {
            UpdateItemAsEmpty();
        }
    }

    /// <summary>
    /// Only Material items get a cost and can be sold; every other type can be placed and has cost
    /// 0. A Material with cost 0 is neither sellable nor placeable, which leaves the cant-sell
    /// label visible.
    /// </summary>
    public StockItemData GetShopItemData(int itemSid, GameDataType itemType)
    {
        var result = new StockItemData();

        bool canSold = false;
        bool canPlace = false;

        int skrutCost = 0;
        int price = 0;
        int priceData = 0;

        // The incoming itemType is overwritten, so the type always comes from the sid index.
        itemType = GameData.GetModel<GameDataModel.IndexerDataModel>().GetSIDType(itemSid);


        switch (itemType)
        {
            case GameDataType.Material:
                GameDataModel.MaterialsData materialsData =
                    GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(itemSid);
                priceData = materialsData.Cost;
                canSold = true;
                break;

            default:
                canPlace = true;
                break;
        }


        // Currency becomes 2 whenever there is a cost and stays 0 otherwise.
        if (priceData != 0)
        {
            price = 2;
            skrutCost = priceData;
        }
        else
            canSold = false;

        result.Name = Lang.GetTitle(itemSid);

        result.Currency = price;
        result.CanSold = canSold;
        result.ItemSid = itemSid;
        result.Price = EncryptValue(skrutCost);
        result.ItemType = itemType;
        result.ItemCount = Stock.instance.GetMaterialCount(itemSid);
        result.CanPlace = canPlace;

        return result;
    }

    private void UpdateButton()
    {
        NGUITools.SetActive(Button.gameObject, CanSoldItem || ItemData.CanPlace);

        UpdateButtonText();

        UpdateOnButtonClickEvent();
    }

    private void UpdateOnButtonClickEvent()
    {
        // CanPlace is checked after CanSoldItem, so it wins if both are set. With neither, an
        // empty delegate is assigned while the button stays hidden.
        var _eventDelegate = new EventDelegate();
        if (CanSoldItem)
            _eventDelegate = new EventDelegate(SoldBtnEvent);
        if (ItemData.CanPlace)
            _eventDelegate = new EventDelegate(OnSetUnit);

        Button.onClick = new List<EventDelegate>(new[] {_eventDelegate});
    }

    private void UpdatePriceContainer()
    {
        // Plus is hidden at the stock maximum and minus at 1, so the repeat coroutines cannot
        // start past those bounds.
        NGUITools.SetActive(PlusBtn.gameObject, WantSoldCount < ItemData.ItemCount);
        NGUITools.SetActive(MinusBtn.gameObject, WantSoldCount > 1);
        NGUITools.SetActive(PriceCurrencySprite.gameObject, CanSoldItem);
        NGUITools.SetActive(PriceCountLabel.gameObject, CanSoldItem);
        NGUITools.SetActive(SoldObject, CanSoldItem);

        if (CanSoldItem)
        {
            Color storeLabelColor = PriceCountLabel.color;
            Color storeLabelEffectColor = PriceCountLabel.effectColor;

            PriceCountLabel.color = storeLabelColor;
            PriceCountLabel.effectColor = storeLabelEffectColor;

            // Total is unit price times count; for example, price 5 and count 3 show 15.
            PriceCountLabel.text = (ItemPrice * WantSoldCount).ToString();

            CountSoldLabel.text = WantSoldCount.ToString();
        }
    }

    private void UpdateItemSprite()
    {
        NGUITools.SetActive(EmptyIconSprite.gameObject, false);
        NGUITools.SetActive(ItemSprite.gameObject, true);
        ItemSprite.sprite2D = SpriteManager.instance.GetSprite(ItemData.ItemSid);
        SpriteManager.MakeSpritePerfect(ItemSprite, 128, 144);
    }

    private void UpdateButtonText()
    {
        bool isActiveLabel = CanSoldItem || ItemData.CanPlace;
        NGUITools.SetActive(ButtonCenterLabel.gameObject, isActiveLabel);

        if (CanSoldItem)
            ButtonCenterLabel.text = Lang.localeDictionary["flash:1382952380277"];

        // If both flags are set, the place text overwrites the sell text, matching the click
        // handler.
        if (ItemData.CanPlace)
            ButtonCenterLabel.text = Lang.localeDictionary["flash:1382952380210"];
    }

    private void UpdateCantSoldLabel()
    {
        CantSoldLabel.text = Lang.localeDictionary["flash:1506504182608"];
        // Every refresh resets the chosen count to 1, so a count picked earlier does not carry
        // over to the refreshed data.
        if (WantSoldCount > 1)
        {
            WantSoldCount = 1;
            UpdatePriceContainer();
        }
    }

    private void UpdateCoutLabel()
    {
        CountInStock.text = "x" + ItemData.ItemCount;
        NGUITools.SetActive(CountInStock.gameObject, true);
    }

    private void UpdateCantSold()
    {
        if (CanSoldItem == false && ItemData.CanPlace == false)
            NGUITools.SetActive(CantSoldLabel.gameObject, true);
        else
            NGUITools.SetActive(CantSoldLabel.gameObject, false);
    }

    private void UpdateTitleLabel()
    {
        ItemNameLabel.text = ItemData.Name;
        NGUITools.SetActive(ItemNameLabel.gameObject, true);
        CantSoldLabel.text = "Нельзя продавать";
    }

    /// <summary>
    /// Coin burst after a sale. The drop count comes from Treasures for the total earned, and a
    /// star particle is emitted at this item's offset from the stock window's first UISprite. Then
    /// that many coin objects are spawned, scattered up to 0.2 units around this slot, each started
    /// with its boom coroutine.
    /// </summary>
    private void MakeFly()
    {
        OverDepthItems.instance.SetActive(true);
		int multiplier = Treasures.instance.FindDropCount(ItemPrice * WantSoldCount);
        var tempSprite =
            WindowManager.instance.GetWindow<StockWindow>(WindowUtility.stockWindow)
                .GetComponentInChildren<UISprite>();
        var position = (ItemSprite.transform.position -
                        WindowManager.instance.GetWindow<StockWindow>(WindowUtility.stockWindow)
                            .GetComponentInChildren<UISprite>().transform.position) / 0.0027777f;
        Debug.Log(tempSprite.gameObject.name + " " + position);

        ParticleManager.instance.GenerateParticleForSprite(ParticleType.StarsUI, tempSprite, position, "OverUILayer");
        Vector3 scale = new Vector3(1.6f,1.6f,1.6f);
        for (int i = 0; i < multiplier; i++)
        {
            GameObject temp = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
            temp.GetComponent<CollectedItem>().sid = (int)SpecialItemType.Coins;
            temp.GetComponent<CollectedItem>().achievement = false;
            temp.transform.localScale = scale;
            temp.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), 0);
            CollectedItem colectedItem = temp.GetComponent<CollectedItem>();
            colectedItem.StartCoroutine(colectedItem.boom(false, Vector3.zero,1.5f,0));
            OverDepthItems.instance.LastObjectSpawned(temp);
        }
    }

    /// <summary>
    /// Closes the stock window first, then loads the unit prefab, with CreateUnit as the load
    /// callback.
    /// </summary>
    private void OnSetUnit()
    {
        var stockWindow = WindowManager.instance.GetWindow(WindowUtility.stockWindow);
        stockWindow.CloseWindow(false);

        PrefabsManager.instance.TryLoadUnit(ItemData.ItemSid, CreateUnit);
    }

    /// <summary>
    /// Duplicates the unit at the grid cell under the current raycast and flags its Replace
    /// component as from the shop and starting. It then centers the camera on the unit and hands it
    /// to RaycastThrow as the unit being moved.
    /// </summary>
    private void CreateUnit()
    {
        Vector2Int positionInGrid = RaycastSingle.GetPositionInGrid(true);

        int sid = ItemData.ItemSid;
        int parent = 1;
        GameObject instance = DuplicateController.instance.DuplicateUnit(positionInGrid, true, ItemData.ItemSid, sid, 1,
            parent);
        Replace replace = instance.GetComponentInChildren<Replace>();
        replace.fromShop = true;
        replace.isStart = true;

        MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(instance, false);
        RaycastThrow.Instance.activeUnitForReplace = replace.gameObject;
    }

    /// <summary>
    /// Reports the quest action, removes the items, adds price times count coins, records
    /// achievement progress, plays the coin effect and refreshes the window. ItemData is not
    /// reloaded before Refresh, so MakeFly sees the same price and count.
    /// </summary>
    public void SoldBtnEvent()
    {
        SoundManager.Instance.PlaySingle("Click");
        QuestManager.instance.CheckAction("stock","sell", ItemData.ItemSid, WantSoldCount,0.5f);
        currentWantSoldCount = WantSoldCount;
        currentItemPrice = ItemPrice;
        Stock.instance.Take(ItemData.ItemSid, WantSoldCount);

        Stock.instance.Add((int)SpecialItemType.Coins, currentItemPrice * currentWantSoldCount);

        IngameAchievementManager.SetIngameAchievementProgress("stock", "sell", 0, currentWantSoldCount);

        var stockWindow = WindowManager.instance.GetWindow<StockWindow>(WindowUtility.stockWindow);
        MakeFly();
        stockWindow.Refresh();
    }

    /// <summary>
    /// Steps the count once right away, then starts a coroutine that keeps stepping while the
    /// button is held; PlusBtnRelease stops it.
    /// </summary>
    public void PlusBtnAction()
    {
        Increase();

        _current = max;
        coroutineCountSold = PlusCoroutine();
        StartCoroutine(coroutineCountSold);
    }

    private void Increase()
    {
        WantSoldCount++;
        UpdatePriceContainer();
    }

    public void PlusBtnRelease()
    {
        StopCoroutine(coroutineCountSold);
    }

    /// <summary>
    /// Waits are 0.6, about 0.43, 0.31, 0.22, 0.16 and 0.11 seconds, then stay at the 0.08 floor,
    /// so holding the button speeds up. It ends once the count reaches the stock amount.
    /// </summary>
    private IEnumerator PlusCoroutine()
    {
        while (WantSoldCount <= ItemData.ItemCount)
        {
            yield return new WaitForSeconds(_current);

            Increase();

            _current /= _devider;
            _current = Mathf.Clamp(_current, min, max);
            if (WantSoldCount >= ItemData.ItemCount)
                yield break;
        }
    }

    public void MinusBtnAction()
    {
        Decrease();

        _current = max;
        coroutineCountSold = MinusCoroutine();
        StartCoroutine(coroutineCountSold);
    }

    private void Decrease()
    {
        WantSoldCount--;
        UpdatePriceContainer();
    }

    public void MinusBtnRelease()
    {
        StopCoroutine(coroutineCountSold);
    }

    private IEnumerator MinusCoroutine()
    {
        while (WantSoldCount > 1)
        {
            yield return new WaitForSeconds(_current);

            Decrease();
            _current /= _devider;
            _current = Mathf.Clamp(_current, min, max);
            if (WantSoldCount <= 1)
                yield break;
        }
    }

    /// <summary>
    /// Hides the shine so it is not still lit when the slot is enabled again.
    /// </summary>
    private void OnDisable()
    {
        NGUITools.SetActive(backShine, false);
    }

    /// <summary>
    /// Shows the back shine after a 0.6 second delay and replays its alpha tween from the start.
    /// </summary>
    public IEnumerator ShineItem()
    {
        yield return new WaitForSeconds(0.6f);
        NGUITools.SetActive(backShine, true);
        backShineAlphaTween.ResetToBeginning();
        backShineAlphaTween.PlayForward();
    }

    public void DisableGlow()
    {
        NGUITools.SetActive(backShine, false);
    }

    /// <summary>
    /// Waits frame by frame for the left mouse button release, then re-enables the drag scroll view
    /// if it was off.
    /// </summary>
    private IEnumerator ActiveScroll()
    {
        while (!Input.GetMouseButtonUp(0))
            yield return null;
        if (!_UIDragScrollView.enabled)
            _UIDragScrollView.enabled = true;
    }

    /// <summary>
    /// Clears ItemData and hides everything but the empty icon; PlusBtn, MinusBtn and
    /// CountSoldLabel are not touched here.
    /// </summary>
    public void UpdateItemAsEmpty()
    {
        ItemData = null;

        NGUITools.SetActive(EmptyIconSprite.gameObject, true);
        NGUITools.SetActive(ItemSprite.gameObject, false);
        NGUITools.SetActive(ItemNameLabel.gameObject, false);
        NGUITools.SetActive(PriceCountLabel.gameObject, false);
        NGUITools.SetActive(PriceCurrencySprite.gameObject, false);
        NGUITools.SetActive(Button.gameObject, false);
        NGUITools.SetActive(CountInStock.gameObject, false);
        NGUITools.SetActive(SoldObject, false);
        NGUITools.SetActive(CantSoldLabel.gameObject, false);
    }

    #region Encrypt

    /// <summary>
    /// XOR undoes itself, so DecryptValue(EncryptValue(x)) returns x as long as the key is
    /// unchanged.
    /// </summary>
    public int EncryptValue(int value)
    {
        if (XORKey == -1)
        {
            CreateXORKey();
        }

        return value ^ XORKey;
    }

    public int DecryptValue(int value)
    {
        if (XORKey == -1)
        {
            CreateXORKey();
        }

        return value ^ XORKey;
    }

    #endregion

    #region XORKEY

    /// <summary>
    /// Replacing the key after values were stored makes them decode wrongly, so this must run only
    /// before any value is encrypted.
    /// </summary>
    public void CreateXORKey()
    {
        XORKey = KeyGenerator.GenerateXORKey();
    }

    #endregion

    /// <summary>
    /// Editor context-menu hook; ItemData must be set, since its sid and type are read.
    /// </summary>
    [ContextMenu("UpdateItem")]
    public void UpdateItemFromEditor()
    {
        UpdateItem(ItemData.ItemSid, ItemData.ItemType);
    }
}
