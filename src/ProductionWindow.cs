/*
 * Shows a building's recipes as pages of eight production items and drives a craft panel for the
 * job at the head of the building's formula queue. Initialization builds the pages, derives the
 * remaining seconds from the building's lastCrafted timestamp, subscribes Tick to the timer, and
 * then sets up arrows, paginator, panel view and speed-up buttons; CloseWindow and OnDisable
 * remove those subscriptions. formulaIdList holds the queue, with entry 0 as the running job:
 * Product appends to it, and Tick or ConfirmedSpeedUp pop the head when a job ends. Speed-ups are
 * paid with material 3, free in the last FREE_SPEED_UP_TIME seconds, or granted by a rewarded ad;
 * the paid and free forms share one animation coroutine guarded by isBoostAnim. Ingredient tips
 * and a tutorial highlight reuse the same crafting data.
 */
using System.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityAds;
using Workers;

using Random = UnityEngine.Random;
using GameDataModel;

/// <summary>
/// Opened through OpenWindow, which plays a scale-in tween and then calls Initialization to build
/// all content.
/// </summary>
public class ProductionWindow : Window
{
    public static event Action OnRepeatClickButton;

    #region constants

    //Константа определяет - сколько продкуций будет отображаться на одной странице 
    public const int ITEMS_PER_CONTAINER = 8;

    /// <summary>
    /// Percentage of a recipe's full Time removed by one ad speed-up. At 100 the removed time
    /// equals the whole Time, so SpeedUpByPercent finishes the job unless more than Time remains.
    /// It is static and not const, so changing it affects every instance.
    /// </summary>
    public static int BOOST_TIME_PERCENT = 100;

    /// <summary>
    /// Seconds. Once _leftTime is at or below this value, UpdateAds shows only the free button.
    /// Tick reruns UpdateAds at the moment the countdown reaches exactly this value.
    /// </summary>
    public const int FREE_SPEED_UP_TIME = 30;

    #endregion

    #region Scene objects

    /// <summary>
    /// Switched between its recipe, craft, finished and empty views by the click handlers,
    /// CheckPanelView, Tick and ConfirmedSpeedUp.
    /// </summary>
    public RecipePanel recipePanel;
    //container for productions
    public GameObject itemsContainer;

    public GameObject recipeTipElement;
    public UIScrollView scrollView;

    public UICenterOnChild center;

    #region Tip region

    [Header("Tip region")]
    public GameObject recipeTip;
    public UIGrid recipeTipGrid;
    public UISprite recipeTipBack;
    public UILabel recipeTipTitle;
    public UILabel recipeTipTime;
    public UILabel paginatorLabel;

    #endregion

    #endregion
    

    #region components

    [HideInInspector]
    public List<ProductionItem> prodItems;
    
    #region serializable fields

    [Header("--")]
    [SerializeField]
    private GameObject leftArrow;
    [SerializeField]
    private GameObject rightArrow;
    [SerializeField]
    private GameObject speedUpButton;
    [SerializeField]
    public GameObject glowSpeedUpButton;
    [SerializeField]
    private UILabel buildingTitle;

    [Header("Craft Panel")]
    [SerializeField]
    private UI2DSprite craftSprite;
    [SerializeField]
    private UILabel nowCraftingLabel;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private GameObject progressBar;
    [SerializeField]
    private UISprite timeProgressBar;
    [SerializeField]
    private UILabel speedLabel;
    [SerializeField]
    private UILabel speedPriceLabel;
    [SerializeField]
    private UILabel adSpeedLabel;
    [SerializeField]
    private GameObject adSpeedUpButton;
    [SerializeField]
    private GameObject SpeedUp30SecButton;
    [SerializeField]
    private UILabel SpeedUp30SecLabel;

    [Header("-")]
    public UIAttachedParticle HighlightParticle;
    [SerializeField]
    private UILabel arrowTimeLabel;
    [SerializeField]
    private UISprite arrowTimeProgressBar;
    #endregion
    #endregion

    #region fields

    /// <summary>
    /// One page container per entry, in creation order. ScrollTo indexes this list by page number.
    /// </summary>
    private List<GameObject> containersGrid = new List<GameObject>();
    /// <summary>
    /// Formula ids stored as strings, with index 0 as the running job. Every
    /// int.Parse(formulaIdList[0]) needs the list to be non-empty, and RefreshCraftPanel treats "0"
    /// at the head as no job.
    /// </summary>
    private List<string> formulaIdList;
    /// <summary>
    /// The building taken from the raycast selection in Initialization. Its OnProduct event is
    /// subscribed there and unsubscribed in OnDisable.
    /// </summary>
    private Building _pickedUnit;
    private CraftingDataModels _craftingData;
    private StorageDataModel _storageData;
    private MaterialsDataModel _materialsData;

    /// <summary>
    /// Ingredient count of the last tip built, used to lower the tip background.
    /// </summary>
    private float _backCoef;
    /// <summary>
    /// Seconds. When _leftTime equals this value Tick refreshes the panel, and at or below it
    /// CompareLeftTimeWithMinLT does nothing.
    /// </summary>
    private int _minLeftTime = 2;
    /// <summary>
    /// The building's lastCrafted value seen at the last full recompute. While the two still match,
    /// RefreshCraftPanel keeps the tick-driven _leftTime instead of recalculating it from the
    /// clock.
    /// </summary>
    private int _crafted;
    private int _leftTime; // seconds
    /// <summary>
    /// Current price of the paid speed-up, set to zero in the tutorial.
    /// </summary>
    private int _speedPriceCount;

