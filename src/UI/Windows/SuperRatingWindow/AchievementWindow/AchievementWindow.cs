/*
 * Shows every achievement in a horizontally paged scroll, with MaxItems cells in each pooled page
 * container. Opening the window copies the achievement list and counts pages, builds the pool when
 * the grid is still empty, and fills the containers from the start of the list. Scrolling past the
 * built pages moves the container at the far end to the near side and refills it, so a few
 * containers can cover a longer list. Cells call TakeReward, which checks and records the claim
 * through the manager, pays out the stage bonus and reports a progress action of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using UnityEngine;


 namespace UI.Windows.SuperRatingWindow.AchievementWindow
{
	public class AchievementWindow : Window, SuperBank.IBankSection
	{
	    /// <summary>
	    /// Raised with the 1-based current page and the page count when the list loads and after
	    /// every arrow update.
	    /// </summary>
	    public event Action<int, int> OnScroll;
	    /// <summary>
	    /// Number of achievements per page container; page counts, cell creation and arrow checks
	    /// all step by it.
	    /// </summary>
	    private const int MaxItems = 2;
	    [Header("Scroll")]
	    [SerializeField] private UINewPool _uiObjectsPool;
	    [SerializeField] private UICenterOnChild _centerOnChild;
	    [SerializeField] private SharpScroll _sharpScroll;
        [SerializeField] private CWScrollView _uiScrollView;
	    [SerializeField] private UIScrollArrows _uiScrollArrows;
        [SerializeField] private UIGrid _uiMainGrid;
        /// <summary>
        /// List index of the first achievement on the viewed page; it moves by MaxItems per page
        /// turn and resets to 0 whenever the pool is refilled.
        /// </summary>
        private int _firstItemIndex;
        private int _currentPage;
        private int _pagesCount;

	    
	    [Header("Achievement")]
	    [SerializeField] private GameObject achievementItemPrefab;
	    private List<IngameAchievementData> _achievementItems;
	    
	    
	    public override void OpenWindow(int id, Hashtable contentParams = null)
	    {
	        base.OpenWindow(id, contentParams);
	        InitializationWindowData(contentParams);
	        InitializationScroll();
	    }

	    private void InitializationWindowData(Hashtable param)
	    {
	        //Achievements
	        _achievementItems = new List<IngameAchievementData>();
	        for (int i = 0; i < IngameAchievementManager.IngameAchievementData.ingameAchievementData.Count; i++)
	        {
	            _achievementItems.Add(IngameAchievementManager.IngameAchievementData.ingameAchievementData[i]);
	        }

	        _currentPage = 1;
	        // Example: 5 achievements give ceil(5 / 2.0) = 3 pages; the float cast keeps integer
	        // division from giving 2.
	        _pagesCount = Mathf.CeilToInt(_achievementItems.Count / (float)MaxItems);
	        
	        if (OnScroll != null)
	        {
	            OnScroll(_currentPage, _pagesCount);
	        }
	    }

	    /// <summary>
	    /// The guard checks the stageId the cell passed in. SaveTakeReward then advances the stage
	    /// and fires the change event, which refreshes the cell's own StageId, so a second click
	    /// asks about the next stage. The bonus is read for the passed stageId, which is the stage
	    /// just claimed.
	    /// </summary>
	    private void TakeReward(int id, int stageId)
	    {
	        if (!IngameAchievementManager.IsCanTakeReward(id, stageId))
	        {
	            return;
	        }
	        IngameAchievementManager.SaveTakeReward(id);
	        
	        DictInt_Int reward = IngameAchievementManager.GetIngameAchievementDataById(id).Missions[stageId].Bonus;
	        foreach (var item in reward)
	        {
	            Stock.instance.Add(item.Key, item.Value);
	            MakeFly(item.Key, transform, 5f);                    
            }
	        {//Taka achievement reward
	            // This only counts toward an achievement whose first mission uses this controller
	            // and action with sid 0.
	            IngameAchievementManager.SetIngameAchievementProgress("Achievments", "done");
	        }
	    }
        
	    private void InitializationScroll()
	    {
	        // The pool and the scroll and drag listeners are set up only while the grid has no
	        // children; later opens reuse them. Removing each handler before adding it keeps it
	        // from being attached twice.
	        if (_uiMainGrid.transform.childCount == 0)
	        {
	            _uiObjectsPool.CreatePool<AchievementWindowPageContainer>(_uiMainGrid.gameObject);
	            _uiObjectsPool.SetExtremeObjects();
	            _centerOnChild.Recenter();
	            
	            if (_sharpScroll != null)
	            {
	                _sharpScroll.InitializeScroll();
	                _sharpScroll.OnScrollAction -= UpdatePool;
	                _sharpScroll.OnScrollAction += UpdatePool;
	            }
	            
	            _uiScrollView.onDragStarted -= ToolTipManager.instance.HideToolTip;
	            _uiScrollView.onDragStarted += ToolTipManager.instance.HideToolTip;
	        }
	        
	        for (int i = 0; i < _uiMainGrid.GetChildList().Count; i++)
	        {
	            GridReposition(_uiMainGrid.GetChild(i).gameObject);
	        }

	        DrawItemsGrid();
	    }

        /// <summary>
        /// The grid is activated before the pool is filled and laid out. Disabling and re-enabling
        /// the centering component makes Unity run its OnDisable and OnEnable again.
        /// </summary>
        private void DrawItemsGrid()
        {
            ShowItemsGrid();
            InitializePool();
            _uiMainGrid.Reposition();
            _uiScrollView.ResetPosition();
            _centerOnChild.enabled = false;
            _centerOnChild.enabled = true;
        }

        private void ShowItemsGrid()
        {
            if (_uiMainGrid.gameObject.activeInHierarchy)
            {
                return;
            }
            NGUITools.SetActive(_uiMainGrid.gameObject, true);
        }
        
        /// <summary>
        /// Walks the pool in its reset order and gives each container the next MaxItems
        /// achievements, with index counting the list positions used. Containers that start past
        /// the list end are hidden, and so are the empty slots of the last used container. Example:
        /// 3 achievements and 3 containers put items 0 and 1 in the first container, item 2 plus a
        /// hidden slot in the second, and hide the third. An entry that is not a page container
        /// stops the walk before the pages and arrows update.
        /// </summary>
        private void InitializePool()
        {
            int index = 0;
            _firstItemIndex = 0;
            _uiObjectsPool.ResetElementsOrder();
            
            for (int i = 0; i < _uiObjectsPool.Count; i++)
            {
                AchievementWindowPageContainer newContainer = _uiObjectsPool[i] as AchievementWindowPageContainer;
                if (newContainer == null)
                {
                    Debug.LogError("InitializeScrollPool. newContainer = null");
                    return;
                }
                
                NGUITools.SetActive(newContainer.gameObject, index < _achievementItems.Count);
                if (index >= _achievementItems.Count)
                {
                    continue;
                }

                {//AchievementWindowCell
                    newContainer.AchievementWindowItems = new AchievementWindowItem[MaxItems];
                    for (int j = 0; j < MaxItems; j++)
                    {
                        // Existing children are reused only when there are exactly MaxItems of
                        // them; otherwise new cells are made from the prefab.
                        AchievementWindowItem achievementWindowItem = 
                            newContainer.transform.childCount == MaxItems
                                ? newContainer.transform.GetChild(j).GetComponent<AchievementWindowItem>()
                                : NGUITools.AddChild(newContainer.gameObject, achievementItemPrefab).GetComponent<AchievementWindowItem>();
                        newContainer.AchievementWindowItems[j] = achievementWindowItem;
                    }
                }
                
                for (int j = 0; j < newContainer.AchievementWindowItems.Length; j++)
                {
                    bool hasItem = index < _achievementItems.Count;
                    newContainer.AchievementWindowItems[j].gameObject.SetActive(hasItem);
                    if (hasItem)
                    {
                        newContainer.AchievementWindowItems[j].Initialization(_achievementItems[index], TakeReward);
                    }
                    
                    index++;                    
                }
            }
            _sharpScroll.UpdatePages();
            _sharpScroll.SetToDefault(-1);
            _uiMainGrid.Reposition();
            
            UpdateUIArrows();
        }
        
        public void OnScrollNext()
        {
            SoundManager.Instance.PlaySingle("ArrowClick");
            _sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
            _centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
        }
        
        private void UpdateUIArrows()
        {
            // Previous shows on any page after the first, and Next shows while a later page holds
            // items. With 5 achievements, a first index of 2 gives 4 < 5, so Next shows; a first
            // index of 4 gives 6 < 5, so it hides.
            _uiScrollArrows.PreviousButton.gameObject.SetActive(_firstItemIndex > 0);
            _uiScrollArrows.NextButton.gameObject.SetActive(_firstItemIndex + MaxItems < _achievementItems.Count);
            if (OnScroll != null)
            {
                OnScroll(_currentPage, _pagesCount);
            }
        }
        
        public void OnScrollPrevious()
        {
            SoundManager.Instance.PlaySingle("ArrowClick");
            _sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
            _centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
        }
        
        /// <summary>
        /// Runs on each page turn reported by SharpScroll and shifts the first item index by one
        /// page. When the active node has no neighbour in that direction but the list has items
        /// past it, the container at the opposite end moves one grid cell beyond the near end. It
        /// is refilled for the next page out and rotated to the matching end of the pool. Example:
        /// with 7 achievements, Next moves the index from 0 to 2, and 4 &lt; 7, so the first
        /// container moves right and loads items 4 and 5.
        /// </summary>
        private void UpdatePool(SharpScroll.ScrollDirection direction)
        {
            AchievementWindowPageContainer firstContainer = _uiObjectsPool.GetFirst<AchievementWindowPageContainer>();
            AchievementWindowPageContainer lastContainer = _uiObjectsPool.GetLast<AchievementWindowPageContainer>();
            
            if (direction.Equals(SharpScroll.ScrollDirection.Previous))
            {
                _firstItemIndex -= MaxItems;
                bool hasFiveItem = _firstItemIndex - MaxItems >= 0;
                
                if (_sharpScroll.ActiveNode.Previous == null && hasFiveItem)
                {
                    Vector3 position = lastContainer.transform.localPosition;
                    position.x = firstContainer.transform.localPosition.x - 
                                 grid.GetComponent<UIGrid>().cellWidth;
                    lastContainer.transform.localPosition = position;	

                    for (var i = 0; i < lastContainer.AchievementWindowItems.Length; ++i)
                    {
                        int itemIndex = (_firstItemIndex - MaxItems) + i;
                        if (itemIndex < _achievementItems.Count)
                        {           
                            lastContainer.AchievementWindowItems[i].gameObject.SetActive(true);
                            lastContainer.AchievementWindowItems[i].Initialization(_achievementItems[itemIndex], TakeReward);
                        }
                    }

                    _uiObjectsPool.UpdateLastElement();
                    _sharpScroll.UpdatePages();
                }
                
                _currentPage--;
            }
            
            if (direction.Equals(SharpScroll.ScrollDirection.Next))
            {
                _firstItemIndex += MaxItems;
                bool hasFiveItem = _firstItemIndex + MaxItems < _achievementItems.Count;
                
                if (_sharpScroll.ActiveNode.Next == null && hasFiveItem)
                {
                    Vector3 position = firstContainer.transform.localPosition;
                    position.x = lastContainer.transform.localPosition.x + 
                                 grid.GetComponent<UIGrid>().cellWidth;
                    firstContainer.transform.localPosition = position;

                    for (var i = 0; i < firstContainer.AchievementWindowItems.Length; i++)
                    {
                        int itemIndex = (_firstItemIndex + MaxItems) + i;
                        if (itemIndex < _achievementItems.Count)
                        {
                            firstContainer.AchievementWindowItems[i].gameObject.SetActive(true);
                            firstContainer.AchievementWindowItems[i].Initialization(_achievementItems[itemIndex], TakeReward);                             
                        }
                        else
                        {
                            // Hidden so that a recycled container does not keep showing an item
                            // from an earlier page.
                            firstContainer.AchievementWindowItems[i].gameObject.SetActive(false);
                        }
                    }	
                    
                    _uiObjectsPool.UpdateFirstElement();
                    _sharpScroll.UpdatePages();
                }
                
                _currentPage++;		
            }
            
            UpdateUIArrows();
        }

        /// <summary>
        /// Nothing assigns this getter-only property, so it reads false.
        /// </summary>
        public bool IsThinDown { get; }

        public void HideSection() { }
	}
}
