/*
 * A popup window listing the plants that can be grown on a field tile the player has picked.
 * OpenWindow reads the picked unit from RaycastThrow, highlights it with a shader fill and a punch
 * animation, then builds the plant list on the first open or refreshes the existing items on later
 * opens. Hovering an item calls ShowTip, which fills the recipe tip and starts Move; Move keeps
 * the tip beside the item until HideTip clears moveTip. A click, or a long enough drag in the main
 * world, closes the window and removes the highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProductFieldWindow : Window, IProductableWindow
{
    public const int ITEMS_PER_CONTAINER = 8;

    public UIScrollView scrollView;

    /// <summary>
    /// Decides in OpenWindow whether the plant items are built from scratch or only refreshed; it
    /// is cleared after the first build.
    /// </summary>
    private bool isFirstInit = true;
    private GameObject anchorTransform;
    public GameObject plantItem;
    public GameObject recipeTipElement;
    public float timeToInitialization;

    public UILabel buildingTitle;

    public GameObject recipeTip;
    public UIGrid recipeTipGrid;
    public UISprite recipeTipBack;
    public UILabel recipeTipTitle;
    public UILabel recipeTipTime;
    public UILabel recipeTipNotification;

    public List<PlantItem> prodItems;
    private Transform itemTransform;
    private bool moveTip;
    /// <summary>
    /// World x of the window, captured in Initialization; Move compares the hovered item's x
    /// against it to decide when the tip fades.
    /// </summary>
    private float windowWorldPosX;
    private Unit pickedUnit;
    private Material ownMat;
    public Material outlineMat;
    private SpriteRenderer[] unitRenders;
    private static GameDataModel.PlantDataModel _plantsData;

    /// <summary>
    /// Fetches the plant model lazily and caches it in a static field, so every instance of this
    /// window shares one lookup.
    /// </summary>
    public static GameDataModel.PlantDataModel plantsData 
    {
        get 
        {
            if (_plantsData == null) 
            {
                _plantsData = GameData.GetModel<GameDataModel.PlantDataModel>();
            }
            return _plantsData;
        }
    }

    public SortedList<int, GameObject> sortList;
    /// <summary>
    /// Given as fractions of the screen; Start turns it into pixels, and OnDrag uses it as the
    /// per-axis drag threshold.
    /// </summary>
    public Vector2 delta;

    public class ProductionItem
    {
        public int sid { get; set; }
        public int lvl { get; set; }

        public int order;
    }

    /// <summary>
    /// Runs only on the first open and needs pickedUnit, which SetPickedUnit sets just before. The
    /// scroll panel's x and clip offset are zeroed so the list starts at its left edge.
    /// </summary>
    protected override void Initialization()
    {
        windowWorldPosX = gameObject.transform.position.x;

        var playerStorageData = GameData.GetModel<GameDataModel.StorageDataModel>().GetData(pickedUnit.sid);
        var panel = this.grid.GetComponentInParent<UIPanel>();
        var panelTransformLocalPosition = panel.transform.localPosition;
        panelTransformLocalPosition.x = 0;
        panel.transform.localPosition = panelTransformLocalPosition;
        var clipOffset = panel.clipOffset;
        clipOffset.x = 0;
        panel.clipOffset = clipOffset;

        prodItems = new List<PlantItem>(plantsData.GetCount());
        sortList = new SortedList<int, GameObject>();

        List<ProductionItem> list = new List<ProductionItem>();

        var storageModel = GameData.GetModel<GameDataModel.StorageDataModel>();

        foreach (var key in plantsData.GetKeys())
        {
            // Plants whose storage entry is not Visible get no item at all.
            if (!storageModel.GetData(key).Visible) continue;
            var plant = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(key);
            var lvl = plant.Level;
            list.Add(new ProductionItem { lvl = lvl, sid = key, order = plant.Order });
        }

        // OrderBy is stable, so plants with equal order keep their key order.
        list = list.OrderBy(e => e.order).ToList();

        CreatePlantItems(list);
        CenterItems comp = GetComponent<CenterItems>();
        if (comp != null)
        {
            comp.Center();
        }
        // Repositions the grid at once so the new children are laid out before the load event
        // fires.
        grid.GetComponent<UIGrid>().repositionNow = true;
        grid.GetComponent<UIGrid>().Reposition();

        WindowLoadFullyEvent();
        SetLocales();
    }

    private void SetLocales()
    {
        buildingTitle.text = Lang.GetTitle(pickedUnit.sid);
    }
    
    /// <summary>
    /// Adds items in the order given, so prodItems indexes match the on-screen order used by
    /// ProdItem(key).
    /// </summary>
    private void CreatePlantItems(List<ProductionItem> sortedListSid)
    {
        foreach (var sortedListKey in sortedListSid)
        {
            GameObject tempSlot = NGUITools.AddChild(grid, plantItem);
            prodItems.Add(tempSlot.GetComponent<PlantItem>());
            tempSlot.GetComponent<PlantItem>().Initialization(sortedListKey.sid, sortedListKey.lvl, pickedUnit as FieldTile);
        }
    }

    /// <summary>
    /// Reuses the items built on the first open and calls their Initialization again with -999 for
    /// both id and level plus the newly picked tile.
    /// </summary>
    public void UpdateWindow()
    {
        foreach (PlantItem prodItem in prodItems)
        {
            prodItem.Initialization(-999, -999, pickedUnit as FieldTile);
        }
        WindowLoadFullyEvent();
    }

    /// <summary>
    /// Waits for the end of the frame, then fades in and punches the entries of sortList in key
    /// order with a stagger. Delays are 0.1 + 0.1 × index, e.g. the third entry starts at 0.3 s.
    /// The counter reaches 6 after the sixth entry, so at most six are animated.
    /// </summary>
    private IEnumerator PunchItems()
    {
        yield return new WaitForEndOfFrame();
        var punchCounter = 0;
        foreach (var plantTempValue in sortList)
        {
            plantTempValue.Value.GetComponent<UIWidget>().alpha = 0;
            var tween = plantTempValue.Value.GetComponent<TweenAlpha>();
            tween.delay = 0.1f + 0.1f * punchCounter;
            tween.PlayForward();
            iTween.PunchPosition(plantTempValue.Value.gameObject,
                iTween.Hash("y", 0.05f, "time", 1f, "delay", 0.1f + 0.1f * punchCounter, "easetype",
                    iTween.EaseType.easeOutElastic));

            iTween.PunchScale(plantTempValue.Value.gameObject,
                iTween.Hash("y", 0.3f, "time", 1f, "delay", 0.1f + 0.1f * punchCounter, "easetype",
                    iTween.EaseType.easeOutElastic));

            punchCounter++;
            if (punchCounter > 5)
                break;
        }
    }
    /// <summary>
    /// Example: delta.x = 0.05 on a 1920-pixel-wide screen becomes 96 pixels.
    /// </summary>
    private void Start()
    {
        delta.x *= Screen.width;
        delta.y *= Screen.height;
    }

    private float GetAngle(Vector2 center, Vector3 position)
    {
        return -Mathf.Atan2(center.y - position.y, position.x - center.x) * Mathf.Rad2Deg;
    }

    public UIScrollView ScrollView { get { return scrollView; } }
    public IPressableItem ProdItem(int key) { return prodItems[key]; }
    public int ProdItemsCount { get { return prodItems.Count; } }

    public void UpdateTimeInitialization()
    {
        timeToInitialization = 0.25f;
    }

    /// <summary>
    /// SetPickedUnit must come first, because both Initialization and UpdateWindow read pickedUnit.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);
        SetPickedUnit();
        if (isFirstInit)
        {
            Initialization();
            isFirstInit = false;
        }
        else
        {
            UpdateWindow();
        }
    }

    void SetPickedUnit()
    {
        // Caches the child renderers and the unit's shared material when the window opens, then
        // starts the unit highlight and the item animation.
        pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
        unitRenders = pickedUnit.GetComponentsInChildren<SpriteRenderer>();
        ownMat = pickedUnit.GetComponent<SpriteRenderer>().sharedMaterial;
        StartJumpAndShine();
        StartCoroutine(PunchItems());
    }

    /// <summary>
    /// The highlight is removed before the base close, while pickedUnit still refers to the unit
    /// that was highlighted.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        StopJumpAndShine();
        base.CloseWindow(CascadeClose);
    }
    
    /// <summary>
    /// Setting moveTip before starting the coroutine matters: ShowTipCoroutine exits at once if
    /// moveTip is false, and Move loops only while it stays true.
    /// </summary>
    public void ShowTip(string fId, Transform itemTransform, int unlockLevel)
    {
        moveTip = true;
        this.itemTransform = itemTransform;
        anchorTransform = itemTransform.gameObject.GetComponentInChildren<UI2DSprite>().gameObject;
        StartCoroutine(ShowTipCoroutine(fId, unlockLevel));
    }

    /// <summary>
    /// Uses the touch's total drag, not the per-event delta. The window closes once the absolute
    /// drag on either axis reaches that axis's pixel threshold.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (WorldManager.instance.IsMainWorld)
        {
            Vector2 delt = new Vector2(Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x,
                Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);

            if ((delt.x >= 0 || delt.y >= 0))
            {
                    CloseWindow();
            }
        }
    }

    private void OnClick()
    {
        if (WorldManager.instance.IsMainWorld)
        {
            StopJumpAndShine();
            CloseWindow();
        }
    }

    /// <summary>
    /// Rebuilds the tip on each hover. Old cost rows are destroyed first. fId must be a numeric
    /// plant id, since Int32.Parse throws on anything else.
    /// </summary>
    IEnumerator ShowTipCoroutine(string fId, int unlockLevel)
    {
        if (!moveTip)
            yield break;

        recipeTip.GetComponent<TweenAlpha>().PlayForward();
        var toDelete = recipeTipGrid.GetChildList();
        foreach (Transform t in toDelete)
        {
            Destroy(t.gameObject);
        }

        var plantData = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(Int32.Parse(fId));
        recipeTipTitle.text = Lang.GetTitle(Int32.Parse(fId));
        var materialCount = 0;
        // A non-zero unlockLevel means the plant is locked. The time row is hidden and a message
        // built from two localized pieces around the level is shown, with no cost rows, so
        // materialCount stays 0.
        if (unlockLevel != 0)
        {
            NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, false);
            NGUITools.SetActive(recipeTipNotification.gameObject, true);
            recipeTipNotification.text = Lang.localeDictionary["flash:1494577162546"] + unlockLevel +
                                         Lang.localeDictionary["flash:1494577189688"];
        }
        else
        {
            NGUITools.SetActive(recipeTipNotification.gameObject, false);
            NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, true);
            recipeTipTime.text = TimeConverter.timeToCuts(plantData.LevelTime);
            var materials = new List<int>(plantData.Price.Keys);
            materialCount = materials.Count;
            foreach (var priceSid in materials)
            {
                int priceValue = plantData.Price[priceSid];
                var item = NGUITools.AddChild(recipeTipGrid.gameObject, recipeTipElement);
                UI2DSprite itemSprite = item.GetComponent<UI2DSprite>();
                itemSprite.sprite2D = SpriteManager.instance.GetSprite(priceSid);
                SpriteManager.MakeSpritePerfect(itemSprite, 40, 40);
                var playerStockCount = Stock.instance.GetMaterialCount(priceSid);
                // Each cost is wrapped in one color markup when the player's stock covers the
                // price and another when it does not.
                if (playerStockCount >= priceValue)
                {
                    item.GetComponentInChildren<UILabel>().text = "[5F3704FF]" + priceValue;
                }
                else
                {
                    item.GetComponentInChildren<UILabel>().text = "[BB1300FF]" + priceValue;
                }
            }
        }

        recipeTipGrid.transform.localPosition = new Vector3(-15, -20, 0);
        recipeTipGrid.repositionNow = true;
        recipeTipGrid.Reposition();
        // Rows hold two materials each, rounded up. Example: 3 materials give (3+1)/2 = 2 rows, so
        // the background is 100 + 2 × cellHeight tall and shifted down by 50. A locked plant gives
        // 0 rows.
        var deltaY = (materialCount+1)/2;
        
        recipeTipBack.SetDimensions(200, 100 + (int)recipeTipGrid.cellHeight*deltaY );
        recipeTipBack.transform.localPosition = new Vector3(0, -25*deltaY);
        StartCoroutine(Move());
    }

    public void HideTip()
    {
        moveTip = false;
        recipeTip.GetComponent<TweenAlpha>().PlayReverse();
    }

    /// <summary>
    /// x and y live outside the loop, so an offset chosen after an edge hit persists on later
    /// frames until another edge changes it.
    /// </summary>
    IEnumerator Move()
    {
        var x = -0.38f;
        var y = 0.1f;
        var tempOffsetY = transform.position.y;
        tempOffsetY -= 0.2f;
        
        while (moveTip)
        {
            // Uses hysteresis: the tip fades out beyond 0.55 from the window's x and back in under
            // 0.5, and between the two it keeps its state. An anchor named "newClone" is never
            // faded out here.
            if ((Math.Abs(anchorTransform.transform.position.x - windowWorldPosX) > 0.55f) && (anchorTransform.name != "newClone"))
            {
                recipeTip.GetComponent<TweenAlpha>().PlayReverse();
            }
            else if (Math.Abs(anchorTransform.transform.position.x - windowWorldPosX) < 0.5f)
            {
                recipeTip.GetComponent<TweenAlpha>().PlayForward();
            }
           
            var parentRect = transform.root.gameObject.GetComponent<UIRect>();
            var windowRect = recipeTipBack.GetComponent<UIRect>();
            var corner = Helper.IsRectangleOut(parentRect, windowRect);
            var offsetX = anchorTransform.transform.position.x;
            var offsetY = anchorTransform.transform.position.y;
            bool needIncrease = false;
            // The edge reported by Helper.IsRectangleOut, while the tip is visible, flips the tip
            // to the opposite side. Right moves it left (-0.38), Left moves it right (0.38),
            // Bottom moves it up (0.28) and Top moves it down (-0.21).
            if (corner == Helper.Corners.Right && corner > 0 && recipeTip.GetComponent<UIPanel>().alpha != 0) 
            {
                needIncrease = true;
                x = -0.38f;
            }

            if (corner == Helper.Corners.Left && corner > 0 && recipeTip.GetComponent<UIPanel>().alpha != 0)
            {
                needIncrease = true;
                x = 0.38f;
            }

            if (corner == Helper.Corners.Bottom && corner > 0 && recipeTip.GetComponent<UIPanel>().alpha != 0)
            { 
                needIncrease = true;
                y = 0.28f;
            }

            if (corner == Helper.Corners.Top && corner > 0 && recipeTip.GetComponent<UIPanel>().alpha != 0)
            {
                needIncrease = true;
                y = -0.21f;
            }
            
            recipeTip.transform.position = anchorTransform.transform.position + new Vector3(x, y, 0);
            // After a flip the tip is collapsed to zero scale and regrown over 0.3 s by Increase.
            if (needIncrease)
            {
                recipeTip.transform.localScale = Vector3.zero;
                Increase();
            }
                
            yield return null;
        }
    }

    void Increase()
    {
        iTween.ScaleTo(recipeTip, Vector3.one, 0.3f);
    }

    /// <summary>
    /// Renderers tagged Cloud are skipped. Reading .material gives each renderer its own material
    /// instance, so the fill values affect only this unit.
    /// </summary>
    void StartJumpAndShine()
    {
        iTween.PunchScale(RaycastThrow.Instance.pickedUnit,
            iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        unitRenders = pickedUnit.GetComponentsInChildren<SpriteRenderer>();
        var plantTexture = pickedUnit.GetComponent<Renderer>().material.GetTexture("_MainTex");
        foreach (var unitRender in unitRenders)
        {
            if (unitRender.tag != "Cloud")
            {
                unitRender.material.SetFloat("_DrawFilling", 1);
                unitRender.material.SetFloat("_Filling", 0.3f);
            }
        }
    }

    /// <summary>
    /// Re-collects the renderers at call time, so child renderers added since opening are reset
    /// too. Both fill values go back to 0.
    /// </summary>
    public void StopJumpAndShine()
    {
        unitRenders = pickedUnit.GetComponentsInChildren<SpriteRenderer>();
        foreach (var unitRender in unitRenders)
        {
            if (unitRender.tag != "Cloud")
            {
                unitRender.material.SetFloat("_DrawFilling", 0);
                unitRender.material.SetFloat("_Filling", 0);
            }
        }
    }
}
