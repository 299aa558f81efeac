/*
 * Shows what a hut needs for its next stage and lets the player pay for it. Awake fills the fixed
 * labels and the flask tips once. Each opening passes the hut to Initialization, which loads the
 * sprites and compares the stock of wineskins with the hut's requirement. It then shows the stage,
 * lights one worker icon per stage and tints the upgrade button to match. ButtonClick either takes
 * the material and hands the upgrade to the open worker feed window, or shakes the button. Closing
 * unloads the background loaded from Resources.
 */
using System.Collections;
using UnityEngine;

public class HutUpgradeWindow : Window
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel stageLabel;
	[SerializeField]
	private UILabel messegeLabel;
	[SerializeField]
	private UILabel needMaterialLabel;
	[SerializeField]
	private UILabel inStockLabel;
	[SerializeField]
	private UILabel inStockCountLabel;
	[SerializeField]
	private UILabel upgradeButtonLabel;
	[SerializeField]
	private UILabel progressLabel;
	[SerializeField]
	private UI2DSprite backSprite;
	[SerializeField]
	private UI2DSprite hutSprite;
	[SerializeField]
	private UISprite progressSprite;
	[SerializeField]
	private UISprite[] workersSprites;
	[SerializeField]
	private UILabel[] hutLevelsLabels;
	[SerializeField]
	private GameObject improveButton;
	[SerializeField]
	private GameObject punchObject;
	[SerializeField]
	private ClickTipOnCollider[] flaskTips;
	/// <summary>
	/// Holds the background loaded from Resources so CloseWindow can unload it.
	/// </summary>
	private Sprite _loadedSprite;
	private Hut currentHut;

	private void Awake()
	{
		SetLocales();
		SetTips();
	}

	private void SetTips()
	{
		ClickTipOnCollider[] array = flaskTips;
		foreach (ClickTipOnCollider obj in array)
		{
			// Each tip is tied to this window, id 312 and its own transform.
			obj.Initialization(base.gameObject, 312, true, true, obj.gameObject.transform);
		}
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.localeDictionary["flash:1505466164522"];
		messegeLabel.text = Lang.localeDictionary["flash:1505466246127"];
		upgradeButtonLabel.text = Lang.localeDictionary["flash:1396963489306"];
		needMaterialLabel.text = Lang.localeDictionary["flash:1505466207752"];
		inStockLabel.text = Lang.localeDictionary["flash:1382952380305"];
		// Fills five stage labels numbered 1 to 5 into indices 0 to 4, so hutLevelsLabels needs at
		// least five entries.
		for (int i = 1; i < 6; i++)
		{
			hutLevelsLabels[i - 1].text = Lang.localeDictionary["flash:1382952380233"] + " " + i;
		}
	}

	private void SetSprites()
	{
		hutSprite.sprite2D = SpriteManager.instance.GetSprite(264);
		// The forest background is loaded by path from Resources, unlike the hut sprite, which
		// comes from SpriteManager by id 264.
		_loadedSprite = Resources.Load<Sprite>("BigSprites/ForestBack/Forest");
		backSprite.sprite2D = _loadedSprite;
		backSprite.MakePixelPerfect();
	}

	public void Initialization(Hut hut)
	{
		SetSprites();
		currentHut = hut;
		int materialCount = Stock.instance.GetMaterialCount(Stock.WINESKIN);
		int num = currentHut.GetImproveRequire()[Stock.WINESKIN];
		// The progress text is capped at the requirement while the stock label shows the real
		// count: with 7 in stock and 5 needed it shows "5/5" and "7".
		int val = ((materialCount < num) ? materialCount : num);
		inStockCountLabel.text = materialCount.ToString();
		progressLabel.text = val + "/" + num;
		// The stage is always shown out of a fixed 5.
		stageLabel.text = Lang.localeDictionary["flash:1382952380233"] + " " + currentHut.Stage + "/5";
		// The bar gets the uncapped count, so 7 in stock and 5 needed gives a fill of 1.4.
		SetProgressBar(materialCount, num);
		SetLevels();
		CheckButtonState();
	}

	private void SetProgressBar(int have, int need)
	{
		progressSprite.fillAmount = (float)have / (float)need;
	}

	public void OnHelpClick()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("description", Lang.localeDictionary["flash:1507818903940"]);
		hashtable.Add("description1", Lang.localeDictionary["flash:1508248268860"]);
		hashtable.Add("description2", Lang.localeDictionary["flash:1508248362332"]);
		hashtable.Add("description3", Lang.localeDictionary["flash:1508248453884"]);
		hashtable.Add("image1", "HelpPic4");
		hashtable.Add("image2", "HelpPic5");
		hashtable.Add("image3", "HelpPic6");
		// The three help pages are queued above other windows with paired description keys and
		// picture names.
		WindowManager.instance.AddWindowToQueue(WindowUtility.helpWindow, WindowPriority.OverOtherWindows, hashtable);
	}

	private void SetLevels()
	{
		int stage = currentHut.Stage;
		for (int i = 0; i < workersSprites.Length; i++)
		{
			// Workers below the stage index are opaque and the rest use alpha 100 of 255; at stage
			// 2, workers 0 and 1 are lit.
			if (i < stage)
			{
				workersSprites[i].color = Color.white;
			}
			else
			{
				workersSprites[i].color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 100);
			}
		}
	}

	private void CheckButtonState()
	{
		// The button's child sprite and its UIButton normal sprite are both set, so the chosen
		// color holds when the button returns to its normal state.
		if (Stock.instance.GetMaterialCount(Stock.WINESKIN) >= currentHut.GetImproveRequire()[Stock.WINESKIN])
		{
			improveButton.GetComponentInChildren<UISprite>().spriteName = YELLOW_BUTTON;
			improveButton.GetComponent<UIButton>().normalSprite = YELLOW_BUTTON;
		}
		else
		{
			improveButton.GetComponentInChildren<UISprite>().spriteName = GRAY_BUTTON;
			improveButton.GetComponent<UIButton>().normalSprite = GRAY_BUTTON;
		}
	}

	public void ButtonClick()
	{
		// The stock is checked again on click because it may have changed since the window opened.
		if (Stock.instance.GetMaterialCount(312) >= currentHut.GetImproveRequire()[312])
		{
			WorkerFeed.WorkerFeedWindow workerFeedWindow = WindowManager.instance.GetWindow(WindowUtility.workerFeedWindow) as WorkerFeed.WorkerFeedWindow;
			// If the worker feed window cannot be found, nothing is taken and the window stays
			// open; otherwise the material is taken before the upgrade is handed over and the
			// window closes.
			if (!(bool)workerFeedWindow)
			{
				return;
			}
			Stock.instance.Take(312, currentHut.GetImproveRequire()[312], null);
			workerFeedWindow.ImproveHut(currentHut);
			CloseWindow();
		}
		else
		{
			Punch();
		}
	}

	private void Punch()
	{
		// Short scale punch on the button as feedback when the stock is too low.
		iTween.PunchScale(punchObject, new Vector3(1.3f, 1.3f, 1.3f), 1f);
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		// The base window gets null params; only "unit" is read here, and the as cast yields null
		// when the value is not a Hut.
		base.OpenWindow(id, null);
		Initialization(contentParams["unit"] as Hut);
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// The sprite reference is cleared before the asset is unloaded, so the widget no longer
		// points at the unloaded asset.
		backSprite.sprite2D = null;
		Resources.UnloadAsset(_loadedSprite);
		base.CloseWindow(CascadeClose);
		// After closing, any scale left below 1, such as partway through the ScaleFrom opening
		// animation, is reset to full size.
		if (base.transform.localScale.x < 1f)
		{
			base.transform.localScale = Vector3.one;
		}
	}
}
