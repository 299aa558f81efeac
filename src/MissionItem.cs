/*
 * Fills one quest mission row and runs its buttons. Init reads the mission's data and the player's
 * progress from QuestManager, lays out the description around the optional skip button, and picks
 * an icon and the unit ids to highlight. The help methods route the player to what the mission
 * needs, several of them closing the quest window first. Skip pays material 3 to force the
 * mission's count up, then refreshes the row or closes the quest window once the quest is no
 * longer open.
 */
using GameDataModel;
using SearchUnit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MissionItem : MonoBehaviour
{
	public GameObject buttonSkip;
	public UILabel buttonSkipLabel;
	public UILabel buttonSkipPrice;
	public GameObject buttonHelp;
	public GameObject inProgress;
	public GameObject complete;
	[SerializeField]
	private UISprite backing;
	public UILabel itemNeedHave;
	public UILabel description;
	public UI2DSprite sprite;
	[SerializeField]
	private UIFont mainFont;
	[SerializeField]
	private UIFont storyFont;
	/// <summary>
	/// Unit ids to highlight; Init fills this from the mission's map ids only when it is empty, but
	/// always replaces it from target ids.
	/// </summary>
	public List<int> tweenUnitSid;
	public int questId;
	public int missionId;
	public int skip;
	public int need;
	public int have;
	private int find;
	public bool isMaterial;
	public bool collect;
	private GameDataModel.QuestData.MissionData missionData;

	public void Init(int qId, int mId)
	{
		this.questId = qId;
		// mId is a zero-based index and mission ids start at 1, so index 0 reads mission 1 here
		// and in the progress lookup below.
		this.missionId = mId + 1;
		this.missionData = GameData.GetModel<QuestDataModel>().GetQuest(qId).GetMission(this.missionId);
		this.skip = this.missionData.skip;
		this.find = this.missionData.find;
		// Without a skip price, the skip button is hidden and the description widens from 246 to
		// 360 and shifts right to take its space.
		if (this.skip <= 0)
		{
			NGUITools.SetActive(this.buttonSkip, false);
			this.description.width = 360;
			this.description.gameObject.transform.localPosition = new Vector2(158f, this.description.gameObject.transform.localPosition.y);
		}
		else
		{
			this.description.width = 246;
			this.description.gameObject.transform.localPosition = new Vector2(103f, this.description.gameObject.transform.localPosition.y);
		}
		this.buttonSkipPrice.text = this.skip.ToString();
		this.buttonSkipLabel.text = Lang.localeDictionary["flash:1429716360253"];
		this.have = QuestManager.instance.openQuests[qId].missionAndCount[mId + 1];
		this.need = this.missionData.need;
		// Progress is clamped for display: with have 7 and need 5, the row shows 5/5 and the
		// complete marker.
		if (this.have >= this.need)
		{
			this.have = this.need;
			NGUITools.SetActive(this.complete, true);
			NGUITools.SetActive(this.inProgress, false);
		}
		else
		{
			NGUITools.SetActive(this.complete, false);
			NGUITools.SetActive(this.inProgress, true);
		}
		this.itemNeedHave.text = this.have + "/" + this.need;
		this.description.text = this.missionData.title;
		this.isMaterial = true;
		int num = 0;
		// A target id is tried first for the icon, then a map id; the event-specific rules below
		// can override the choice.
		if (this.missionData.target.Count > 0)
		{
			num = this.missionData.target[0];
			int key = 0;
			PlantDataModel model = GameData.GetModel<PlantDataModel>();
			if (model.Contains(num))
			{
				PlantData plant = model.GetPlant(num);
				// Takes the first output that is not a currency; if every output is a currency,
				// key ends on the last one. Key stays 0 only when the plant is unknown or has no
				// outputs, and then the target's own sprite is used.
				foreach (KeyValuePair<int, int> current in plant.Outs)
				{
					key = current.Key;
					if (!Stock.IsCurrency(key))
					{
						break;
					}
				}
			}
			this.sprite.sprite2D = SpriteManager.instance.GetSprite((key == 0) ? num : key);
		}
		else if (this.missionData.map.Count > 0)
		{
			num = this.missionData.map[0];
			Sprite sprite = SpriteManager.instance.GetSprite(num);
			// Falls back to a spawned scene object named after the id, since Unity names
			// instantiated copies with a (Clone) suffix.
			if (sprite == null)
			{
				GameObject gameObject = GameObject.Find(num.ToString() + "(Clone)");
				if (gameObject != null)
				{
					sprite = gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
				}
			}
			this.sprite.sprite2D = sprite;
		}
		if (this.missionData.mis_event == "state" && this.sprite.sprite2D == null && this.missionData.target.Count > 0)
		{
			int num2 = this.missionData.target[0];
			this.sprite.sprite2D = SpriteManager.instance.GetSprite(num2);
		}
		if (this.missionData.mis_event == "visit")
		{
			this.sprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("chief_quest");
		}
		if (this.missionData.mis_event == "zone")
		{
			this.sprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("castle_new_territorySmall");
		}
		if (this.missionData.map.Count > 0)
		{
			if (this.tweenUnitSid.Count <= 0)
			{
				this.tweenUnitSid = new List<int>(this.missionData.map);
			}
		}
		else if (this.missionData.target.Count > 0)
		{
			this.tweenUnitSid = new List<int>(this.missionData.target);
		}
		if (this.missionData.mis_event == "storage")
		{
			this.collect = true;
		}
	}

	public GameDataModel.QuestData.MissionData GetMissionData()
	{
		return this.missionData;
	}

	private string getEvent()
	{
		return this.missionData.mis_event;
	}

	private string getController()
	{
		return this.missionData.mis_controller;
	}

	public void Help()
	{
		SoundManager.Instance.PlaySingle("Click");
		string a = this.getEvent();
		string controller = this.getController();
		Window window = WindowManager.instance.GetWindow(WindowUtility.questWindow);
        // The quest window is closed before the search module receives the event, the find value
        // and the controller.
        window.CloseWindow(false);

        SearchUnitModule.Instance.HelpSwitcher(this, a, this.find, controller);
	}

	public void Skip()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Skipping costs skip units of material 3; when the player has fewer, the purchase window
		// for that material opens instead.
		if (Stock.instance.GetMaterialCount(3) < this.skip)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
			return;
		}
		// Prices above 1000 need confirmation, with ConfirmedSkip as the callback; smaller prices
		// are paid at once.
		if (this.skip > 1000)
		{
			WindowManager.instance.helper.OpenConfirmWindow(3, this.skip, new ConfirmWindow.ConfirmWindowDelegate(this.ConfirmedSkip));
			return;
		}
		this.ConfirmedSkip();
	}

	public void ConfirmedSkip()
	{
		StatData statData = new StatData
		{
			StatType = StatisticType.actions,
			Controller = "quests",
			Action = "skip"
		};
		PurchaseTip.InitHint(this.buttonSkip.transform, this.skip * -1, false);
		Stock.instance.Take(3, this.skip, statData);
		// A count of 99999 reaches need for any need up to that value; UpdateMissionItem clamps
		// the shown value to need.
		QuestManager.instance.openQuests[this.questId].missionAndCount[this.missionId] = 99999;
		// Dictionary.Add throws on an existing key, so the entry is removed before the open
		// quest's data is added back.
		QuestManager.instance.questDataDictionary.Remove(this.questId);
		QuestManager.instance.questDataDictionary.Add(this.questId, QuestManager.instance.openQuests[this.questId]);
		List<int> list = new List<int>();
		list.Add(this.questId);

        // StartCoroutine runs the check up to its first yield before returning, so the openQuests
        // test below sees whatever that part changed.
        QuestManager.instance.StartCoroutine(QuestManager.instance.CheckQuestComplete(list, 0f));

        if (QuestManager.instance.openQuests.ContainsKey(questId))
			this.UpdateMissionItem();
		else
			WindowManager.instance.GetWindow(WindowUtility.questWindow).CloseWindow(false);
	}

	public void helpStock()
	{
		int num = this.missionData.target[0];
		// With the material in stock, the stock window is queued with it highlighted; otherwise a
		// simple window for the material opens and a search runs once a window closes.
		if (Stock.instance.GetMaterialCount(num) > 0)
		{
			WindowManager.instance.AddWindowToQueue(WindowUtility.stockWindow, WindowPriority.Normal, null);
			StockWindow window = WindowManager.instance.GetWindow<StockWindow>(WindowUtility.stockWindow);
			window.HighlightItem(num, GameDataType.All);
			return;
		}
		WindowManager.instance.helper.OpenSimpleWindow(num, WindowPriority.Normal, null, SimpleWindowType.Default);
		// OnCloseWindow is static, so CloseSimpleWindow runs on the next window closed, whichever
		// it is, and then unsubscribes itself.
		Window.OnCloseWindow += new Window.closeWindowEvent(this.CloseSimpleWindow);
	}

	public void SwitchStyle(string type)
	{
		// The type string must parse as an integer or int.Parse throws; 6 selects the purple story
		// style and any other value the default style.
		if (int.Parse(type) == 6)
		{
			this.buttonHelp.GetComponent<UISprite>().spriteName = "SimpleRibbonPurple";
			this.backing.spriteName = "ItemBackingPurple";
			this.description.effectStyle = UILabel.Effect.Outline8;
			this.description.effectDistance = new Vector2(1.5f, 1.5f);
			this.description.effectColor = new Color32(65, 18, 135, 255);
			this.description.color = Color.white;
			this.itemNeedHave.bitmapFont = this.storyFont;
			this.itemNeedHave.spacingX = -3;
			this.itemNeedHave.effectStyle = UILabel.Effect.Outline8;
			this.itemNeedHave.effectDistance = new Vector2(1.3f, 1.3f);
			this.itemNeedHave.effectColor = new Color32(65, 18, 135, 255);
			return;
		}
		this.buttonHelp.GetComponent<UISprite>().spriteName = "SimpleRibbon";
		this.backing.spriteName = "ItemBacking";
		this.description.effectStyle = UILabel.Effect.None;
		this.itemNeedHave.bitmapFont = this.mainFont;
		this.itemNeedHave.spacingX = -10;
		this.itemNeedHave.effectStyle = UILabel.Effect.None;
	}

	public void helpShip(bool loadToShip)
	{
		WindowManager.instance.GetWindow(WindowUtility.questWindow).CloseWindow(false);
		int num = this.missionData.target[0];
		// Targets 816 and 789 open the ship window even with none in stock.
		if (Stock.instance.GetMaterialCount(num) > 0 || num == 816 || num == 789)
		{
			ShipWindow shipWindow = WindowManager.instance.GetWindow(WindowUtility.shipWindow) as ShipWindow;
			NGUITools.SetActive(shipWindow.gameObject, true);
			shipWindow.Initialization(false);
			shipWindow.OnHelp(num, loadToShip);
			return;
		}
		// Without the material, a stock-type simple window opens and the same one-shot
		// search-on-close hook is attached.
		WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, null, SimpleWindowType.Stock);
		Window.OnCloseWindow += new Window.closeWindowEvent(this.CloseSimpleWindow);
	}

	private void CloseSimpleWindow(Window wnd, bool CascadeClose)
	{
		int num = this.missionData.target[0];
		Helper.HelperSearch(num);
		Window.OnCloseWindow -= new Window.closeWindowEvent(this.CloseSimpleWindow);
	}

	public void findTerritory()
	{
		WindowManager.instance.GetWindow(WindowUtility.questWindow).CloseWindow(false);
		string a = this.missionData.mis_event;
		if (a == "state")
		{
			this.territoryHelp();
		}
	}

	private void territoryHelp()
	{
		if (this.missionData.target.Count > 0)
		{
			string num = this.missionData.target[0].ToString();
			if (num != "1")
			{
                Helper.TerritoryHelp(num);
            }
		}
	}

	public void zoneHelp()
	{
		if (this.missionData.target.Count > 0)
		{
			int id = this.missionData.target[0];
			Helper.ZoneHelp(id);
		}
	}

	/// <summary>
	/// Returns the first id in sids that has an open resource, after calling UnderAll on its
	/// Resource component; returns null when none matches or sids is empty.
	/// </summary>
	public static Unit GetResource(List<int> sids)
	{
		Unit unit = null;
		foreach (int current in sids)
		{
			unit = App.instance.GetOpenResource(current);
			if (unit != null)
			{
				Resource component = unit.GetComponent<Resource>();
				component.UnderAll();
				break;
			}
		}
		return unit;
	}

	private void CreateHoldWindow(string sid = "")
	{
		ButtonHoldWindow[] buttons = new ButtonHoldWindow[]
		{
			new ButtonHoldWindow(Lang.localeDictionary["flash:1382952380242"], SimpleArgs.button.OK)
		};
		Hashtable hashtable = new Hashtable();
		hashtable.Add("title", Lang.localeDictionary["flash:1382952380330"]);
		hashtable.Add("message", Lang.localeDictionary["flash:1382952379745"]);
		hashtable.Add("buttons", buttons);
		hashtable.Add("spriteId", sid);
		WindowManager.instance.AddWindowToQueue(WindowUtility.holdWindow, WindowPriority.Normal, hashtable);
	}

	private void UpdateMissionItem()
	{
		NGUITools.SetActive(this.complete, true);
		NGUITools.SetActive(this.inProgress, false);
		this.have = QuestManager.instance.openQuests[this.questId].missionAndCount[this.missionId];
		if (this.have > this.need)
		{
			this.have = this.need;
		}
		this.itemNeedHave.text = this.have + "/" + this.need;
	}
}
