/*
 * Shows a window listing gifts, each an item id with a count, and hands them to the treasure
 * spawner once the player claims them. OpenWindow reads the dictionary stored under "gift",
 * Initialize builds one grid entry per gift and sizes the backing sprite, and GridRepos lays the
 * grid out a frame later. GetBonus closes the window and then either spawns the gifts at once or
 * waits for a warning popup to close first, going through StockWarningCallback in both cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdminGiftWindow : Window {
	public UILabel titleLabel, descriptionLabel, buttonLabel;
	public UISprite backSprite;
	public UIScrollView scroll;
	public GameObject giftPrefab;

	Dictionary<int, int> gifts;

	void Start() {
        titleLabel.text = Lang.localeDictionary["flash:1506329126033"];
        descriptionLabel.text = Lang.localeDictionary["flash:1478016348674"];
        buttonLabel.text = Lang.localeDictionary["flash:1382952379737"];
    }

	/// <summary>
	/// Each entry is added to objectsToClear, so ClearObjects in CloseWindow removes it. The prefab
	/// must hold the title label at child 0 and the count label at child 2.
	/// </summary>
	public void Initialize(Dictionary<int, int> giftsData) {
		gifts = giftsData;

		foreach (KeyValuePair<int, int> temp in gifts) {
			GameObject giftItem = NGUITools.AddChild (grid, giftPrefab);
			objectsToClear.Add(giftItem);

			UI2DSprite sprite = giftItem.GetComponentInChildren<UI2DSprite>();
			sprite.sprite2D = SpriteManager.instance.GetSprite(temp.Key);
			SpriteManager.MakeSpritePerfect(sprite, 115, 115);

			UILabel titleLabel = giftItem.transform.GetChild(0).GetComponent<UILabel>();
			titleLabel.text = Lang.GetTitle (temp.Key);

			UILabel countLabel = giftItem.transform.GetChild(2).GetComponent<UILabel>();
			countLabel.text = temp.Value.ToString();
		}

		// The width grows with the gift count, reaching 790 for four or more gifts. With no gifts
		// the sprite keeps its current size.
		switch (gifts.Count) {
		case 1:
			backSprite.SetDimensions(360, 346);
			break;
		case 2:
			backSprite.SetDimensions(470, 346);
			break;
		case 3:
			backSprite.SetDimensions(622, 346);
			break;
		}

		if (gifts.Count > 3) {
			backSprite.SetDimensions(790, 346);
		}

		StartCoroutine (GridRepos());
	}
	
	IEnumerator GridRepos () {
		// Waiting a frame puts the children just added in place before the grid repositions.
		// Scrolling is enabled only when there are more than three gifts.
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid> ().Reposition();
		grid.GetComponent<UIGrid> ().repositionNow = true;
		scroll.ResetPosition ();
		yield return new WaitForEndOfFrame();
		if (gifts.Count > 3) {
			scroll.enabled=true;
		} else {
			scroll.enabled=false;
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams) {
		base.OpenWindow (id, null);
		if (contentParams.ContainsKey("gift")) {
			Initialize (contentParams["gift"] as Dictionary<int, int>);
		}
		iTween.ScaleFrom (this.gameObject, iTween.Hash ("scale", Vector3.zero, "time", .5f));
	}

	public override void CloseWindow (bool CascadeClose = false) {
		base.CloseWindow (CascadeClose);
		// A close during the opening scale tween would otherwise leave the window shrunk.
		if (transform.localScale.x < 1) {
			transform.localScale = Vector3.one;
		}
		ClearObjects();
	}

	public void GetBonus() {
		SoundManager.Instance.PlaySingle ("Click");

		// Subscribing before the branch lets the warning popup's close event trigger the spawn.
		// The callback removes itself on both paths.
		SimpleWindow.CloseSimpleEvent += StockWarningCallback;
		CloseWindow (false);

		if (CheckWarningWindow ()) {
			WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, null, SimpleWindowType.Gift);
		} else {
			StockWarningCallback ();
		}
	}
	
	public bool CheckWarningWindow () {
		bool isFound = false;
		if (WorldManager.instance.IsTreasureIslandWorld) {
			foreach (int id in gifts.Keys) {
				if (!Stock.IsCurrency (id)) {
					isFound = true;
					break;
				}
			}
		}
		return isFound;
	}
	
	/// <summary>
	/// gifts is private, so it still holds the data after CloseWindow. A camera at (5, 3, -10)
	/// gives a spawn point of (5, 5, 0). The coroutine runs on Treasures.instance, so its lifetime
	/// follows that object, not this window.
	/// </summary>
	public void StockWarningCallback () {
		SimpleWindow.CloseSimpleEvent -= StockWarningCallback;
		Vector3 pos = Camera.main.gameObject.transform.position + new Vector3 (0, 2, 0);
		pos.z = 0;
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(gifts), pos, true));
	}
}