    private int _pagesCount;
    /// <summary>
    /// Zero-based index of the page on screen. Both the arrows and the paginator are derived from
    /// it.
    /// </summary>
    private int OpenPage;
    /// <summary>
    /// Recipe count of the last Craft group processed in Initialization. That count alone decides
    /// whether the scroll view is enabled.
    /// </summary>
    private int itemsCount;

    #endregion

    public bool IsCraft { get; set; }

    #region Window Overrides

    protected override void Initialization()
    {
        recipePanel.EnableDisableSwitchButton(false);
        
        // Cache game data models
        InitializeData();

        //design window according to selected building
        _pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Building>();
        // RefreshCraftPanel reruns whenever the building raises OnProduct, until OnDisable removes
        // the handler.
        _pickedUnit.OnProduct += RefreshCraftPanel;
        // The window works on the result of Clone(). Product appends to it, and Tick and
        // ConfirmedSpeedUp pop its head.
        formulaIdList = _pickedUnit.formulaId.Clone();
        containersGrid.Clear();

        //create production items list
        DevelData dd = GameData.GetModel<BuildingDataModels>().GetBuilding(_pickedUnit.sid).Devel;
        prodItems = new List<ProductionItem>(dd.Craft.Count);

        //fill container with production items
        int itemsPerPage = ITEMS_PER_CONTAINER;
        _pagesCount = 0;
        // Each Craft group adds its own run of pages. SharpScroll is reset after every group and
        // itemsCount is overwritten, so the last group's values are the ones that remain.
        foreach (var item in dd.Craft)
        {
            var craftData = new List<CraftingData>();
            foreach (var crafting in item.Value)
            {
                int craftId = crafting.Value;
                CraftingData craft = _craftingData.GetCrafting(craftId);
                int outId = craft.Out;
                // Drops recipes whose output id is 0 or below, and recipes whose output is not
                // Visible in the storage data.
                if (outId > 0 && _storageData.GetData(outId).Visible)
                    craftData.Add(GameData.GetModel<CraftingDataModels>().GetCrafting(craftId));
            }

            // Ceiling division. For example, 13 recipes give 1 + 1 = 2 pages, 16 give exactly 2,
            // and an empty group gives none.
            int containersCount = craftData.Count / itemsPerPage +
                (craftData.Count % itemsPerPage == 0 ? 0 : 1);

            //Sorting logic - crafting items that cant be crafted (userlevel < level) - are grayed out at the end
            craftData = craftData.OrderBy(craft => craft.Level >= User.instance.userLevel).ThenBy(craft => craft.Level).ToList();
            // The sort above orders false before true, so recipes with a Level below the user's
            // level come first and those at or above it come after, each by ascending Level. k
            // then runs across all pages, so page i holds sorted recipes 8*i through 8*i+7.
            var k = 0;
            for (int i = 0; i < containersCount; i++)
            {
                GameObject container = NGUITools.AddChild(grid, itemsContainer);
                UIGrid itemsGrid = container.GetComponent<UIGrid>();
                containersGrid.Add(container);
                objectsToClear.Add(container);
                _pagesCount++;
                for (int j = 0; j < itemsPerPage; j++, k++)
                {
                    // The last page is padded to eight slots with empty items. They are given
                    // SortOrder 1000 so the custom sort places them after the real items, and they
                    // are not added to prodItems.
                    if (k >= craftData.Count)
                    {
                        GameObject empty = NGUITools.AddChild(container, PrefabsManager.instance.productionItem);
                        ProductionItem item1 = empty.GetComponent<ProductionItem>();
                        item1.SwitchToEmpty();
                        item1.SortOrder = 1000;
                    }
                    else
                    {
                        GameObject o = NGUITools.AddChild(container, PrefabsManager.instance.productionItem);
                        ProductionItem item1 = o.GetComponent<ProductionItem>();
                        item1.SwitchToFull();
                        item1.Initialization(craftData[k]);
                        item1.SortOrder = item1.craftData.Level;
                        // The second assignment is the one that stays, so grid order follows k,
                        // the recipe's position in the sorted list.
                        item1.SortOrder = k;
                        prodItems.Add(item1);
                    }
                }
                // Lays out the page at once using the custom comparer.
                itemsGrid.onCustomSort = Helper.SortUIGrid;
                itemsGrid.sorting = UIGrid.Sorting.Custom;
                itemsGrid.Reposition();
            }
            SharpScroll sharpScroll = scrollView.GetComponent<SharpScroll>();
            if (sharpScroll != null)
            {
                sharpScroll.InitializeScroll();
                sharpScroll.UpdatePages();
                sharpScroll.SetToDefault(-1);
            }

            itemsCount = craftData.Count;
        }

        grid.GetComponent<UIGrid>().Reposition();
        scrollView.ResetPosition();
        // Scrolling is enabled only when there are more than eight recipes, that is, more than one
        // page.
        scrollView.enabled = itemsCount > itemsPerPage;
        // OnScrollStop derives the page from the scroll position after a drag ends.
        scrollView.onStoppedMoving += OnScrollStop;

        //check if productstion items are tooked
        if (_pickedUnit.unitState == Unit.UnitState.NeedCollect)
        {
            // A finished job still waiting for collection is collected before the panel is set up.
            _pickedUnit.Collect();
        }

        // Resetting _crafted to 0 forces the next RefreshCraftPanel into its recompute branch,
        // which derives _leftTime from lastCrafted and the current time.
        _crafted = 0;
        _leftTime = 0;

        //setup craftPanel params
        Timer.OnTick += Tick;
        // Must run after the reset above, because UpdateAds, the price and the progress bar all
        // read the _leftTime it computes.
        RefreshCraftPanel();
        WindowLoadFullyEvent();
        // Sets the arrows for page 0; PrepareWindowView then resets the scroll view itself.
        UpdateScrollArrows(0);
        PrepareWindowView();
        UpdatePaginator();
        CheckPanelView();
        SetLocales();
        SortCraftItems();
        UpdateAds();
        UpdateProgressBar();
        NGUITools.SetActive(glowSpeedUpButton, false);

        // recipe to select
        if (_pickedUnit.currentlySelectedFid > 0)
        {
            StartCoroutine(SelectStoredRecipeLater());
        }
    }

