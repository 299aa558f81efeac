/*
 * Builds a paged, horizontally scrolling friends panel after all units have loaded, and rebuilds
 * it each time the friends manager finishes reading friends from the server. Friend data is copied
 * into a sorted list, the grid's old children are destroyed, and a pool of containers is created.
 * Each container is then filled with consecutive friends, followed by blank slots. While
 * scrolling, the pool recycles containers: when the active scroll node has no neighbour in the
 * scroll direction, the container at the opposite end moves one cell width past the other end and
 * is refilled. _indexFirstFriendItem tracks the page position, and the arrow buttons are shown or
 * hidden from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendsPresenterNew : MonoBehaviour
{
	[SerializeField]
	private UIScrollView _gridScrollView;

	private SharpScroll _sharpScroll;

	public UINewPool _uiObjectsPool;

	[SerializeField]
	private UICenterOnChild _centerOnChild;

	/// <summary>
	/// Index into _neighbors of the first friend on the active page. It moves by 4 per scroll step
	/// and resets to 0 whenever the pool is refilled.
	/// </summary>
	private int _indexFirstFriendItem;

	[SerializeField]
	private UIScrollArrows _uiScrollArrows;

	public GameObject grid;

	private readonly List<NeighborData> _neighbors = new List<NeighborData>();

	/// <summary>
	/// Ensures that only the first OnAllUnitsLoad sets up the panel.
	/// </summary>
	private bool alreadyInit;

	private void Awake()
	{
		UnitPool.OnAllUnitsLoad += InitFriendsPanel;
	}

	private void OnDestroy()
	{
		UnitPool.OnAllUnitsLoad -= InitFriendsPanel;
	}

	private void InitFriendsPanel()
	{
		if (!alreadyInit)
		{
			// Removing before adding keeps exactly one server-read subscription, even if this ran
			// again.
			UnitPool.OnAllUnitsLoad -= InitFriendsPanel;
			FriendsManager.instance.ReadFriendsFromServerFinished -= onFbFriendsReadComplete;
			FriendsManager.instance.ReadFriendsFromServerFinished += onFbFriendsReadComplete;
			alreadyInit = true;
			// Runs once immediately so that friends already read are shown without waiting for the
			// next server read.
			onFbFriendsReadComplete();
		}
	}

	private void onFbFriendsReadComplete()
	{
		initFriendsData(FriendsManager.instance.inGameFacebookFriends);
		initScroll();
	}

	private void initFriendsData(Dictionary<string, InGameFriendData> comeNeighbors)
	{
		_neighbors.Clear();
		foreach (KeyValuePair<string, InGameFriendData> comeNeighbor in comeNeighbors)
		{
			NeighborData item = new NeighborData(comeNeighbor.Key, comeNeighbor.Value);
			_neighbors.Add(item);
		}
		// NeighborSort puts id "1" first and then orders the rest by level, highest first.
		if (_neighbors.Count > 1)
		{
			_neighbors.Sort(new NeighborSort());
		}
	}

	public void OnScrollNext()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		_sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
		// Centers the view on the node the scroll has just moved to, so the view stays aligned
		// with the scroll state.
		_centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
	}

	private void UpdateUIArrows()
	{
		_uiScrollArrows.PreviousButton.gameObject.SetActive(_indexFirstFriendItem > 0);
		// The +1 matches the one extra slot that InitializePool counts past the friends. For
		// example, with 5 friends: at index 0, 4 < 6 shows the arrow; at index 4, 8 < 6 hides it.
		_uiScrollArrows.NextButton.gameObject.SetActive(_indexFirstFriendItem + 4 < _neighbors.Count + 1);
	}

	public void OnScrollPrevious()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		_sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
		_centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
	}

	private void initScroll()
	{
		UIGrid component = grid.GetComponent<UIGrid>();
		// Iterates backwards because DestroyImmediate removes the child at once, so forward
		// indexing would skip children.
		for (int k = grid.transform.childCount - 1; k >= 0; k--)
		{
			Object.DestroyImmediate(grid.transform.GetChild(k).gameObject);
		}
		foreach (Transform item2 in component.transform)
		{
			Object.DestroyImmediate(item2.gameObject);
		}
		_uiObjectsPool.CreatePool<FriendsScrollContainer>(component.gameObject);
		_uiObjectsPool.SetExtremeObjects();
		_centerOnChild.Recenter();
		_sharpScroll = _gridScrollView.GetComponent<SharpScroll>();
		if (_sharpScroll != null)
		{
			_sharpScroll.InitializeScroll();
			// Unsubscribing first stops repeated initScroll calls from stacking UpdatePool
			// handlers; the drag tooltip handler below uses the same pattern.
			_sharpScroll.OnScrollAction -= UpdatePool;
			_sharpScroll.OnScrollAction += UpdatePool;
		}
		_gridScrollView.onDragStarted -= ToolTipManager.instance.HideToolTip;
		_gridScrollView.onDragStarted += ToolTipManager.instance.HideToolTip;
		DrawFriendItemsGrid();
		FriendsScrollContainer last = _uiObjectsPool.GetLast<FriendsScrollContainer>();
	}

	private void DrawFriendItemsGrid()
	{
		ShowFriendItemsGrid();
		UIGrid component = grid.GetComponent<UIGrid>();
		InitializePool();
		component.Reposition();
		_gridScrollView.ResetPosition();
	}

	/// <summary>
	/// Fills the pool in order and resets the page index. Containers are activated only while the
	/// slot counter is below the friend count plus one, and the rest are deactivated.
	/// </summary>
	private void InitializePool()
	{
		UIGrid component = grid.GetComponent<UIGrid>();
		_indexFirstFriendItem = 0;
		int num = 0;
		_uiObjectsPool.ResetElementsOrder();
		for (int i = 0; i < _uiObjectsPool.Count; i++)
		{
			FriendsScrollContainer friendsScrollContainer = _uiObjectsPool[i] as FriendsScrollContainer;
			// For example, with 5 friends and 4 items per container: container 0 takes friends
			// 0–3; container 1 takes friend 4 and three blanks (num 5–7); container 2 starts at
			// num 8 ≥ 6 and is hidden.
			if (num >= _neighbors.Count + 1)
			{
				NGUITools.SetActive(friendsScrollContainer.gameObject, isActive: false);
				continue;
			}
			NGUITools.SetActive(friendsScrollContainer.gameObject, isActive: true);
			for (int j = 0; j < friendsScrollContainer.FriendsItems.Length; j++)
			{
				if (num < _neighbors.Count)
				{
					friendsScrollContainer.FriendsItems[j].gameObject.SetActive(value: true);
					friendsScrollContainer.FriendsItems[j].Initialization(_neighbors[num].Id, _neighbors[num].Data);
				}
				else
				{
					// Slots past the last friend are reset to blank but stay inside an active
					// container.
					friendsScrollContainer.FriendsItems[j].ResetToBlank();
				}
				num++;
			}
		}
		_sharpScroll.UpdatePages();
		_sharpScroll.SetToDefault(-1);
		component.Reposition();
		UpdateUIArrows();
	}

	private void ShowFriendItemsGrid()
	{
		if (!grid.activeInHierarchy)
		{
			NGUITools.SetActive(grid, isActive: true);
		}
	}

	/// <summary>
	/// Called by SharpScroll after each scroll. The page index moves first, and a container is
	/// recycled only when the active node is at the end of the pool and more friends lie beyond.
	/// </summary>
	public void UpdatePool(SharpScroll.ScrollDirection direction)
	{
		FriendsScrollContainer first = _uiObjectsPool.GetFirst<FriendsScrollContainer>();
		FriendsScrollContainer last = _uiObjectsPool.GetLast<FriendsScrollContainer>();
		if (direction.Equals(SharpScroll.ScrollDirection.Previous))
		{
			_indexFirstFriendItem -= 4;
			// For example, going from index 8 back to 4 gives 4 − 4 = 0 ≥ 0, so the last container
			// moves before the first and is refilled starting at friend 0.
			bool flag = _indexFirstFriendItem - 4 >= 0;
			if (_sharpScroll.ActiveNode.Previous == null && flag)
			{
				Vector3 localPosition = last.transform.localPosition;
				localPosition.x = first.transform.localPosition.x - grid.GetComponent<UIGrid>().cellWidth;
				last.transform.localPosition = localPosition;
				for (int i = 0; i < last.FriendsItems.Length; i++)
				{
					int num = _indexFirstFriendItem - 4 + i;
					if (num < _neighbors.Count)
					{
						last.FriendsItems[i].gameObject.SetActive(value: true);
						last.FriendsItems[i].Initialization(_neighbors[num].Id, _neighbors[num].Data);
					}
					else
					{
						last.FriendsItems[i].ResetToBlank();
					}
				}
				_uiObjectsPool.UpdateLastElement();
				_sharpScroll.UpdatePages();
			}
		}
		if (direction.Equals(SharpScroll.ScrollDirection.Next))
		{
			_indexFirstFriendItem += 4;
			// For example, with 10 friends, going from 0 to 4 gives 8 < 10. The first container
			// then moves after the last and holds friends 8 and 9, and the remaining slots are
			// blank.
			bool flag2 = _indexFirstFriendItem + 4 < _neighbors.Count;
			if (_sharpScroll.ActiveNode.Next == null && flag2)
			{
				Vector3 localPosition2 = first.transform.localPosition;
				localPosition2.x = last.transform.localPosition.x + grid.GetComponent<UIGrid>().cellWidth;
				first.transform.localPosition = localPosition2;
				for (int j = 0; j < first.FriendsItems.Length; j++)
				{
					int num2 = _indexFirstFriendItem + 4 + j;
					if (num2 < _neighbors.Count)
					{
						first.FriendsItems[j].gameObject.SetActive(value: true);
						first.FriendsItems[j].Initialization(_neighbors[num2].Id, _neighbors[num2].Data);
					}
					else
					{
						first.FriendsItems[j].ResetToBlank();
					}
				}
				// The recycled container must be registered as the new last element before the
				// pages are recomputed.
				_uiObjectsPool.UpdateFirstElement();
				_sharpScroll.UpdatePages();
			}
		}
		UpdateUIArrows();
	}

	/// <summary>
	/// Opens the friends interface through InterfaceManager.
	/// </summary>
	public static void OnHelp()
	{
		InterfaceManager.instance.OpenFriends();
	}
}
