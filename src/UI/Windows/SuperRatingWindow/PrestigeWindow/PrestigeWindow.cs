/*
 * Shows a paged leaderboard with two tabs, each cast to a PrestigeTab value such as CommonTop or
 * FriendTop, inside an NGUI scroll view. Opening the window builds the tabs once. Then, only if
 * the player is logged in to Facebook, it selects a tab. Selecting a tab loads that tab's data
 * into a ranked list and rebuilds the scroll. The scroll reuses a pool of page containers: each
 * page holds up to five ranked rows plus a last row for the local player, and when there is no
 * built page beyond the active one, the container on the far side is moved over and refilled. Row
 * buttons report a rank to TravelToPlayer, which uses it to find the same row in _data.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SuperBank;
using UnityEngine;

namespace UI.Windows.SuperRatingWindow.PrestigeWindow
{
    public class PrestigeWindow : Window, IBankSection
    {
        #region VARIABLES
        #region fields scroll
        [Header("Scroll")]
        private const int MaxItemsOnPage = 6;
        
        [SerializeField] private UIGrid _mainGrid;
        [SerializeField] private UINewPool _uiObjectsPool;
        [SerializeField] private UICenterOnChild _centerOnChild;
        [SerializeField] private UIScrollView _gridScrollView;
        [SerializeField] private UIScrollArrows _uiScrollArrows;
        private SharpScroll _sharpScroll;
        /// <summary>
        /// Zero-based index into _prestigeItems of the first ranked row on the page being shown; it
        /// moves in steps of MaxItems and drives which arrows are visible.
        /// </summary>
        private int _firstItemIndex;
        /// <summary>
        /// One-based page number, reported through OnScroll together with _pageCount.
        /// </summary>
        private int _currentPage = 0;
        private int _pageCount = 0;
        
        /// <summary>
        /// Ranked rows per page, used for all paging math; it is one less than MaxItemsOnPage
        /// because the last slot holds the local player.
        /// </summary>
        private const int MaxItems = 5;
        private const int MAX_RANKS = 100;

        /// <summary>
        /// Raised with (current page, page count) after data loads and after each scroll.
        /// </summary>
        public event Action<int, int> OnScroll;
        #endregion

        #region fields tabs
        [Header("Tab")] 
        private const int TabCount = 2;

        [SerializeField] private GameObject tabGrid;
        [SerializeField] private GameObject tabPrefab;
        private List<PrestigeWindowTab> _tabs;
        /// <summary>
        /// Tab whose data is shown; it comes from the startTab parameter on open and is replaced
        /// whenever a tab is selected.
        /// </summary>
        private PrestigeTab _startTab;
        #endregion

        #region fields items
        [Header("Item")]
        [SerializeField] private GameObject itemPrefab;
        [SerializeField] private GameObject myItemPrefab;
        private List<PrestigePlayerData> _prestigeItems;
        /// <summary>
        /// Raw entries keyed by zero-based position. GenerateCorrectList reads keys 0 to Count-1
        /// and TravelToPlayer looks up rank-1, so the keys must run contiguously from zero.
        /// </summary>
        private Dictionary<int, PrestigePlayerData> _data;
        #endregion
        #endregion
        
        #region METHODS
        public override void OpenWindow(int id, Hashtable contentParams = null)
        {
            base.OpenWindow(id, contentParams);
            _startTab = PrestigeTab.CommonTop;
            _currentPage = 1;
            
            // A startTab entry must hold a PrestigeTab value, since it is cast directly; without
            // it the CommonTop tab is used.
            if (contentParams!=null)
            {
                if (contentParams.ContainsKey("startTab"))
                {
                    _startTab = (PrestigeTab) contentParams["startTab"];
                }
            }

            // Tabs are built before the login check, so the tab row exists even when opening stops
            // early.
            InitializationTabs();
            
            // Without a Facebook login no data is loaded, and the queue is cleared so the login
            // notice is shown next.
            if (!FacebookManager.IsLoggedToFB)
            {
                WindowManager.instance.ClearQueue();
                WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High);
                return;
            }
            
            SetCurrentTab((int) _startTab);
        }

        private void UpdateData()
        {
            _data = PrestigeManager.GetData(_startTab);
            _prestigeItems = GenerateCorrectList();
            // Pages are counted by five ranked rows, rounding up: 12 rows gives ceil(2.4) = 3
            // pages, and an empty list gives 0.
            _pageCount = Mathf.CeilToInt(_prestigeItems.Count / (float) MaxItems);
            if (OnScroll != null)
                OnScroll(_currentPage, _pageCount);
        }
        
        #region tabs methods
        private void InitializationTabs()
        {
            // Tabs are created only on the first open; later opens reuse them.
            if (_tabs!=null)
                return;
            
            _tabs = new List<PrestigeWindowTab>();
            
            for (int i = 0; i < TabCount; i++)
            {
                var prestigeTab = NGUITools.AddChild(tabGrid, tabPrefab).GetComponent<PrestigeWindowTab>();
                // Each tab reports clicks to SetCurrentTab with andUpdate true, so clicking a tab
                // reloads its data.
                prestigeTab.Initialization(i, SetCurrentTab);
                _tabs.Add(prestigeTab);
            }
            
            GridReposition(tabGrid);
        }

        /// <summary>
        /// Highlights tab tabId, which is also its PrestigeTab value. When andUpdate is set, it
        /// makes that tab current, resets to page one and rebuilds data and then scroll, in that
        /// order because UpdateScroll reads _prestigeItems.
        /// </summary>
        private void SetCurrentTab(int tabId, bool andUpdate = true)
        {
            foreach (var tab in _tabs)
            {
                tab.ActiveTab(false);
            }
           
            _tabs[tabId].ActiveTab(true);
            if (andUpdate)
            {
                _startTab = (PrestigeTab)tabId;
                _currentPage = 1;
                UpdateData();
                UpdateScroll();
            }
        }
        /// <summary>
        /// rank is one-based, as assigned in GenerateCorrectList, so the matching entry is
        /// _data[rank-1].
        /// </summary>
        private void TravelToPlayer(int rank)
        {
            if (!FacebookManager.IsLoggedToFB)
            {
                WindowManager.instance.ClearQueue();
                WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High, null);
                return;
            }
            
            // Rows with no id cannot be visited; only an error is logged.
            if (!string.IsNullOrEmpty(_data[rank-1].Id))
            {
                WindowManager.instance.AddWindowToQueue(WindowUtility.waitToLoadWindow, WindowPriority.OverOtherWindows);
                // When a friend's world is already being viewed, its friend data is cleared before
                // the new request.
                if (WorldManager.instance.IsFriendWorld)
                {
                    FriendData.instance.ClearFriendData();
                }
                TravelManager.instance.LoadFriendDataWebRequest(_data[rank-1].Id, _data[rank-1].Fk, SocialNetworking.DecodingPhotoLink(_data[rank-1].PhotoLink), _data[rank-1].Name);
            }
            else
            {
                Debug.LogError("uid is null. Cann't travel to friend");
            }
        }
        #endregion
        
        #region scroll methods
        
        /// <summary>
        /// Rebuilds the scroll from scratch: old pages are destroyed and the pool recreates its
        /// containers. Handlers are removed before being added, so repeated rebuilds do not
        /// register them twice.
        /// </summary>
        private void UpdateScroll()
        {
            if (_mainGrid.transform.childCount > 0)
            {
                NGUITools.DestroyChildren(_mainGrid.transform);
            }

            _uiObjectsPool.CreatePool<PrestigeWindowPageContainer>(_mainGrid.gameObject);
            _uiObjectsPool.SetExtremeObjects();
            _centerOnChild.Recenter();
            
            _sharpScroll = _gridScrollView.GetComponent<SharpScroll>();
            if (_sharpScroll!=null)
            {
                _sharpScroll.InitializeScroll();
                _sharpScroll.OnScrollAction -= UpdatePool;
                _sharpScroll.OnScrollAction += UpdatePool;
            }

            _gridScrollView.onDragStarted -= ToolTipManager.instance.HideToolTip;
            _gridScrollView.onDragStarted += ToolTipManager.instance.HideToolTip;
            
            // Enables the UIGrid of every page container through the base GridReposition helper.
            for (int i = 0; i < _mainGrid.GetChildList().Count; i++)
            {
                GridReposition(_mainGrid.GetChild(i).gameObject);
            }

            DrawItemsGrid();
        }

        /// <summary>
        /// Shows the grid if it is hidden, fills the pages, then lays them out and returns the
        /// scroll view to its start position.
        /// </summary>
        private void DrawItemsGrid()
        {
            ShowItemsGrid();
            InitializePool();
            _mainGrid.Reposition();
            _gridScrollView.ResetPosition();
            _centerOnChild.enabled = false;
            _centerOnChild.enabled = true;
        }
        
        private void ShowItemsGrid()
        {
            if (_mainGrid.gameObject.activeInHierarchy)
                return;

            NGUITools.SetActive(_mainGrid.gameObject, true);
        }

        /// <summary>
        /// Fills the pooled page containers in order from _prestigeItems, using playerCount as a
        /// running index shared across pages. A container whose page would start past the end of
        /// the list is hidden. Each visible page gets its slots built fresh and ends with a row for
        /// the local player.
        /// </summary>
        private void InitializePool()
        {
            var playerCount = 0;

            _firstItemIndex = 0;
            _uiObjectsPool.ResetElementsOrder();
            for (int pageInd = 0; pageInd < _uiObjectsPool.Count; pageInd++)
            {
                var newContainer = _uiObjectsPool[pageInd] as PrestigeWindowPageContainer;

                if (newContainer==null)
                {
                    Debug.LogError("InitializeScrollPool. newContainer = null");
                    return;
                }

                if (playerCount >= _prestigeItems.Count)
                {
                    NGUITools.SetActive(newContainer.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(newContainer.gameObject, true);

                    //if the player didn't have friends, there would be that items count
                    var itemCount = _prestigeItems.Count >= MaxItemsOnPage ? MaxItemsOnPage : (_prestigeItems.Count) + 1;
                    // Slots are min(count, 5) + 1: with 3 players a page gets 4 slots (3 ranked
                    // rows and the local row); with 5 or more it gets 6.
                    newContainer.PageItems = new PrestigeWindowItem[itemCount];

                    for (int itemInd = 0; itemInd < itemCount; itemInd++)
                    {
                        // Only the final slot uses myItemPrefab, the local player's row.
                        var prefab = itemInd < itemCount - 1 ? itemPrefab : myItemPrefab;
                        var newItem = NGUITools.AddChild(newContainer.gameObject, prefab).GetComponent<PrestigeWindowItem>();

                        newItem.gameObject.name += itemInd;

                        newContainer.PageItems[itemInd] = newItem;
                    }

                    // playerCount advances once per ranked slot, so the next container continues
                    // where this one stopped.
                    for (int itemInd = 0; itemInd < newContainer.PageItems.Length - 1; itemInd++)
                    {
                        NGUITools.SetActive(newContainer.PageItems[itemInd].gameObject, playerCount < _prestigeItems.Count);

                        if (playerCount < _prestigeItems.Count)
                        {
                            newContainer.PageItems[itemInd].Initialization(_prestigeItems[playerCount], TravelToPlayer);
                        }

                        playerCount++;
                    }
                    
                    var correctData = PrestigeManager.GetCorrectPlayerData();
                    
                    // On the friends tab the local row shows the friend-list rank recorded by
                    // GenerateCorrectList instead of the rank from GetCorrectPlayerData.
                    if(_startTab == PrestigeTab.FriendTop)
                    {
                        correctData.Rank = PrestigeManager.instance.MyFriendRank;
                    }            
                    
                    newContainer.PageItems[newContainer.PageItems.Length-1].Initialization(correctData, TravelToPlayer);
                }
            }

            _sharpScroll.UpdatePages();
            _sharpScroll.SetToDefault();

            _mainGrid.Reposition();
            
            UpdateUIArrows();
        }

        public void OnScrollNext()
        {
            SoundManager.Instance.PlaySingle("ArrowClick");
            _sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
            _centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
        }

        /// <summary>
        /// Previous shows when any rows lie before the current page. Next shows while rows remain
        /// past the current five: with 12 rows, index 5 shows next (10 &lt; 12) and index 10 hides
        /// it.
        /// </summary>
        private void UpdateUIArrows()
        {
            _uiScrollArrows.PreviousButton.gameObject.SetActive(_firstItemIndex > 0);
            _uiScrollArrows.NextButton.gameObject.SetActive(_firstItemIndex+5 < _prestigeItems.Count);
            if (OnScroll != null)
                OnScroll(_currentPage, _pageCount);
        }

        public void OnScrollPrevious()
        {
            SoundManager.Instance.PlaySingle("ArrowClick");
            _sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
            _centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
        }

        /// <summary>
        /// Subscribed to SharpScroll.OnScrollAction in UpdateScroll. Next adds five to
        /// _firstItemIndex. If SharpScroll has no node after the active one and rows exist beyond
        /// the next five, the leftmost container is moved one cell right of the rightmost and
        /// refilled with rows from _firstItemIndex + 5. Previous mirrors this, moving the rightmost
        /// container to the left and filling from _firstItemIndex - 5.
        /// </summary>
        public void UpdatePool(SharpScroll.ScrollDirection direction)
        {
            var first = _uiObjectsPool.GetFirst<PrestigeWindowPageContainer>();
            var last = _uiObjectsPool.GetLast<PrestigeWindowPageContainer>();
            
            Vector3 pos = default(Vector3);
            
            if (direction.Equals(SharpScroll.ScrollDirection.Previous))
            {
                _firstItemIndex -= MaxItems;
                var canUpdate = (_firstItemIndex - MaxItems) >= 0;
                
                if (_sharpScroll.ActiveNode.Previous == null && canUpdate)
                {
                    pos = last.transform.localPosition;
                    pos.x = first.transform.localPosition.x - _mainGrid.cellWidth;
                    last.transform.localPosition = pos;

                    // Rows past the list end are hidden; the last slot, the local player's row, is
                    // left unchanged.
                    for (int itemInd = 0; itemInd < last.PageItems.Length - 1; itemInd++)
                    {
                        var itemCount = _firstItemIndex - MaxItems + itemInd;
                        NGUITools.SetActive(last.PageItems[itemInd].gameObject, itemCount < _prestigeItems.Count);
                        
                        if(itemCount < _prestigeItems.Count)
                        {
                            last.PageItems[itemInd].Initialization(_prestigeItems[itemCount], TravelToPlayer);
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
                // With 22 rows, moving to index 5 checks 10 < 22; if no node follows the active
                // one, the recycled container is filled with rows 10 to 14.
                var canUpdate = (_firstItemIndex + MaxItems) < _prestigeItems.Count;
                
                if (_sharpScroll.ActiveNode.Next == null && canUpdate)
                {
                    pos = first.transform.localPosition;
                    pos.x = last.transform.localPosition.x + _mainGrid.cellWidth;
                    first.transform.localPosition = pos;

                    for (int itemInd = 0; itemInd < first.PageItems.Length - 1; itemInd++)
                    {
                        var itemCount = _firstItemIndex + MaxItems + itemInd;
                        NGUITools.SetActive(first.PageItems[itemInd].gameObject, itemCount < _prestigeItems.Count);

                        if(itemCount < _prestigeItems.Count)
                        {
                            first.PageItems[itemInd].Initialization(_prestigeItems[itemCount], TravelToPlayer);
                        }
                    }

                    _uiObjectsPool.UpdateFirstElement();

                    _sharpScroll.UpdatePages();
                }

                _currentPage ++;
            }

            UpdateUIArrows();
        }

        /// <summary>
        /// Builds the ranked list from _data in key order 0 to Count-1. The local player's entry is
        /// replaced with fresh data from PrestigeManager, which is also written back into _data.
        /// Ranks are numbered from one, and on the friends tab the local player's position is
        /// stored as MyFriendRank. A null or empty _data gives an empty list.
        /// </summary>
        private List<PrestigePlayerData> GenerateCorrectList()
        {
            var prestigeList = new List<PrestigePlayerData>();
            if (_data!=null && _data.Count > 0)
            {
                for (int dataInd = 0; dataInd < _data.Count; dataInd++)
                {
                    if (_data[dataInd].Id == User.instance.userID)
                    {
                        _data[dataInd] = PrestigeManager.GetCorrectPlayerData();
                    }
                    prestigeList.Add(_data[dataInd]);
                }
            }
            
            for (int i = 0; i < prestigeList.Count; i++)
            {
                if (_startTab == PrestigeTab.FriendTop)
                {
                    if (prestigeList[i].Id == User.instance.userID)
                    {
                        PrestigeManager.instance.MyFriendRank = i + 1;
                    }
                }

                prestigeList[i].Rank = i + 1;
            }

            return prestigeList;
        }
        #endregion
        #endregion
        
        public void HideSection()
        {
            return;
        }

        public bool IsThinDown
        {
            get
            {
                return false;
            }
        }
    }
}