    /// <summary>
    /// Waits 0.1 s, then reselects the building's stored recipe through RecipeButtonClick. In the
    /// tutorial the selection is left untouched.
    /// </summary>
    private IEnumerator SelectStoredRecipeLater()
    {
        yield return new WaitForSeconds(0.1f);

        if (!WorldManager.instance.IsTutorial)
        {
            RecipeButtonClick(_pickedUnit.currentlySelectedFid);
        }
    }

    /// <summary>
    /// Checks run in order. The teach phase forces paid-only; 30 s or less left shows only the free
    /// button; otherwise the ad button joins the paid one only if every ad condition holds. For
    /// example, 45 s left with a ready video, within limits, on an ad-enabled recipe shows both
    /// buttons, while 20 s left shows just the free one.
    /// </summary>
    private void UpdateAds()
    {
        AdsManager ads_manager = AdsManager.Instance;
        // Hidden first, so every branch except the free-time one leaves this button off.
        NGUITools.SetActive(SpeedUp30SecButton, false);
        
        if (WorldManager.instance.IsTeachPhase)
        {
            OnlyHardSpeedUP(true);
            return;
        }

        if (_leftTime <= FREE_SPEED_UP_TIME)
        {
            NGUITools.SetActive(speedUpButton, false);
            NGUITools.SetActive(adSpeedUpButton, false);
            NGUITools.SetActive(SpeedUp30SecButton, true);
            return;
        }

        if (ads_manager.IsReady("rewardedVideo")
            && ads_manager.CanSpeedUPByLimit()
            && ads_manager.CanSpeedUpByTime(_leftTime)
            && !WorldManager.instance.IsTutorial
            && _pickedUnit.ADskip
            && CheckSpeedUpByAdCraft())
        {
            OnlyHardSpeedUP(false);
        }
        else
        {
            OnlyHardSpeedUP(true);
        }
    }

    /// <summary>
    /// true shows only the paid button, tweened to local y -10; false shows both buttons and lifts
    /// the paid one to y 43. Each tween takes 0.1 s.
    /// </summary>
    private void OnlyHardSpeedUP(bool onlyHard)
    {
        if (onlyHard)
        {
            NGUITools.SetActive(speedUpButton, true);
            NGUITools.SetActive(adSpeedUpButton, false);
            
            iTween.MoveTo(speedUpButton, iTween.Hash("y", -10, "islocal", true, "time", 0.1f));
        }
        else
        {
            NGUITools.SetActive(speedUpButton, true);
            NGUITools.SetActive(adSpeedUpButton, true);
            
            iTween.MoveTo(speedUpButton, iTween.Hash("y", 43, "islocal", true, "time", 0.1f));
        }
    }

    /// <summary>
    /// Returns false only when a job is queued and its recipe's SpeedUpForAd is 0. A null or empty
    /// queue returns true.
    /// </summary>
    private bool CheckSpeedUpByAdCraft()
    {
        if (formulaIdList != null && formulaIdList.Count > 0 &&
            _craftingData.GetCrafting(int.Parse(formulaIdList[0])).SpeedUpForAd == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Orders prodItems by ascending craft Level. The pages keep the order they were given in
    /// Initialization.
    /// </summary>
    private void SortCraftItems()
    {
        for (int i = 0; i < prodItems.Count; i++)
        {
            prodItems = prodItems.OrderBy(level => level.craftData.Level).ToList();
        }
    }

    private void SetLocales()
    {
        buildingTitle.text = Lang.GetTitle(_pickedUnit.sid);
    }

    private void InitializeData()
    {
        _craftingData = GameData.GetModel<CraftingDataModels>();
        _storageData = GameData.GetModel<StorageDataModel>();
        _materialsData = GameData.GetModel<MaterialsDataModel>();
    }

    #region windows methods

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
        base.OpenWindow(id);
        Initialization();
    }

    /// <summary>
    /// A scale below one means the opening scale tween is still running, so the scale is snapped to
    /// full size before the base close.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        // If the window closes mid-animation, the speed-up is finished at once, with gems taken
        // unless it was free, and the product is collected.
        if (isBoostAnim)
        {
            ConfirmedSpeedUp(!isBoostFree);
            isBoostAnim = false;
            _pickedUnit.Collect();
            recipePanel.SwitchToRecipe(_pickedUnit.currentlySelectedFid);
        }

        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
        base.CloseWindow(CascadeClose);

        // Clears the highlight target, stops the countdown and fades out the tip, so none of them
        // carry over into a reopened window.
        FindTarget = null;
        Timer.OnTick -= Tick;
        recipeTip.GetComponent<UIPanel>().alpha = 0;
        HideTip();
        ClearObjects();
    }

    #endregion

    #region button's handlers

    /// <summary>
    /// Ignored while the speed-up animation runs. When the building is idle, the choice is stored
    /// on the building and shown. While it is producing, the recipe is shown but the stored choice
    /// is kept, and the panel's switch button is enabled.
    /// </summary>
    public void RecipeButtonClick(int fid)
    {
        if (isBoostAnim)
        { 
            return;
        }

        if (_pickedUnit.unitState != Unit.UnitState.Product)
        {
            _pickedUnit.currentlySelectedFid = fid;
            IsCraft = false;
            recipePanel.SwitchToRecipe(fid);
        }
        else
        {
            recipePanel.SwitchToRecipe(fid);
            recipePanel.EnableDisableSwitchButton(true);
        }

        MarkCurrentProdItem(fid);
    }

