/*
 * Builds a paged list of in-game Facebook friends, eight per page, with numbered page buttons and
 * next/previous arrows, and sends one app request to every listed friend. Initialization filters
 * the friend dictionary, creates one container per page under grid plus a page button for each
 * page after the first, and pads the last page with empty items. openPage, currentPageButton,
 * allButtons and containersTransform are shared by the arrow handlers, ScrollTo and
 * UpdatePageNumber, which keep the highlighted button and the arrows in step with the page shown.
 * OpenWindow must run first, since it calls Initialization, and CloseWindow empties the lists for
 * the next open.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class CallFriendsWindow : Window {

	/* Container for all friend containers */
	public GameObject friendContainer;
	/* Prefab friend item */
	public GameObject friendItem;
	/* Prefab for page buttons */
	public GameObject pageButtonPrefab;
	
	/* Grid for page buttons */
	public GameObject pageButtonGrid;
	/* Central container on screen */
	public UICenterOnChild center;

	public GameObject nextButton;
	public GameObject prevButton;

	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel buttonLabel;

	public SharpScroll sharpScroll;

	public int openPage;
	public PaginatorScroll paginatorScr;

	/// <summary>
	/// Width of one page in local units; UpdatePageNumber divides the scroll position by it to get
	/// the page index.
	/// </summary>
	private float containerStepX = 560f;

	/// <summary>
	/// Button currently highlighted; it is null until Initialization sets it, and UpdateButtonColor
	/// does nothing while it is null.
	/// </summary>
	private GameObject currentPageButton;
	/// <summary>
	/// Page buttons in page order, so index i is the button of page i; index 0 is the
	/// pageButtonPrefab object itself.
	/// </summary>
	private List<GameObject> allButtons;

	private List<Transform> containersTransform;
	/* Count of friend containers */
	private int containersCount;

	/// <summary>
	/// Keys of every friend placed on a page, in page order; CallAllFriendCorroutine sends the
	/// request to this whole list.
	/// </summary>
	private List<string> friendsIds;

	private List<GameObject> emptyFriends;
	/// <summary>
	/// Count of items placed in the container being filled; after the build loop it holds the count
	/// on the last page and drives the padding.
	/// </summary>
	private int fullPrefs;

	public GameObject leftPagArrow;
	public GameObject rightPagArrow;

	private string fbRequestTitle;
	private string fbRequestMessage;

	/// <summary>
	/// True until InitScroll has run once; later openings refresh the existing scroll instead of
	/// initializing it again.
	/// </summary>
	private bool firstTime = true;

	/*
	 * Initialize window
	 */
	public void Initialization(string text, string title, string message) {
		friendsIds = new List<string>();

		Dictionary<string, InGameFriendData> _inGameFriendsData = new Dictionary<string, InGameFriendData>();

		foreach (KeyValuePair<string, InGameFriendData> pair in FriendsManager.instance.inGameFacebookFriends) {
			// Only entries that pass this filter get a slot, so they alone count toward
			// containersCount.
			if (!string.IsNullOrEmpty(pair.Value.uid) && !pair.Value.uid.Equals("1")) {
				_inGameFriendsData.Add(pair.Key, pair.Value);
			}
		}

		emptyFriends = new List<GameObject>();

		//запас по высоте вынесен, компенсируем его назад
		grid.transform.parent.gameObject.transform.localPosition = new Vector3(0, -162, 0);
		grid.GetComponentInParent<UIPanel>().clipOffset = new Vector2(0, 0);
		grid.GetComponent<UIGrid>().Reposition();
		
		allButtons = new List<GameObject>();
		containersTransform = new List<Transform>();

		openPage = 0;

		titleLabel.text = Lang.localeDictionary["flash:1382952380197"];
		buttonLabel.text = Lang.localeDictionary["flash:1395846352679"];
		descriptionLabel.text = text;

		fbRequestTitle = title;
		fbRequestMessage = message;
		
		/* Initialize button page for first container */
		allButtons.Add(pageButtonPrefab);

		int inGameFriendsCount = _inGameFriendsData.Count; //number of friends

		IEnumerator<string> dataIterator = _inGameFriendsData.Keys.GetEnumerator();

		/* Counting container count */
		if (inGameFriendsCount != 0) {
			// Page count is the ceiling of friends / 8: 17 friends gives 17 / 8 = 2 and the
			// remainder 1 adds a third page, 16 gives exactly 2, and with no friends one empty
			// page is still built.
			containersCount = inGameFriendsCount / 8;
		}
		if (inGameFriendsCount % 8 > 0) {
			containersCount++;
		} else if (inGameFriendsCount == 0) {
			containersCount = 1;
		}
		GameObject container = null;

		// friends_pointer runs across all pages so each friend is placed once, while j caps every
		// page at eight slots.
		for (int i = 0, friends_pointer = 0; i < containersCount; i++) {
			container = NGUITools.AddChild(grid, friendContainer);

			containersTransform.Add(container.transform);
			
			objectsToClear.Add(container);
			/* Initialize page button for current container */

			if (i > 0) {
				// Page 1 uses the existing pageButtonPrefab; each later page gets a copy named and
				// labelled with its 1-based number, drawn white at half scale as unselected.
				GameObject pageButton = NGUITools.AddChild (pageButtonGrid, pageButtonPrefab);
				pageButton.name = (i + 1).ToString ();
				pageButton.GetComponentInChildren<UILabel> ().text = (i + 1).ToString ();
				pageButton.GetComponentInChildren<UISprite> ().color = new Color32 (255, 255, 255, 255);
				pageButton.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(0.5f, 0.5f, 1);
				objectsToClear.Add(pageButton);
				allButtons.Add(pageButton);
			}
			int cnt = inGameFriendsCount;
			fullPrefs = 0;
			for (int j = 0; j < 8 && friends_pointer < inGameFriendsCount; j++, friends_pointer++) { //iterating over the people
				if (fullPrefs < cnt) {
					// The enumerator advances once per slot, so friends appear in the dictionary's
					// enumeration order.
					dataIterator.MoveNext ();
					string currentKey = dataIterator.Current;
				    // A key of "1" gets no item, but the slot counter and the enumerator still
				    // advance.
				    if (currentKey == "1") continue;
					GameObject go = NGUITools.AddChild (container, friendItem);
					friendsIds.Add(currentKey);
					go.GetComponent<CallFriendItem> ().Initialization (currentKey, _inGameFriendsData[currentKey], fbRequestTitle, fbRequestMessage);
					fullPrefs++;
				}
			}
			container.GetComponent<UIGrid>().Reposition();
		}

		// Fills the last page up to eight with unset friendItem copies; 17 friends leave one item
		// there and add seven empty ones, 16 friends add none.
		while (fullPrefs < 8) {
			GameObject go = NGUITools.AddChild (container, friendItem);
			emptyFriends.Add(go);
			fullPrefs++;
		}

		// Page 1 starts selected, with the same tint and 0.6 scale that UpdateButtonColor gives a
		// selected button.
		currentPageButton = pageButtonPrefab;
		pageButtonGrid.GetComponent<UIGrid>().Reposition();
		pageButtonPrefab.GetComponentInChildren<UISprite> ().color = new Color32 (183, 163, 123, 255);
		pageButtonPrefab.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(0.6f, 0.6f, 1);

		grid.GetComponent<UIGrid>().Reposition();
		// A single page has nothing to scroll to, so dragging is switched off.
		if (containersTransform.Count == 1) {
			grid.GetComponentInParent<UIScrollView>().enabled = false;
		} else {
			grid.GetComponentInParent<UIScrollView>().enabled = true;
		}

		if (firstTime) {
			// On first open the scroll setup is delayed by 0.01 seconds through InitScroll; later
			// openings refresh the pages and reset the position at once.
			InvokeProxy.Invoke(this, InitScroll, 0.01f);
		} else {
			sharpScroll.UpdatePages();
			sharpScroll.SetToDefault();
		}

		paginatorScr.Initialization (allButtons);

		if (containersCount == 1) {
			NGUITools.SetActive(nextButton, false);
			NGUITools.SetActive(prevButton, false);
		}
	}

	/// <summary>
	/// Clears firstTime first so every later Initialization takes the direct refresh path.
	/// </summary>
	private void InitScroll() {
		firstTime = false;
		sharpScroll.InitializeScroll();
		sharpScroll.UpdatePages();
		sharpScroll.SetToDefault();
	}

	/*
	 * Next step button in call friends window
	 */
	public void ScrollNextStep () {
		SoundManager.Instance.PlaySingle("ArrowClick");
		// Moves only when a next page exists; the next arrow hides on the last page, and a single
		// page hides both arrows.
		if (openPage + 1 < containersTransform.Count) {
			ScrollTo (openPage + 1);
		}
		NGUITools.SetActive(prevButton, true);
		if(openPage == containersTransform.Count - 1)
		{
			NGUITools.SetActive(nextButton, false);
		}

		if (containersCount == 1) {
			NGUITools.SetActive(nextButton, false);
			NGUITools.SetActive(prevButton, false);
		}

	}

	/*
	 * Previous step button in call friends window
	 */
	public void ScrollPrevStep () {
		SoundManager.Instance.PlaySingle("ArrowClick");
		// Mirror of ScrollNextStep: the next arrow reappears and the previous arrow hides once
		// page 0 is reached.
		if (openPage - 1 >= 0) {
			ScrollTo (openPage - 1);
		}
		NGUITools.SetActive(nextButton, true);
		if(openPage == 0)
		{
			NGUITools.SetActive(prevButton, false);
		}
		
		if (containersCount == 1) {
			NGUITools.SetActive(nextButton, false);
			NGUITools.SetActive(prevButton, false);
		}
	}

	/*
	 * Scroll to existing page
	 */

	public void ScrollTo(int pageNumber) {
		// openPage and the highlight change before centering; the caller must pass an index within
		// containersTransform.
		openPage = pageNumber;

		UpdateButtonColor(openPage);
		
		center.CenterOn(containersTransform[openPage]);
	}

	/*
	 * Update page number after scroll
	 */
	public void UpdatePageNumber (float containerXPosition) {
		// The cast truncates toward zero before Abs, so -1120 gives page 2 and -1400 (-2.5) also
		// gives page 2.
		openPage = Mathf.Abs((int)(containerXPosition/ containerStepX));

		UpdateButtonColor(openPage);

		// The first page hides the previous arrow, the last hides the next arrow, middle pages
		// show both, and one page overrides this to hide both.
		if (openPage == 0) {
			NGUITools.SetActive(prevButton, false);
			NGUITools.SetActive(nextButton, true);
		} else if (openPage == containersTransform.Count - 1) {
			NGUITools.SetActive(prevButton, true);
			NGUITools.SetActive(nextButton, false);
		} else {
			NGUITools.SetActive(prevButton, true);
			NGUITools.SetActive(nextButton, true);
		}

		if (containersCount == 1) {
			NGUITools.SetActive(nextButton, false);
			NGUITools.SetActive(prevButton, false);
		}
	}

	private void UpdateButtonColor(int currentButton) {
		if (currentPageButton == null) {
			return;
		}
		// The old button goes back to the white, 0.5 look before the button at currentButton gets
		// the tint and 0.6 scale.
		currentPageButton.GetComponentInChildren<UISprite> ().color = new Color32 (255, 255, 255, 255);
		currentPageButton.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(0.5f, 0.5f, 1);
		currentPageButton = allButtons [currentButton];
		currentPageButton.GetComponentInChildren<UISprite> ().color = new Color32 (183, 163, 123, 255);
		currentPageButton.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(0.6f, 0.6f, 1);
		// The paginator gets the page number parsed from the button's name; the added buttons
		// carry the 1-based number set in Initialization.
		paginatorScr.UpdateButtonScroll (int.Parse(currentPageButton.name));
	}

	public void CallAllFriends() {
		SoundManager.Instance.PlaySingle("Click");
		// The coroutine is started by its name string, which must match the method name
		// CallAllFriendCorroutine exactly.
		StartCoroutine("CallAllFriendCorroutine");
	}

	private IEnumerator CallAllFriendCorroutine() {
		// One request covers all friendsIds with the title and message stored at Initialization,
		// and the coroutine ends right after issuing it.
		FacebookManager.instance.FacebookAppRequest(fbRequestMessage, friendsIds, null, null, null, string.Empty, fbRequestTitle);
		yield break;
	}

	/*
	 * Open call friends window
	 */
	public override void OpenWindow(int id, Hashtable contentParams = null) {
		base.OpenWindow(id);

		// Анимация открытия окошка
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));

		// contentParams must carry "text", "title" and "message" entries; a value that is not a
		// string arrives as null.
		Initialization(contentParams["text"] as String, contentParams["title"] as String, contentParams["message"] as String);
	}

	/*
	 * Close call friends window
	 */
	public override void CloseWindow(bool CascadeClose = false) {
		base.CloseWindow(CascadeClose);
		// Lists are emptied so the next Initialization starts fresh; the containers and page
		// buttons were also added to objectsToClear during Initialization.
		allButtons.Clear ();
		containersTransform.Clear ();
		emptyFriends.Clear();
		ClearObjects();
		// Restores full scale if the window closes before the opening ScaleFrom finishes, since
		// ScaleFrom animates toward whatever scale the object has at the next open.
		if (transform.localScale.x < 1) {
			transform.localScale = Vector3.one;
		}
	}
}
