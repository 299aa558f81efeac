/*
 * Lets the player choose which saved game to keep. OpenWindow passes the "data" JSON to
 * Initialization, which adds one item for the current local state and one per remote save, then
 * sets the background size and scroll arrows by item count. Sync reads choosedItemId: "current"
 * keeps the current game, any other key loads that save, and then the window closes. Closing with
 * the X always keeps the current game.
 */
using UnityEngine;
using System.Collections;

public class GameSyncWindow : Window
{
	public UILabel titleLabel;
	public UILabel okButton;

	public GameObject syncItem;
	public UISprite backSprite;
	/// <summary>
	/// Holds the chosen save's JSON key, or "current" for the local state; when it is null, Sync
	/// does nothing.
	/// </summary>
	public string choosedItemId;

	public GameObject leftArrow;
	public GameObject rightArrow;

	UIScrollView scroll;
	UIGrid uiGrid;

	/// <summary>
	/// Number of items added in Initialization, the current state included; it decides scrolling,
	/// the arrows and the background width.
	/// </summary>
	int itemsCount;

	void Awake ()
	{
		titleLabel.text = Lang.localeDictionary["flash:1382952379797"];
		okButton.text = Lang.localeDictionary["flash:1382952380298"];

		scroll = grid.GetComponentInParent<UIScrollView> ();
		uiGrid = grid.GetComponent<UIGrid> ();
	}

	void Initialization (LitJson.JsonData syncData)
	{
		itemsCount = 0;

		int currentLevel = User.instance.userLevel;
		int currentBuilder = Stock.instance.GetMaterialCount (MaterialsID.BUILD);
		int currentMoney = Stock.instance.GetMaterialCount (MaterialsID.MONEY);
		int currentCrystal = Stock.instance.GetMaterialCount (MaterialsID.CRYSTAL);


		// The first item shows live level, builder, money and crystal counts from User and Stock,
		// with lastvisit 0 and the id "current".
		GameObject new_item = NGUITools.AddChild (grid, syncItem);

		string currentName = Lang.localeDictionary["flash:1482919009899"];
		new_item.GetComponent<SyncItem> ().Initialization (currentLevel, currentBuilder, currentMoney, currentCrystal, currentName, 0, "current", true);
		new_item.name = "1";
		objectsToClear.Add (new_item);
		itemsCount++;

		int newElement = 2;
		foreach (string sync in syncData.Keys) {
			// Keys containing "backup" are skipped and get no item.
			if(sync.Contains("backup"))
				continue;
			LitJson.JsonData item = syncData [sync];
			CustomLogger.DebugLogger.Log(this,item.ToJson(), CustomLogger.LogColor.magenta);
			int level = int.Parse (item ["level"].ToString ());
			// Remote saves always show 0 builders. Level, money, crystal and lastvisit are parsed
			// with int.Parse, so a missing or non-numeric field throws.
			int builder = 0;
			int money = int.Parse (item [MaterialsID.MONEY.ToString ()].ToString ());
			int crystal = int.Parse (item [MaterialsID.CRYSTAL.ToString ()].ToString ());
			string name = item ["aka"].ToString ();
			int lastvisit = int.Parse (item ["lastvisit"].ToString ());
			// A save without appVersion is checked as "0.0.0".
			string version = "0.0.0";
			if(item.Keys.Contains("appVersion"))
				version = item ["appVersion"].ToString ();

			bool canSync = LoadManager.CheckVersion(version);

			new_item = NGUITools.AddChild (grid, syncItem);
			// Item names run 2, 3, 4 and so on in key order, with 100 added when the version check
			// fails; for example, a third remote save that fails is named "104". newElement
			// advances either way.
			if(canSync)
				new_item.name = newElement.ToString ();
			else
				new_item.name = (newElement+100).ToString ();
			newElement++;
			new_item.GetComponent<SyncItem> ().Initialization (level, builder, money, crystal, name, lastvisit, sync, canSync);

			objectsToClear.Add (new_item);
			itemsCount++;
		}
		scroll.ResetPosition ();

		// Three or fewer items turn off the scroll view and both arrows; with more than three,
		// only the right arrow starts visible.
		if (itemsCount <= 3) {
			scroll.enabled = false;
			NGUITools.SetActive (leftArrow, false);
			NGUITools.SetActive (rightArrow, false);
		} else {
			scroll.enabled = true;
			NGUITools.SetActive (rightArrow, true);
		}

		// Fewer than three items use a 573-wide background; three or more use 785.
		if (itemsCount < 3) {
			backSprite.SetDimensions (573, 445);
		} else if (itemsCount == 3) {
			backSprite.SetDimensions (785, 445);
		} else {
			backSprite.SetDimensions (785, 445);
		}

		scroll.GetComponent<UIProgressBar> ().value = 0;
		UpdateScrollArrows (0);

		StartCoroutine(ScrollReposition ());
	}

	/// <summary>
	/// Runs at the end of the frame so the grid lays out the items just added, then resets the
	/// scroll position only if scrolling is on.
	/// </summary>
	private IEnumerator ScrollReposition ()
	{
		yield return new WaitForEndOfFrame ();
		uiGrid.Reposition ();
		uiGrid.repositionNow = true;

		if (scroll.enabled)
			scroll.ResetPosition ();
	}

	/// <summary>
	/// Hides an arrow when the scroll value nears an end. With 5 items, wrapContentCount is 8:
	/// values below 1/8 + 0.01 = 0.135 hide the left arrow, values above 7/8 - 0.03 = 0.845 hide
	/// the right one, and values between show both. With three or fewer items it returns at once
	/// and leaves the arrows as Initialization set them.
	/// </summary>
	public void UpdateScrollArrows (float value)
	{
		if (itemsCount <= 3)
			return;
		float wrapContentCount = itemsCount + 3;
		if (itemsCount > 3) {
			if (value < (1 / wrapContentCount) + 0.01f) {
				NGUITools.SetActive (leftArrow, false);
			} else if (value > ((1 / wrapContentCount) * (wrapContentCount - 1)) - 0.03f) {
				NGUITools.SetActive (rightArrow, false);
			} else if (itemsCount > 3) {
				
				NGUITools.SetActive (leftArrow, true);
				NGUITools.SetActive (rightArrow, true);
			}
		}
	}

	public void Sync ()
	{
		if (choosedItemId == null)
			return;

		if (choosedItemId == "current")
		{
			SyncManager.instance.ChooseCurrentVersion ();
		}
		else
		{
			SyncManager.instance.LoadAnotherSave (choosedItemId);
		}

		CloseWindow ();
	}

	public void CloseWindowXButtom ()
	{
		SoundManager.Instance.PlaySingle ("Click");
		SyncManager.instance.ChooseCurrentVersion ();
		CloseWindow ();
	}

	public override void OpenWindow (int id, System.Collections.Hashtable contentParams = null)
	{
		base.OpenWindow (id, null);
		// contentParams must not be null, since ContainsKey is called on it directly; without a
		// "data" entry, no items are built.
		if (contentParams.ContainsKey ("data")) {
			Initialization (contentParams ["data"] as LitJson.JsonData);
		}

		iTween.ScaleFrom (gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.5f));
	}


	public override void CloseWindow (bool CascadeClose = false)
	{
		base.CloseWindow (CascadeClose);
		// Restores full scale in case the window closes mid-tween, so the next ScaleFrom ends at
		// scale 1.
		if (transform.localScale.x < 1f)
		{
			transform.localScale = Vector3.one;
		}
		ClearObjects ();
	}
}
