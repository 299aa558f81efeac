/*
 * Shows collections as scrollable pages of two items each, built once on first open. Distinct
 * collection ids are taken from CollectionManager's material map, wrapped in CollectionItem views
 * and indexed by the non-currency rewards they give. On every open the items are re-sorted so
 * collected ones come first and the view returns to page 0. A highlight request made before that
 * sort runs afterwards, so the item's page number is current. Arrow clicks, drag position and
 * ScrollTo all update OpenPage and report it through OnScroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionWindow : Window, SuperBank.IBankSection
{
    /// <summary>
    /// Raised with the 1-based open page and the total page count.
    /// </summary>
    public event Action<int, int> OnScroll;

    public GameObject collectionContainerPrefab;
    public GameObject collectionPrefab;
    public UICenterOnChild center;
    public GameObject nextButton;
    public GameObject prevButton;
    /// <summary>
    /// Width of one page; UpdatePageNumber divides the scroll offset by it.
    /// </summary>
    private float containerStepX = 874f;
    public UILabel titleLabel;
    /// <summary>
    /// Maps each non-currency reward sid to every item that grants it; filled by
    /// SetRewardCollectionDic.
    /// </summary>
    public Dictionary<int, List<CollectionItem>> RewardCollectionItem;

    private List<int> collections;
    private Dictionary<int, int> collectionMaterials;
    private GameObject currentPageButton;
    public UIScrollView scroll;
    /// <summary>
    /// Two collections per page, rounded up: 5 collections give 5/2 + 5%2 = 2 + 1 = 3 pages.
    /// </summary>
    public int ColectionContainersCount => collections.Count / 2 + collections.Count % 2;
    public int OpenPage;

    /// <summary>
    /// Every created item in creation order; SetItemsOrderInScroll re-sorts from this list.
    /// </summary>
    private readonly List<CollectionItem> itemsSort = new List<CollectionItem>();
    private          string               _highlightSid;
    private          string               _paginatorSeparator;
    private          Action               InitializedAction;
    private          bool                 IsInitialize;
    private          string               concatString;

    List<GameObject> allButtons = new List<GameObject>();

    List<UIGrid> containersGrid = new List<UIGrid>();

    private void Awake()
    {
        concatString = Lang.localeDictionary["flash:1382952379993"];
        titleLabel.text = Lang.localeDictionary["flash:1382952379800"];
    }

    private void InitializeWindow()
    {
        _paginatorSeparator = " " + concatString + " ";
        collections = new List<int>();
        collectionMaterials = new Dictionary<int, int>();
        RewardCollectionItem = new Dictionary<int, List<CollectionItem>>();
        // Each map value is a collection id, so several materials can yield the same id; the loop
        // below keeps each id once, in enumeration order.
        collectionMaterials = CollectionManager.instance.GetAllCollectionsMaterials();
        //Filling the collections list with collections that exist in database
        foreach (KeyValuePair<int, int> col in collectionMaterials)
        {
            if (!collections.Contains(col.Value))
                collections.Add(col.Value);
        }

        //Creating containers and adding collection items according to 2 items per container rule
        int j = 0;
        for (int i = 0; i < ColectionContainersCount; i++)
        {
            GameObject collectionContainer = NGUITools.AddChild(grid, collectionContainerPrefab);
            iTween tween = collectionContainer.GetComponent<iTween>();
            UIGrid gridComponent = collectionContainer.GetComponent<UIGrid>();
            containersGrid.Add(gridComponent);
            for (var pairI = 0; pairI < 2 && j < collections.Count; pairI++, j++)
            {
                int sid = collections[j];
                GameObject collectionItem = NGUITools.AddChild(gridComponent.gameObject, collectionPrefab);
                // Only the first item of each pair is built with a connector.
                bool withConnector = pairI == 0;

                var item = collectionItem.GetComponent<CollectionItem>();
                item.Initialization(sid, collectionMaterials, withConnector);
                // Records the page the item sits on so highlight can scroll to it;
                // SetItemsOrderInScroll rewrites it after sorting.
                item.PageNumber = i;
                itemsSort.Add(item);

                SetRewardCollectionDic(item);
            }

            gridComponent.Reposition();
        }

        grid.GetComponent<UIGrid>().Reposition();
        center.Recenter();
        var sharpScroll = scroll.GetComponent<SharpScroll>();
        if (sharpScroll != null)
        {
            sharpScroll.InitializeScroll();
            sharpScroll.UpdatePages();
            sharpScroll.SetToDefault();
        }

        // Scrolling is enabled whenever there is more than one page: 3 collections (2 pages) enable
        // it, 2 collections (1 page) do not.
        scroll.enabled = collections.Count > 2;
        // Same value as ColectionContainersCount; it is the total that OnScroll reports.
        pageCount = Mathf.CeilToInt(collections.Count / 2f);
        IsInitialize = true;
    }

    public void ResortItemsInScroll()
    {
        SetItemsOrderInScroll();
    }

    void SetItemsOrderInScroll()
    {
        // When no item is collected the current layout is kept and only the arrows and scroll
        // position are reset.
        var isAnyType = itemsSort.Any(item => item.IsCollected);

        // Uses the same page-count test as scroll.enabled, so arrows are hidden exactly when
        // dragging is disabled.
        if (collections.Count <= 2)
        {
            NGUITools.SetActive(prevButton, false);
            NGUITools.SetActive(nextButton, false);
        }

        InvokedScrolling();

        if (!isAnyType) return;
        // OrderBy is stable, so collected items come first and each group keeps its original
        // order.
        var sortedItems = new List<CollectionItem>(itemsSort.OrderBy(item => !item.IsCollected));

        //Creating containers and adding collection items according to 2 items per container rule
        int j = 0;
        for (int i = 0; i < ColectionContainersCount; i++)
        {
            var gridComponent = containersGrid[i];

            for (int pairI = 0; pairI < 2 && j < sortedItems.Count; pairI++, j++)
            {
                // Detaching first makes each reattached item the last child of its container, so
                // the child order follows the sorted order even when the item was already in that
                // container.
                sortedItems[j].transform.parent = null;
                sortedItems[j].transform.parent = gridComponent.transform;
                sortedItems[j].PageNumber = i;
            }
        }

        foreach (var col in containersGrid)
        {
            col.Reposition();
        }
    }

    private void InvokedScrolling()
    {
        ScrollTo(0);
    }

    /// <summary>
    /// Only stores the request; invokeInit runs it after the window has been sorted.
    /// </summary>
    public void HighlightReward(string mat_sid)
    {
        _highlightSid = mat_sid;
        // Assignment replaces any earlier pending highlight.
        InitializedAction = highlight;
    }

    public void ScrollNextStep()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        // At the last page the index is not advanced, and only the arrow visibility is refreshed.
        if (OpenPage + 1 < containersGrid.Count)
            ScrollTo(OpenPage + 1);
        NGUITools.SetActive(prevButton, true);
        NGUITools.SetActive(nextButton, OpenPage != containersGrid.Count - 1);
    }

    public void ScrollPrevStep()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        if (OpenPage - 1 >= 0)
            ScrollTo(OpenPage - 1);
        NGUITools.SetActive(nextButton, true);
        NGUITools.SetActive(prevButton, OpenPage != 0);
    }

    public void ScrollTo(int pageNumber)
    {
        OpenPage = pageNumber;
        // Throws if pageNumber is outside the built containers.
        center.CenterOn(containersGrid[OpenPage].transform);
        if (OnScroll != null)
            OnScroll(OpenPage + 1, pageCount);
    }

    public void UpdatePageNumber(float containerXPosition)
    {
        // The cast truncates toward zero, so the page changes only after a full step: -1300 / 874
        // = -1.49 gives page 1 and -1748 gives page 2.
        OpenPage = Mathf.Abs((int)(containerXPosition / containerStepX));

        NGUITools.SetActive(prevButton, OpenPage != 0);
        NGUITools.SetActive(nextButton, OpenPage != containersGrid.Count - 1);

        if (OnScroll != null)
        {
            OnScroll(OpenPage + 1, pageCount);
        }
    }

    private int pageCount;

    /// <summary>
    /// Hides the base OpenWindow, so it runs only when called through this type.
    /// </summary>
    public new void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);

        // Containers are built once; later opens only re-sort and reposition them.
        if (!IsInitialize)
            InitializeWindow();

        if (contentParams != null && contentParams.ContainsKey("highlight"))
            HighlightReward(contentParams["highlight"] as string);

        // Runs before invokeInit because sorting reassigns PageNumber and scrolls to page 0, which
        // a highlight scroll done earlier would undo.
        ResortItemsInScroll();

        invokeInit();
    }

    public void HideSection()
    {
    }

    public bool IsThinDown { get; } = false;

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
    }

    private void invokeInit()
    {
        // Invokes a snapshot, so highlight removing itself does not affect the call in progress.
        var call = InitializedAction;
        call?.Invoke();
    }

    private void highlight()
    {
        // Unsubscribes first so the highlight fires only once per request.
        InitializedAction -= highlight;
        // int.Parse throws if the stored sid is null or not numeric.
        var sid = int.Parse(_highlightSid);

        if (RewardCollectionItem.ContainsKey(sid))
        {
            // When several collections give this reward, one is chosen at random.
            var item = RewardCollectionItem[sid][UnityEngine.Random.Range(0, RewardCollectionItem[sid].Count)];
            ScrollTo(item.PageNumber);
            item.Highlight(true);
        }
    }

    private void SetRewardCollectionDic(CollectionItem item)
    {
        var reward = item.rewardSidCount;
        foreach (var key in reward)
        {
            // Currencies are not indexed, so they can never be highlighted.
            if (Stock.IsCurrency(key.Key)) continue;

            if (!RewardCollectionItem.ContainsKey(key.Key))
            {
                var list = new List<CollectionItem> {item};
                RewardCollectionItem.Add(key.Key, list);
            }
            else
            {
                var list = RewardCollectionItem[key.Key];
                list.Add(item);
            }
        }
    }
}