    /// <summary>
    /// A locked recipe only shows the given text in the empty panel view.
    /// </summary>
    public void LockedClick(int fid, string text)
    {
        recipePanel.SwitchToEmpty(text);
    }

    #endregion

    #region utils

    /// <summary>
    /// Resets every item to white, then tints each item whose formula id matches.
    /// </summary>
    private void MarkCurrentProdItem(int formulaId)
    {
        foreach (var prodItem in prodItems)
        {
            prodItem.backSprite.color = Color.white;
            if (prodItem.GetFid() == formulaId)
            {
                prodItem.backSprite.color = Colors.HexToColor("FEFFA5FF");
            }
        }
    }


    #region craft panel actions
    /// <summary>
    /// Returns to page 0 with the scroll view at its start position and a zero clip offset. With
    /// more than one page the left arrow is hidden and the right one shown; with a single page the
    /// arrows keep the state UpdateScrollArrows gave them.
    /// </summary>
    private void PrepareWindowView()
    {
        OpenPage = 0;
        scrollView.gameObject.transform.localPosition = new Vector3(0, -78, 0);
        scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
        if (_pagesCount > 1)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, true);
        }
    }
    #endregion
    
    #region scroll panel actions

    /// <summary>
    /// Advances only if another page exists, then sets the arrows from OpenPage, hiding the right
    /// arrow on the last page.
    /// </summary>
    public void ScrollNextStep()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        if (OpenPage + 1 < containersGrid.Count)
            ScrollTo(OpenPage + 1);
        NGUITools.SetActive(leftArrow, true);
        NGUITools.SetActive(rightArrow, OpenPage == containersGrid.Count - 1 ? false : true);
    }

    /// <summary>
    /// Goes back only from page 1 or later, then hides the left arrow on page 0.
    /// </summary>
    public void ScrollPrevStep()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        if (OpenPage - 1 >= 0)
            ScrollTo(OpenPage - 1);
        NGUITools.SetActive(rightArrow, true);
        NGUITools.SetActive(leftArrow, OpenPage == 0 ? false : true);
    }

    /// <summary>
    /// pageNumber must be a valid index into containersGrid; the step methods check the bounds
    /// before calling.
    /// </summary>
    public void ScrollTo(int pageNumber)
    {
        OpenPage = pageNumber;
        center.CenterOn(containersGrid[OpenPage].transform);
    }

    /// <summary>
    /// OpenPage is re-derived from the scroll x only when it is out of range, as |round((x - 175) /
    /// cellWidth)|. With a cellWidth of 700, x = -525 gives round(-1) = -1, which becomes page 1.
    /// </summary>
    public void UpdateScrollArrows(float UIScrollX)
    {
        //update page number for catch arrow clicks
        if (OpenPage < 0 || OpenPage > _pagesCount - 1)
            OpenPage = Mathf.Abs(Mathf.RoundToInt((UIScrollX - 175) / grid.GetComponent<UIGrid>().cellWidth));

        //disactivate rihgt arrow on last page
        NGUITools.SetActive(rightArrow,OpenPage == _pagesCount - 1 ? false : true);

        //disactivate left arrow on first page
        NGUITools.SetActive(leftArrow, OpenPage == 0 ? false : true);

        UpdatePaginator();
    }

    /// <summary>
    /// Shows the one-based page, a localised word and the page count. For example, OpenPage 0 with
    /// 3 pages gives "1 &lt;word&gt; 3".
    /// </summary>
    private void UpdatePaginator()
    {
        this.paginatorLabel.text = (OpenPage + 1) + " " + Lang.localeDictionary["flash:1382952379993"] + " " + _pagesCount;
    }

    /// <summary>
    /// Always recomputes the page from the resting position with the same formula.
    /// UpdateScrollArrows therefore finds it in range and only refreshes the arrows and paginator.
    /// </summary>
    private void OnScrollStop()
    {
        float UIScrollX = scrollView.transform.localPosition.x;

        OpenPage = Mathf.Abs(Mathf.RoundToInt((UIScrollX - 175) / grid.GetComponent<UIGrid>().cellWidth));

        UpdateScrollArrows(UIScrollX);
    }
    #endregion

    //check what condition is through (free; working; building does not product anything)
    //and show correct panel
    private void CheckPanelView()
    {
        // A producing building shows the queue head in the craft view, so formulaIdList must be
        // non-empty here.
        if (_pickedUnit.unitState == Unit.UnitState.Product)
        {
            recipePanel.SwitchToCraft(int.Parse(formulaIdList[0]));
            IsCraft = true;
            FillCraftPanel();
        }
        else if (_pickedUnit.currentlySelectedFid > 0)
        {
            recipePanel.SwitchToRecipe(_pickedUnit.currentlySelectedFid);
        }
        else
        {
            recipePanel.SwitchToEmpty(string.Empty);
        }
    }

    /// <summary>
    /// A negative price is ignored. If the stock of material 3 is below the price, the purchase
    /// window opens; otherwise the animation coroutine runs and charges only when it finishes.
    /// </summary>
    public void SpeedUpProduct() // hard speedup
    {
        SoundManager.Instance.PlaySingle("Click");
        if (_speedPriceCount < 0)
            return;

        if (Stock.instance.GetMaterialCount(3) < _speedPriceCount)
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        else
            StartCoroutine(afterSpeedUpCoro());
    }

    //free speedup
    public void SpeedUpFree()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (isBoostAnim)
            return;
        StartCoroutine(afterSpeedUpCoro(free:true));
    }

    /// <summary>
    /// Animates the bar from its current fill to full over the remaining fraction of 0.4 s. With
    /// Time 120 and 30 s left the bar is 0.75 full, so the fill takes 0.1 s. The coroutine then
    /// collapses the bar and label, takes the finished item, restores their scale and completes the
    /// speed-up.
    /// </summary>
    private IEnumerator afterSpeedUpCoro(bool free = false)
    {
        int craftTime = _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time;
        NGUITools.SetActive(speedUpButton, false);
        NGUITools.SetActive(adSpeedUpButton, false);
        // Unsubscribed so Tick cannot pop the queue or change _leftTime while the animation runs.
        Timer.OnTick -= Tick;
        float currentFilledAmount = (float)(craftTime - _leftTime) / craftTime;
        // CloseWindow and RecipeButtonClick read these flags during the animation; a close at this
        // point completes the speed-up itself.
        isBoostAnim = true;
        isBoostFree = free;
        float maxTimeToWait = 0.4f;
        float timeToWait = maxTimeToWait - maxTimeToWait * currentFilledAmount;

        while (timeToWait >= 0)
        {
            timeToWait -= Time.deltaTime;
            timeProgressBar.fillAmount = 1 - timeToWait / maxTimeToWait;
            yield return null;
        }
        //punchScale on craftSprite item then fade it out
        iTween.PunchScale(craftSprite.gameObject, new Vector3(1.3f, 1.3f, 1.3f), 1);
        iTween.ScaleTo(progressBar.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5));
        iTween.ScaleTo(timeLabel.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5));
        recipePanel.finishedItem.OnTakeButtonClick();
        yield return new WaitForSeconds(0.3f);
        UpdateProgressBar();
        
        // Paid prices above 1000 need confirmation. isBoostAnim is cleared first so that closing
        // during the dialog does not complete the speed-up a second time. The callback finishes
        // the job only if more than _minLeftTime seconds remain, and collects if needed.
        if (!free && _speedPriceCount > 1000)
        {
            isBoostAnim = false;
            WindowManager.instance.helper.OpenConfirmWindow(3, _speedPriceCount,
                () =>
                {
                    CompareLeftTimeWithMinLT();
                    if (_pickedUnit.unitState == Unit.UnitState.NeedCollect)
                        _pickedUnit.Collect();
                });
        }
        else
        {
            // Free boosts and cheaper paid boosts finish at once, charging only when the boost is
            // not free.
            ConfirmedSpeedUp(!free);
            isBoostAnim = false;
            _pickedUnit.Collect();
        }
    }

    private void UpdateProgressBar()
    {
        iTween.ScaleTo(progressBar.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1));
        iTween.ScaleTo(timeLabel.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1));
    }

    /// <summary>
    /// Starts a rewarded video with SpeedUpByPercent as the callback, then closes this window
    /// immediately. The callback later works on the queue and _leftTime still stored on this
    /// component.
    /// </summary>
    public void SpeedUpProductByPercent()
    {
        SoundManager.Instance.PlaySingle("Click");
        AdsManager.Instance.ShowAds("rewardedVideo", SpeedUpByPercent);
        IsCraft = false;
        CloseWindow(false);
        return;
    }

    /// <summary>
    /// Does nothing if the view failed or the queue is empty. Otherwise it removes
    /// BOOST_TIME_PERCENT of the recipe's Time. At 50 with Time 120, p = 60, so 90 s left becomes
    /// 30 s and the building loses 60 s; with 50 s left, the job is finished free instead.
    /// </summary>
    private void SpeedUpByPercent(bool success)
    {
        if (!success)
        {
            return;
        }

        if (formulaIdList.Count <= 0)
            return;
        
        // Stat collection -_-
        int id = int.Parse(formulaIdList[0]);
        CraftingData crafting = _craftingData.GetCrafting(id);
        StatisticsCollector.AddToAdsStatistic(crafting.Out, crafting.Count, AdsActionType.SpeedUp);

        //get time what time will be removed and compare this with _leftTime
        float p = BOOST_TIME_PERCENT/100f * crafting.Time;
        if (_leftTime > p)
        {
            _leftTime -= (int) p;
            _pickedUnit.TakeAwayProductLeftTime((int) p);
        }
        else
        {
            ConfirmedSpeedUp(false);
        }
    }

    /// <summary>
    /// With _minLeftTime seconds or less remaining it does nothing and Tick finishes the job.
    /// Otherwise it completes a charged speed-up.
    /// </summary>
    public void CompareLeftTimeWithMinLT()
    {
        if (_leftTime <= _minLeftTime)
            return;
        ConfirmedSpeedUp();
    }

    //remove unit for .leftTime
    private void ConfirmedSpeedUp(bool takeGems = true)
    {
        // Shows the price as a negative hint at the speed-up button, takes material 3 only when
        // takeGems is true, and reports a boost quest action. It then pops the head of the queue,
        // zeroes _leftTime, finishes the building's work and empties the panel.
        PurchaseTip.InitHint(speedUpButton.transform, _speedPriceCount * (-1));
        StatData statData = new StatData
            {
                StatType = StatisticType.objects,
                Controller = _pickedUnit.type,
                Action = "speedUp",
                Sid = _pickedUnit.sid.ToString()
            };
        if(takeGems)
            Stock.instance.Take(3, _speedPriceCount, statData);
        QuestManager.instance.CheckAction("building", "boost", _pickedUnit.sid, 1, 0.5f);

        if (formulaIdList.Count > 0)
            formulaIdList.RemoveAt(0);
        _leftTime = 0;
        _pickedUnit.FinishWork();
        recipePanel.SwitchToEmpty(string.Empty);
    }

    /// <summary>
    /// While time remains, each tick refreshes the arrow view, label, bar and price, then takes one
    /// second off; at exactly _minLeftTime it first reruns RefreshCraftPanel. When the count
    /// reaches zero or below, it pops the finished job and shows the finished item.
    /// RefreshCraftPanel then either times the next queued job or unsubscribes Tick when the queue
    /// is empty.
    /// </summary>
    private void Tick()
    {
        // check if current time is more than total build time
        if (_leftTime > 0)
        {
            //re-init craft panel after check min time available for speedup
            if (_leftTime == _minLeftTime)
                RefreshCraftPanel();

            //refresh arrow view in emplty mode
            RefreshArrowView();
            int craftTime = _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time;
            timeLabel.text = TimeConverter.timeToCuts(_leftTime);
            timeProgressBar.fillAmount = 1f - (float) _leftTime/craftTime;
            timeProgressBar.alpha = 1f;

            if (WorldManager.instance.IsTutorial)
            {
                _speedPriceCount = 0;
            }
            else
            {
                // Unlike RefreshCraftPanel, the per-tick price uses only the time-based skip
                // price.
                _speedPriceCount = _craftingData.GetSkipPriceByTime(_leftTime);
            }
            speedPriceLabel.text = _speedPriceCount.ToString();
            --_leftTime;

            // Reached once per job, on the tick that brings the countdown down to the free
            // threshold.
            if (_leftTime == FREE_SPEED_UP_TIME)
                UpdateAds();
        }
        else // if current time >= total time, switch to finished item
        {
            if (formulaIdList.Count > 0)
                formulaIdList.RemoveAt(0);
            recipePanel.SwitchToFinishedItem();
            RefreshCraftPanel();
            IsCraft = false;
        }
    }

    /// <summary>
    /// Treats 0 as no recipe and returns false without checking stock.
    /// </summary>
    public bool CheckEnoughMaterial(int formulaID)
    {
        if (formulaID == 0)
        {
            return false;
        }
        Dictionary<int, int> need = GetNeedDictionaryForThisRecipe(formulaID);
        bool res = Stock.instance.CheckMaterial(need);
        return res;
    }

    #region crafting

    /// <summary>
    /// Copies the recipe's material-id and amount pairs into a new dictionary for the Stock check.
    /// </summary>
    private Dictionary<int, int> GetNeedDictionaryForThisRecipe(int formulaID)
    {

        Dictionary<int, int> need = new Dictionary<int, int>();
        
        CraftingData craft = _craftingData.GetCrafting(formulaID);
        foreach (var item in craft.Items)
        {
            int material = item.Key;
            int amount = item.Value;
            need.Add(material, amount);
        }
        return need;
    }

    #endregion

    /// <summary>
    /// Fills the sprite (fitted to 135 by 135) and labels from the queue head, so the queue must be
    /// non-empty.
    /// </summary>
    private void FillCraftPanel()
    {
        int crId = _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Out;

        craftSprite.sprite2D = SpriteManager.instance.GetSprite(crId);
        SpriteManager.MakeSpritePerfectBigger(craftSprite, 135, 135);

        nowCraftingLabel.text = Lang.localeDictionary["flash:1494577244433"] + Lang.GetTitle(crId);
        speedLabel.text = Lang.localeDictionary["flash:1382952380104"];
        adSpeedLabel.text = Lang.localeDictionary["flash:1382952380104"];
        SpeedUp30SecLabel.text = Lang.localeDictionary["flash:1382952380104"];
    }

    /// <summary>
    /// Recomputes when _crafted differs from the building's lastCrafted or is 0: _leftTime = Time +
    /// lastCrafted - now, so Time 120, lastCrafted 1000 and now 1050 give 70. When they match, the
    /// running _leftTime is kept and reset to the full Time only if it has run out, as happens for
    /// the next queued job.
    /// </summary>
    private void RefreshCraftPanel()
    {
        if (formulaIdList.Count != 0 && formulaIdList[0] != "0")
        {
            if (_crafted == _pickedUnit.lastCrafted && _crafted != 0)
            {
                if (_leftTime <= 0)
                    _leftTime = _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time;
            }
            else
            {
                _crafted = _pickedUnit.lastCrafted;
                _leftTime = _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time + 
                            _crafted - 
                            UnixTime.instance.GetNowTime();
            }
            timeLabel.text = TimeConverter.timeToCuts(_leftTime);
            timeProgressBar.fillAmount = 1f - (float)_leftTime / _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time;
            timeProgressBar.alpha = 1f;
        }
        else
        {
            // With no job, Tick is unsubscribed and the time display is blanked.
            Timer.OnTick -= Tick;
            timeLabel.text = string.Empty;
            timeProgressBar.alpha = 0;
        }
        NGUITools.SetActive(speedUpButton, false);
        NGUITools.SetActive(adSpeedUpButton, false);
        if (formulaIdList.Count > 0 && formulaIdList[0] != "0")
        {
            if (WorldManager.instance.IsTutorial)
            {
                _speedPriceCount = 0;
            }
            else
            {
                // The price is the recipe's Price[3] scaled to the remaining share and rounded up,
                // but never below the time-based skip price. For example, Price 10 with 70 of 120
                // s left gives ceil(5.83) = 6, and a skip price of 8 raises it to 8.
                _speedPriceCount = _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Price[3];
                float temp = (float) _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Price[3] *
                                       (float) _leftTime / _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time;
                _speedPriceCount = Mathf.CeilToInt(temp);
                int skip = _craftingData.GetSkipPriceByTime(_leftTime);
                _speedPriceCount = _speedPriceCount > skip ? _speedPriceCount : skip;
            }

            speedPriceLabel.text = _speedPriceCount.ToString();
            UpdateAds();
        }
    }

    /// <summary>
    /// Mirrors the main label and bar on the arrow display, so it also needs a non-empty queue.
    /// </summary>
    private void RefreshArrowView()
    {
        arrowTimeLabel.text = TimeConverter.timeToCuts(_leftTime);
        arrowTimeProgressBar.fillAmount = 1f - (float)_leftTime / _craftingData.GetCrafting(int.Parse(formulaIdList[0])).Time;
    }

    /// <summary>
    /// If stock covers the ingredients, takes them, collects any waiting output, starts the
    /// building's work at the current time and queues the formula, then generates objects and
    /// reports quest and achievement progress. If it does not, nothing is taken, but the panel
    /// still refreshes whenever a job is queued.
    /// </summary>
    public void Product(int fId)
    {
        IsCraft = true;
        Dictionary<int, int> temp = new Dictionary<int, int>();
        
        CraftingData crafting = _craftingData.GetCrafting(fId);
        foreach (var item in crafting.Items)
        {
            int material = item.Key;
            int amount = item.Value;
            temp.Add(material, amount);
        }

        bool enoughMat = Stock.instance.CheckMaterial(temp);

        if (enoughMat)
        {
            var outSid = crafting.Out;
            StatData statData = new StatData
                {
                    StatType = StatisticType.objects,
                    Controller = fId.ToString(),
                    Action = "crafting",
                    Sid = outSid.ToString()
                };
            Stock.instance.TakeAll(temp, statData);
            int now = UnixTime.instance.GetNowTime();
            if (_pickedUnit.unitState == Unit.UnitState.NeedCollect)
                _pickedUnit.Collect();
            _pickedUnit.StartWork(0, UnixTime.instance.GetNowTime(), fId.ToString());
            // Appended at the end: with an empty queue this becomes the running job, otherwise it
            // waits behind the head.
            formulaIdList.Add(fId.ToString());
            
            // Generate Askance objects
            Treasures.instance.GenerateAskanceObjects(temp, _pickedUnit.gameObject);

            var itemCount = crafting.Count;
            QuestManager.instance.CheckAction(_pickedUnit.type, "crafting", outSid, itemCount, 0.5f);
            GameServicesManager.instance.ReportAchievementProgress(
                AchievementType.ProductPickaxes, "craft", itemCount, outSid
            );
        }                                                                                                                                              
        if (formulaIdList.Count == 0)
            return;
        // Removing before adding keeps exactly one Tick subscription however often Product is
        // called.
        Timer.OnTick -= Tick;
        Timer.OnTick += Tick;
        recipePanel.SwitchToCraft(int.Parse(formulaIdList[0]));
        FillCraftPanel();
        RefreshCraftPanel();
    }

    #endregion

    #endregion

    #region tip and highlight

    /// <summary>
    /// Rebuilds the tip beside the item and restarts the 4 s auto-hide. The coroutine is started by
    /// name so that StopCoroutine with the same name can cancel the previous one.
    /// </summary>
    private void ShowTip(int fId, Transform itemTransform)
    {
        HideTip();
        EnableTip(fId, itemTransform);
        StopCoroutine("CloseTipAfterTime");
        StartCoroutine("CloseTipAfterTime");
    }

    /// <summary>
    /// Fades the tip in, destroys the old ingredient rows, then adds one row per ingredient showing
    /// its sprite and a coloured count.
    /// </summary>
    private void EnableTip(int fId, Transform parent)
    {
        recipeTip.GetComponent<TweenAlpha>().PlayForward();
        var temp = recipeTipGrid.GetChildList();
        foreach (var transform in temp)
        {
            Destroy(transform.gameObject);
        }
        CraftingData craft = _craftingData.GetCrafting(fId);
        //fill title with text
        int itemId = craft.Out;
        recipeTipTitle.text = Lang.GetTitle(itemId);
        int itemsCount = 0;

        NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, true);
        recipeTipTime.text = TimeConverter.timeToCuts(craft.Time);

        var neededItems = craft.Items;
        itemsCount = neededItems.Count;

        _backCoef = itemsCount;

        foreach (var itemSid in neededItems.Keys)
        {
            int sid = itemSid;
            int neededAmount = neededItems[itemSid];

            GameObject go = NGUITools.AddChild(recipeTipGrid.gameObject, recipeTipElement);
            go.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(sid);

            UIWidget widget = go.GetComponent<UIWidget>();
            UI2DSprite sprite = go.GetComponent<UI2DSprite>();

            if (widget != null && sprite != null)
            {
                SpriteManager.MakeSpritePerfect(sprite, widget.width, widget.height);
            }

            int storage = Stock.instance.GetMaterialCount(sid);

            // For ids 7 and 8, the have-amount is the number of fed workers instead of the stock
            // count.
            if (sid == 8 || sid == 7)
            {
                go.name = "1"; //= 1 sign for TutorialHighlightController check for mana|food (hard coded, watch out!)
                storage = WorkersController.instance.GetFedWorkers().Count;
            }
            
            // Ids 4 and 8 show only the needed amount, coloured by whether the have-amount covers
            // it. Other ids show have/need, and when short only the have part takes the second
            // colour.
            if (sid == 4 || sid == 8)
            {
                if (storage >= neededAmount)
                    go.GetComponentInChildren<UILabel>().text = "[5F3704FF]" + neededAmount;
                else
                    go.GetComponentInChildren<UILabel>().text = "[BB1300FF]" + neededAmount;
            }
            else
            {
                if (storage >= neededAmount)
                    go.GetComponentInChildren<UILabel>().text = "[5F3704FF]" + storage + "/" + neededAmount;
                else
                    go.GetComponentInChildren<UILabel>().text = "[BB1300FF]" + storage + "[5F3704FF]/" + neededAmount;
            }
        }
        //graphical parameters setup
        recipeTipGrid.repositionNow = true;

        recipeTipGrid.Reposition();

        // The background grows by 60 per pair of rows, using integer division and a taller base
        // for odd counts: 4 ingredients give 98 + 120 = 218, and 3 give 133 + 90 = 223.
        if (itemsCount % 2 == 0)
            recipeTipBack.SetDimensions(250, 98 + 60 * itemsCount / 2);
        else recipeTipBack.SetDimensions(250, 133 + 60 * itemsCount / 2);

        // Placed slightly left of and above the clicked item, in world space.
        recipeTip.transform.position = new Vector3(parent.transform.position.x - 0.2f, 
                                                    parent.transform.position.y + 0.2f, 
                                                    parent.transform.position.z);

        // The background moves down by 45 for every 4 ingredients; for example, 4 ingredients give
        // -45.
        recipeTipBack.transform.localPosition = new Vector3(0, -45f * _backCoef / 4, 0);
    }

    public void HideTip()
    {
        recipeTip.GetComponent<TweenAlpha>().PlayReverse();
    }

    #region HighLight logic

    //target production item
    public void HighLightItem(ProductionItem target)
    {
        // Stores the target and, if it is not null, starts the highlight coroutine.
        FindTarget = target;
        checkFindTarget();
    }

    private void checkFindTarget()
    {
        if (FindTarget != null)
        {
            StartCoroutine(Highlight());
        }
    }

    //change visibility production item (scale) and show graphics (particle) 
    //when focus changes            (in this case - when page changes)      
    //also HighLight methods provides logic of production windows auto open in crafting tutorial
    private IEnumerator Highlight()
    {
        if (FindTarget == null)
        {
            yield return null;
        }
        // UpdateFid selects the target's recipe after 0.45 s, while the particle and shine start
        // at once.
        StartCoroutine(UpdateFid());

        _highlightedItem = FindTarget;

        //show hihglight particle
        HighlightParticle.ShowParticle(_highlightedItem.gameObject.transform);
        //show visibility of production item
        StartCoroutine(_highlightedItem.ShineItem());
        // Removing before adding keeps one OnChangeVisible handler per target, so each page change
        // re-evaluates the particle.
        FindTarget.OnChangeVisible -= HighlightProductionItem;
        FindTarget.OnChangeVisible += HighlightProductionItem;
    }

    /// <summary>
    /// Always stores the highlighted item's formula on the building, but clicks it only outside the
    /// tutorial.
    /// </summary>
    private IEnumerator UpdateFid()
    {
        yield return new WaitForSeconds(0.45f);

        _pickedUnit.currentlySelectedFid = _highlightedItem.GetFid();
        if (!WorldManager.instance.IsTutorial)
        {
            RecipeButtonClick(_pickedUnit.currentlySelectedFid);
        }
    }

    //show/hide graphics for focused item in windows with more than 8 items showed
    private void HighlightProductionItem()
    {
        // The Unity object truth test is false for both null and destroyed objects. The particle
        // stays only while the target still matches the highlighted item's sidOut and the item is
        // visible.
        var compareWithTarget = FindTarget && FindTarget.sidOut == _highlightedItem.sidOut;
        var visible = _highlightedItem.Visible;

        if (compareWithTarget && visible)
        {
            HighlightParticle.ShowParticle(_highlightedItem.transform);
        }
        if (!compareWithTarget ||
            !visible)
        {
            HighlightParticle.HideParticle();
        }
    }
    #endregion

    /// <summary>
    /// Hides the tip 4 s after ShowTip, unless ShowTip restarts the wait first.
    /// </summary>
    private IEnumerator CloseTipAfterTime()
    {
       yield return new WaitForSeconds(4);
       HideTip();
    }
    #endregion

    /// <summary>
    /// Removes both handlers even when the object is disabled without going through CloseWindow.
    /// </summary>
    void OnDisable()
    {
        _pickedUnit.OnProduct -= RefreshCraftPanel;
        Timer.OnTick -= Tick;
    }

    /// <summary>
    /// Stays open when another production, simple, purchase or confirm window opens, so the
    /// purchase and confirm dialogs raised by speed-ups leave it in place. Any other window type
    /// closes it.
    /// </summary>
    public override void ReactOnOtherWindowOpend(Window wnd)
    {
        var cur_t = wnd.GetType();

        bool isNext = cur_t == typeof (ProductionWindow) ||
            cur_t == typeof(SimpleWindow) ||
            cur_t == typeof(PurchaseWindow) ||
            cur_t == typeof(ConfirmWindow);

        if (isNext)
            return;
        CloseWindow(false);
    }

    /// <summary>
    /// Set by HighLightItem and cleared in CloseWindow.
    /// </summary>
    private ProductionItem FindTarget;

    /// <summary>
    /// True from the start of afterSpeedUpCoro until the speed-up completes or hands off to
    /// confirmation. isBoostFree records whether that run charges.
    /// </summary>
    bool isBoostAnim = false;
    bool isBoostFree = false;
    //produintion item with the most state of visibility (always == 1)
    private ProductionItem _highlightedItem;
}
