/*
 * Shows what a zone costs to open and lets the player pay for it, either with the required
 * materials or with a single price. OpenWindow parses the zone id and calls Initialization, which
 * reads the zone data, fills need with the non-zone requirements, spawns one row per requirement
 * and subscribes UpdateButtons to stock changes. Click or ConfirmedOpenForGems spends stock, opens
 * the zone on the island of the picked unit and closes the window. CloseWindow removes the
 * subscription and clears the spawned rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using LitJson;
using UnityEngine;

public class OpenZoneWindow : Window
{
	public UIButton openButton;
	public UISprite openButtonSprite;
	public UISprite backSprite;

	public bool enoughToOpen;

	public GameObject constructionItem;
	public UIScrollView scrollView;

	public int priceWhat;
	public int priceCount;

	public UILabel titleLabel;
	public UILabel openButtonLabel;

	public string ActiveBtnSpriteName;
	public string InActiveBtnSpriteName;

	int zoneSid;
	/// <summary>
	/// Material id to required count; it decides the open button state and is what Click takes from
	/// stock.
	/// </summary>
	Dictionary<int, int> need;
	JsonData recipeData;

	public OpenZoneWindow()
	{
	}

	// Initializiation of openZone Window
	public void Initialization(int zoneSid)
	{
		this.zoneSid = zoneSid;

		// add subscription to update
		Stock.OnStockUpdate += UpdateButtons;

		ZonesData data = GameData.GetModel<ZonesDataModel>().GetZone(zoneSid);
		
		titleLabel.text = data.Title;

		// Keeps the key and value of the last entry enumerated, which for a one-entry price is
		// that price.
		foreach(var price in data.price)
		{
			priceWhat = price.Key;
			priceCount = price.Value;
		}

		need = new Dictionary<int, int>();

		scrollView.transform.localPosition = new Vector3(0,-80,0);
		scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0,0);

		// OrderBy is stable and false sorts before true, so currency ids come first and the rest
		// keep their order.
		foreach(var id in data.require.Keys.OrderBy(c => !Stock.IsCurrency(c)))
		{
			int what = id;
			int requireCountItem = data.require[id];

			StorageData storageData = GameData.GetModel<StorageDataModel>().GetData(what);
			string type = storageData.Type;

			// Requirements of type "Zones" get no row and stay out of need, so they are neither
			// checked nor taken.
			if(type == "Zones")
			{
				continue;
			}

			need.Add(what, requireCountItem);
		
			GameObject item = NGUITools.AddChild(grid, constructionItem);
			string countInStock = Stock.instance.GetMaterialCount(what).ToString();
			bool enought = Stock.instance.CheckMaterial(what, requireCountItem);
			ConstructionItem itemScript = item.GetComponent<ConstructionItem>();
			itemScript.Initialization(what, requireCountItem, enought, 0);

			objectsToClear.Add(item);
		}

		// Runs after the loop because it checks the completed need dictionary.
		UpdateButtons();
		TranslateLocales();
		ButtonsReposition();
	}

	void TranslateLocales()
	{
		openButtonLabel.text = Lang.localeDictionary["flash:1382952379890"];
	}

	void ButtonsReposition()
	{
		// The layout is chosen by row count: 3 rows give a 720-wide back with the grid at x -200,
		// 4 rows widen it to 920, and 0 or 5+ rows fall to the default 960 width.
		switch (need.Count)
		{
			case 1:
				backSprite.SetDimensions(720, 440);
				grid.transform.localPosition = new Vector3(0, 62);
				break;
			case 2:
				backSprite.SetDimensions(720, 440);
				grid.transform.localPosition = new Vector3(-100, 62);
				break;
			case 3:
				backSprite.SetDimensions(720, 440);
				grid.transform.localPosition = new Vector3(-200, 62);
				break;
			case 4:
				backSprite.SetDimensions(920, 440);
				grid.transform.localPosition = new Vector3(-300, 62);
				break;
			default:
				backSprite.SetDimensions(960, 440);
				grid.transform.localPosition = new Vector3(-200, 62);
				break;
		}

		grid.GetComponent<UIGrid>().Reposition();

		// Scrolling is only enabled when rows exceed the four that fit.
		if (need.Count <= 4)
		{
			scrollView.enabled = false;		
		} else
		{
			scrollView.enabled = true;
		}

		scrollView.ResetPosition();
	}

	// Update of buttons
	void UpdateButtons()
	{
		// Starts from the active look and switches to inactive only when stock falls short; called
		// again on every stock update.
		openButtonSprite.spriteName = ActiveBtnSpriteName;
		openButton.enabled = true;

		enoughToOpen = Stock.instance.CheckMaterial(need);

		if(!enoughToOpen)
		{
			openButtonSprite.spriteName = InActiveBtnSpriteName;
			openButton.enabled = false;
		}
	}
	
	public override void Click()
	{
		SoundManager.Instance.PlaySingle("Click");

		// Stock is checked again here because it may have changed since the button was last
		// updated.
		enoughToOpen = Stock.instance.CheckMaterial(need);
		if(enoughToOpen)
		{
			StatData stat = new StatData
			{
				StatType = StatisticType.objects,
				Controller = "zone",
				Action = "open",
				Sid = zoneSid.ToString()
			};
			Stock.instance.TakeAll(need, stat);
		}
		else return;

		Island island = RaycastThrow.Instance.pickedUnit.GetComponent<Replace>().unitIsland;
		island.OpenIslandZone(zoneSid, true);

		int currTime = UnixTime.instance.GetNowTime();
		RaycastThrow.Instance.pickedUnit.GetComponentInChildren<Unit>().StartWork(currTime,0,"0");

		CloseWindow(false);

		QuestManager.instance.CheckAction("world", "zone", zoneSid, 1, 0.5f);
	}

	/// <summary>
	/// Pays priceWhat × priceCount instead of need, and unlike Click it does not check stock or
	/// start the unit's work.
	/// </summary>
	public void ConfirmedOpenForGems()
	{
		StatData stat = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "zone",
			Action = "open",
			Sid = zoneSid.ToString()
		};
		Stock.instance.Take(priceWhat, priceCount, stat);
		
		Island island = RaycastThrow.Instance.pickedUnit.GetComponent<Replace>().unitIsland;
		island.OpenIslandZone(zoneSid, true);

		CloseWindow(false);

		QuestManager.instance.CheckAction("world", "zone", zoneSid, 1, 0.5f);
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		// contentParams must carry the id as a string under "zoneSid"; int.Parse throws on a
		// missing or non-numeric value.
		string zoneSid = contentParams["zoneSid"] as string;
		Initialization(int.Parse(zoneSid));
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Resets the scale in case the opening tween had not finished.
		if(transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
		if(scrollView.GetComponent<SpringPanel>())
		{
			Object.DestroyImmediate(scrollView.GetComponent<SpringPanel>());
		}
		// Must match the subscription in Initialization, or each reopening adds another
		// UpdateButtons handler.
		Stock.OnStockUpdate -= UpdateButtons;
		ClearObjects();
	}
}
