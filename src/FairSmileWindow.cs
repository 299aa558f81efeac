/*
 * Lets the player raise a fair guest's smile level by giving a feed material, and trade that level
 * for a treasure by spending a kick material. Three coloured tabs each stand for one guest unit.
 * The level lives on the unit's unitLevel: Redraw reads it back, and OnGive and OnChange store it
 * through UpdateUnit. After each change UpdateMain redraws the face, the three bar segments and
 * the button states, and UpdateButtonsActivity greys the button sprites when stock is short.
 * OnCoinTabClicked switches the tab, loads that unit's data and redraws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

public class FairSmileWindow : Window
{
	// tab color
	public const int YELLOW_TAB = 1;
	/// <summary>
	/// Tab values start at 1, so tab t is drawn by coinTabs[t - 1].
	/// </summary>
	public const int RED_TAB = 2;
	public const int GREEN_TAB = 3;

	// unit sid's
	public const int YELLOW_UNIT_SID = 933;
	public const int RED_UNIT_SID = 935;
	public const int GREEN_UNIT_SID = 934;

	public UILabel title;
	public UILabel description;

	[Header("Give button")]
	public UI2DSprite giveIcon;
	public UILabel giveCountLabel;
	public UILabel giveButtonLabel;
	public UIButton giveButton;
	public UISprite giveButtonSkin;

	[Header("Change button")]
	public UI2DSprite changeIcon;
	public UILabel changeCountLabel;
	public UILabel changeButtonLabel;
	public UIButton changeButton;
	public UISprite changeButtonSkin;

	[Header("main")]
	public UISprite smile;
	public UISprite[] smileBar;
	public UISprite[] coinTabs;
	public UISprite[] smallCoins;

	private FairSmileData smileData;
	private int smileValue = 0;
	/// <summary>
	/// Starts on the yellow tab, and keeps its last value when OpenWindow gets a unit sid other
	/// than the three listed.
	/// </summary>
	private int tabColor = YELLOW_TAB;

	void Start()
	{
		title.text = Lang.localeDictionary["flash:1537189018061"];
		description.text = Lang.localeDictionary["flash:1537189225150"];
		giveButtonLabel.text = Lang.localeDictionary["flash:1536052088224"];
		changeButtonLabel.text = Lang.localeDictionary["flash:1393580181245"];
	}

	public override void OpenWindow(int id, System.Collections.Hashtable contentParams)
	{
		base.OpenWindow(id);

		int sid = (int) contentParams["sid"];
		smileData = GameData.GetModel<FairDataModel>().GetSmile(sid);
		// Reset here, but Redraw then overwrites it with the level stored on the unit.
		smileValue = 0;

		switch (sid)
		{
			case YELLOW_UNIT_SID:
				tabColor = YELLOW_TAB;
				break;
			case RED_UNIT_SID:
				tabColor = RED_TAB;
				break;
			case GREEN_UNIT_SID:
				tabColor = GREEN_TAB;
				break;
		}

		Redraw();
	}

	public void OnHelpClicked()
	{
		WindowManager.instance.ClearQueue();
		WindowManager.instance.AddWindowToQueue(WindowUtility.fairHelpWindow);

		// Queues the help window and then this window again with the same unit sid, so closing
		// help brings the player back to the same tab; the queue is cleared first so only these
		// two are queued.
		Hashtable paramsHashtable = new Hashtable() {{"sid", smileData.unitSid}};
		WindowManager.instance.AddWindowToQueue(WindowUtility.fairSmileWindow, WindowPriority.Normal, paramsHashtable);
	}

	public void OnHelpLeftClicked()
	{
		Others.FindUtil.Find(smileData.feedSid);
	}

	public void OnHelpRightClicked()
	{
		Others.FindUtil.Find(smileData.kickSid);
	}

	public void OnGive()
	{
		SoundManager.Instance.PlaySingle("Click");
		// When the stock holds less than the feed count, nothing is spent and FindUtil is pointed
		// at the missing material instead.
		if (smileData.feedCount > Stock.instance.GetMaterialCount(smileData.feedSid))
		{
			Others.FindUtil.Find(smileData.feedSid);
		}
		else
		{
			Stock.instance.Take(smileData.feedSid, smileData.feedCount);
			// The level is raised first, then UpdateMain draws it and UpdateUnit stores it on the
			// unit.
			smileValue++;

			UpdateMain();
			UpdateUnit();
			UpdateButtonsActivity();
			QuestManager.instance.CheckAction("guest", "feed", smileData.unitSid, 1, 0.5f);
		}
	}

	public void OnChange()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (smileData.kickCount > Stock.instance.GetMaterialCount(smileData.kickSid))
		{
			Others.FindUtil.Find(smileData.kickSid);
		}
		else
		{
			Stock.instance.Take(smileData.kickSid, smileData.kickCount);
			Dictionary<int, int> temp = new Dictionary<int, int>();
			// The treasure table is indexed by level minus one, so level 1 draws from treasures[0]
			// and level 3 from treasures[2]; the items are credited and flown out before the level
			// drops back to 0.
			Treasures.instance.Generate(smileData.treasures[smileValue-1], false, ref temp);
			foreach (KeyValuePair<int, int> kvp in temp)
			{
				Stock.instance.Add(kvp.Key, kvp.Value);
				Window.MakeFly(kvp.Key, transform, 5f);
			}

			smileValue = 0;

			UpdateMain();
			UpdateUnit();
			UpdateButtonsActivity();
			QuestManager.instance.CheckAction("guest", "kick", smileData.unitSid, 1, 0.5f);
		}
	}

	private void UpdateUnit()
	{
		Unit unit = UnitsManager.instance.FindBySid(smileData.unitSid);
		// The unit keeps the level between openings of the window; UpdateSmileLevel reads it back.
		unit.unitLevel = smileValue;
	}

	private void UpdateSmileLevel()
	{
		Unit unit = UnitsManager.instance.FindBySid(smileData.unitSid);
		smileValue = unit.unitLevel;
	}

	private void Redraw()
	{
		UpdateSmileLevel();
		UpdateValues();
		UpdateMain();
		UpdateTabs();
		UpdateButtonsActivity();
	}

	private void UpdateValues()
	{
		giveIcon.sprite2D = SpriteManager.instance.GetSprite(smileData.feedSid);
		// A count of 1 or less shows no multiplier, while 3 shows "x3".
		if (smileData.feedCount > 1)
		{
			giveCountLabel.text = "x"+smileData.feedCount;
		}
		else
		{
			giveCountLabel.text = "";
		}

		changeIcon.sprite2D = SpriteManager.instance.GetSprite(smileData.kickSid);
		if (smileData.kickCount > 1)
		{
			changeCountLabel.text = "x"+smileData.kickCount;
		}
		else
		{
			changeCountLabel.text = "";
		}
	}

	private void UpdateMain()
	{
		switch (smileValue)
		{
			// Levels 0 and 1 share the first face; a level above 3 leaves the face sprite as it
			// was.
			case 0:
			case 1:
				smile.spriteName = "fair_smile_1";
				break;
			case 2:
				smile.spriteName = "fair_smile_2";
				break;
			case 3:
				smile.spriteName = "fair_smile_3";
				break;
			default:
				break;
		}

		string color = null;
		switch (tabColor)
		{
			case RED_TAB:
				color = "r";
				break;
			case GREEN_TAB:
				color = "g";
				break;
			case YELLOW_TAB:
				color = "y";
				break;
		}

		// The segments start grey and one is coloured per level: at level 2 on the red tab they
		// become fair_pro_r_r, fair_pro_r_d and the grey third segment.
		smileBar[0].spriteName = "fair_pro_gray_r";
		smileBar[1].spriteName = "fair_pro_gray_d";
		smileBar[2].spriteName = "fair_pro_gray_l";

		if (smileValue > 0)
		{
			smileBar[0].spriteName = "fair_pro_" + color + "_r";
		}
		if (smileValue > 1)
		{
			smileBar[1].spriteName = "fair_pro_" + color + "_d";
		}
		if (smileValue > 2)
		{
			smileBar[2].spriteName = "fair_pro_" + color + "_l";
		}

		// Give is enabled below level 3 and change above level 0, whatever the stock holds; so a
		// click the player cannot afford reaches the FindUtil path in OnGive or OnChange.
		if (smileValue < 3)
		{
			giveButton.enabled = true;
			giveButtonSkin.spriteName = YELLOW_BUTTON;
		}
		else
		{
			giveButton.enabled = false;
			giveButtonSkin.spriteName = GRAY_BUTTON;
		}

		if (smileValue > 0)
		{
			changeButton.enabled = true;
			changeButtonSkin.spriteName = YELLOW_BUTTON;
		}
		else
		{
			changeButton.enabled = false;
			changeButtonSkin.spriteName = GRAY_BUTTON;
		}
	}

	private void UpdateTabs()
	{
		for (int i = 0; i < coinTabs.Length; i++)
		{
			Color color = new Color();
			// The selected tab and its first child sprite are drawn white, the others grey.
			string hexColor = (i == tabColor - 1) ? "#FFFFFFFF" : "#929292FF";

			ColorUtility.TryParseHtmlString(hexColor, out color);
			coinTabs[i].color = color;
			UISprite innerSprite = coinTabs[i].transform.GetChild(0).GetComponent<UISprite>();
			innerSprite.color = color;
		}

		string smallCoin = string.Empty;
		switch (tabColor)
		{
			case YELLOW_TAB:
				smallCoin = "fair_coin_1";
				break;
			case RED_TAB:
				smallCoin = "fair_coin_2";
				break;
			case GREEN_TAB:
				smallCoin = "fair_coin_3";
				break;
		}

		foreach (UISprite sprite in smallCoins)
		{
			sprite.spriteName = smallCoin;
		}
	}

	private void UpdateButtonsActivity()
	{
		// Only the normal sprite changes here, so a button can look grey and still take clicks.
		if (smileValue >= 3 || smileData.feedCount > Stock.instance.GetMaterialCount(smileData.feedSid))
		{
			giveButton.normalSprite = GRAY_BUTTON;
		}
		else
		{
			giveButton.normalSprite = YELLOW_BUTTON;
		}

		if (smileValue < 1 || smileData.kickCount > Stock.instance.GetMaterialCount(smileData.kickSid))
		{
			changeButton.normalSprite = GRAY_BUTTON;
		}
		else
		{
			changeButton.normalSprite = YELLOW_BUTTON;
		}
	}

	public void OnCoinTabClicked(GameObject g)
	{
		for (int i = 0; i < coinTabs.Length; i++)
		{
			// If no tab matches the clicked object, the current tab is kept.
			if (coinTabs[i].gameObject == g) tabColor = i+1;
		}

		int sid = 0;
		switch (tabColor)
		{
			case YELLOW_TAB:
				sid = YELLOW_UNIT_SID;
				break;
			case RED_TAB:
				sid = RED_UNIT_SID;
				break;
			case GREEN_TAB:
				sid = GREEN_UNIT_SID;
				break;
		}

		smileData = GameData.GetModel<FairDataModel>().GetSmile(sid);

		// Redraw reads the level stored on the new tab's unit before OnHelp is called on that
		// unit.
		Redraw();
		Unit unit = UnitsManager.instance.FindBySid(smileData.unitSid);
		unit.OnHelp();
	}
}

class FairTabData
{
	public int sid;
	public int tabColor;
	public string barsOver;
	public string coinSprite;
}
