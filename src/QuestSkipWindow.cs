/*
 * A popup that lists the materials a quest still lacks and lets the player buy them all at once.
 * OpenWindow reads the quest id from contentParams["id"]. Initialization adds one
 * QuestUniversalItem cell for each mission whose first target Stock holds in less than the needed
 * amount, sums those missions' skip prices and sizes the background. BuyMaterial compares the
 * total with the Stock count of item 3, then opens the purchase window, asks for confirmation, or
 * buys at once. ConfirmedBuy charges the price, adds the missing materials, completes the quest
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using GameDataModel;
using Others;
using UnityEngine;
using System.Collections;
using System.Linq;

public class QuestSkipWindow : Window  
{
	public UISprite background;
	public UILabel titleLabel;
	public UILabel questNameLabel;
	public UIGrid Grid;
	public GameObject ItemPrefab;
	public UILabel btnLabel;
	public UILabel priceSkipLabel;

	int price;
	/// <summary>
	/// Maps each missing target id to its need. It is rebuilt on every Initialization, and
	/// ConfirmedBuy hands it to Stock.AddAll.
	/// </summary>
	Dictionary<int, int> notEnoug;
	int questId;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		// contentParams must hold a boxed int under "id", or this cast throws.
		Initialization((int)contentParams["id"]);

		iTween.ScaleFrom(gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.5f));
	}

	void Initialization(int qId)
	{
		btnLabel.text = Lang.localeDictionary["flash:1382952379751"];

		notEnoug = new Dictionary<int, int>();
		price = 0;

		questId = qId;

		QuestData quest = (GameData.GetModel<QuestDataModel>().GetQuest(qId));

		titleLabel.text = Lang.localeDictionary[quest.title];
		questNameLabel.text = Lang.localeDictionary[quest.description];

		foreach (var mission in quest.missions)
		{
			//Already have needed materials
			if (Stock.instance.GetMaterialCount(mission.target[0]) >= mission.need)
			{
				continue;
			}

			GameObject ob = NGUITools.AddChild(Grid.gameObject, ItemPrefab);
			ob.GetComponent<QuestUniversalItem>().InitializationForSkip(mission.target[0], mission.need);
			objectsToClear.Add(ob);
			
			// If two missions share a target, only the first need is recorded, but both skip
			// prices are added to the price.
			if (!notEnoug.Keys.Contains(mission.target[0]))
			{
				notEnoug.Add(mission.target[0], mission.need);
			}
			// price starts from zero on each opening and sums the skip price of every missing
			// mission.
			price = price + mission.skip;
		}
		
		Grid.Reposition();

		// The width covers one cell per missing material plus one, with a minimum of three cells.
		// For example, one missing material gives 3 cells and four give 5.
		int noCount = notEnoug.Count + 1;
		if(noCount < 3)
		{
			noCount = 3;
		}

		background.width = (int)Grid.cellWidth * noCount;

		priceSkipLabel.text = price.ToString();
	}

	public void BuyMaterial()
	{
		SoundManager.Instance.PlaySingle("Click");

		// When Stock holds less of item 3 than price, only the purchase window opens and nothing
		// is bought. A price of exactly 1000 buys without confirmation.
		if (Stock.instance.GetMaterialCount(3) < price)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
		}
		
		//allow confirm buy for price over 1000
		else if (price > 1000)
		{
			WindowManager.instance.helper.OpenConfirmWindow(3, price, ConfirmedBuy);
		}
		//buy without confirm if price not over 1000
		else
		{
			ConfirmedBuy();
		}
	}


	void ConfirmedBuy()
	{
		//buy animation effect
		PurchaseTip.InitHint(btnLabel.transform, price * -1, false);

		StatData stat = new StatData
		{
			StatType = StatisticType.actions,
			Controller = "quests",
			Action = "skip"
		};

		Stock.instance.Take(3, price, stat);
		
		// Adds the full need recorded for each target in notEnoug, not the difference from what
		// Stock already holds.
		Stock.instance.AddAll(notEnoug);

		QuestManager.instance.CompleteQuest(questId);

		CloseWindow(false);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// A close that happens during the opening scale tween leaves the scale below one, so it is
		// reset before the window is hidden.
		if (transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
		ClearObjects();
		base.CloseWindow();
	}
}
