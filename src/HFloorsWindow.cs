/*
 * Runs the upgrade window for a multi-level unit whose level and capacity live on the HFloors
 * object passed in when the window opens. Opening loads that unit's level data by sid and sets up
 * material slots and reward slots for the current level. It then shows progress as capacity
 * against the level's required count. Each material press adds that material's kick value to
 * capacity, saves the unit through WorldManager, grants a treasure bonus into Stock and refreshes
 * the view. When capacity reaches the count, reward slots switch to choose mode; CompleteOneLevel
 * then advances the level and either rebuilds the window or turns the unit golden and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HFloorsWindow : Window
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel chooseRewardLabel;
	[SerializeField]
	private UILabel stageLabel;
	[SerializeField]
	private UILabel stageCountLabel;
	[SerializeField]
	private UILabel clicksCount;
	[SerializeField]
	private UISprite progressBar;
	[SerializeField]
	private UI2DSprite mainSprite;
	[SerializeField]
	private HFloorsItem[] hFloorsItemPrefab;
	[SerializeField]
	private HFloorsRewardItem[] hFloorsRewardItemPrefab;
	/// <summary>
	/// Reused buffer for treasure output; it is cleared before every Generate call so bonuses from
	/// an earlier press are not granted twice.
	/// </summary>
	private Dictionary<int, int> refBonus = new Dictionary<int, int>();
	private HFloors hFloorsUnit;
	private GameDataModel.HFloorsData hFloorsData;
	private Sprite loadedSprite;
	private int levelsCount;
	private int sid;

	/// <summary>
	/// sid and the unit must be stored before the data lookup, because every later step indexes
	/// level and kick lists by hFloorsUnit.unitLevel; UpdateWindow comes last since it reads both
	/// the data and the populated slots.
	/// </summary>
	private void Initialization(int sid, HFloors hFloorsUnit)
	{
		this.sid = sid;
		this.hFloorsUnit = hFloorsUnit;
		hFloorsData = GameData.GetModel<GameDataModel.HFloorsDataModel>().GetData(sid);
		levelsCount = hFloorsData.HFloorsLevels.HFloorsLevelsList.Count;
		InitializationHFloorsItems();
		InitializationHFloorsRewardItems();
		SetLocales();
		SetSprites();
		UpdateWindow();
	}

	private void InitializationHFloorsItems()
	{
		int num = hFloorsData.HFloorsKicks.HFloorsKicksList[hFloorsUnit.unitLevel].material.Length;
		// Slots beyond the current level's material count are hidden; for example 3 materials and
		// 4 slots show slots 0 to 2 and hide slot 3.
		for (int i = 0; i < hFloorsItemPrefab.Length; i++)
		{
			if (i < num)
			{
				hFloorsItemPrefab[i].Initialization(hFloorsData.HFloorsKicks.HFloorsKicksList[hFloorsUnit.unitLevel].material[i], sid, hFloorsUnit.unitLevel, i);
				hFloorsItemPrefab[i].gameObject.SetActive(true);
			}
			else
			{
				hFloorsItemPrefab[i].gameObject.SetActive(false);
			}
		}
	}

	private void InitializationHFloorsRewardItems()
	{
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		// The level's reward dictionary is split into parallel key and value lists in enumeration
		// order, so slot i gets the i-th pair; the dictionary needs at least as many entries as
		// there are reward slots or the list indexer throws.
		foreach (KeyValuePair<int, int> item in hFloorsData.HFloorsLevels.HFloorsLevelsList[hFloorsUnit.unitLevel].items)
		{
			list.Add(item.Key);
			list2.Add(item.Value);
		}
		for (int i = 0; i < hFloorsRewardItemPrefab.Length; i++)
		{
			hFloorsRewardItemPrefab[i].Initialization(list[i], list2[i], hFloorsData, hFloorsUnit.unitLevel);
		}
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.localeDictionary[hFloorsData.Title];
		stageLabel.text = Lang.localeDictionary["flash:1397573560652"];
		chooseRewardLabel.text = Lang.localeDictionary["flash:1518003632351"];
	}

	private void SetSprites()
	{
		mainSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		SpriteManager.MakeSpritePerfect(mainSprite, 225, 235);
	}

	private void UpdateWindow()
	{
		// The stage is shown 1-based: unitLevel 0 out of 5 levels reads "1/5".
		stageCountLabel.text = hFloorsUnit.unitLevel + 1 + "/" + levelsCount;
		clicksCount.text = hFloorsUnit.capacity + "/" + hFloorsData.HFloorsLevels.HFloorsLevelsList[hFloorsUnit.unitLevel].count;
		// Float division makes the fill a fraction, e.g. capacity 30 of count 120 gives 0.25.
		progressBar.fillAmount = (float)hFloorsUnit.capacity / (float)hFloorsData.HFloorsLevels.HFloorsLevelsList[hFloorsUnit.unitLevel].count;
		// Runs after the labels are set so that, once capacity reaches the count, it can replace
		// the clicks text with count/count instead of an overshooting value.
		CheckCompleteOneLevel();
	}

	public void BuyButtonFromHFloorsItem(int materialId)
	{
		// The capacity gain is the kick value for this material at the current level, and the unit
		// is saved before the bonus is generated.
		hFloorsUnit.capacity += hFloorsData.HFloorsKicks.HFloorsKicksList[hFloorsUnit.unitLevel].kicks[materialId];
		WorldManager.instance.UpdateUnit(hFloorsUnit.replace.unitIsland.name, hFloorsUnit);
		GenerateAndInstantiateKickBonus(materialId);
		CheckCompleteOneLevel();
		UpdateWindow();
	}

	public void AddButtonFromHFloorsItem(int materialId)
	{
		hFloorsUnit.capacity += hFloorsData.HFloorsKicks.HFloorsKicksList[hFloorsUnit.unitLevel].kicks[materialId];
		WorldManager.instance.UpdateUnit(hFloorsUnit.replace.unitIsland.name, hFloorsUnit);
		GenerateAndInstantiateKickBonus(materialId);
		CheckCompleteOneLevel();
		UpdateWindow();
	}

	private void CheckCompleteOneLevel()
	{
		// Reaching or passing the level's count puts reward slots into choose mode and switches
		// every material slot's button sprite.
		if (hFloorsUnit.capacity >= hFloorsData.HFloorsLevels.HFloorsLevelsList[hFloorsUnit.unitLevel].count)
		{
			UpdateHFloorsRewardItem(true, false);
			UpdateHFloorsItem(false);
			clicksCount.text = hFloorsData.HFloorsLevels.HFloorsLevelsList[hFloorsUnit.unitLevel].count + "/" + hFloorsData.HFloorsLevels.HFloorsLevelsList[hFloorsUnit.unitLevel].count;
		}
	}

	public void CompleteOneLevel()
	{
		// The level is incremented first; once it equals levelsCount it is one past the last list
		// index, so the window only transforms the unit and closes, since reinitializing would
		// index beyond the level list. With 5 levels, finishing index 4 gives 5.
		hFloorsUnit.unitLevel++;
		UpdateHFloorsRewardItem(true, true);
		UpdateHFloorsItem(true);
		if (hFloorsUnit.unitLevel == levelsCount)
		{
			hFloorsUnit.TransformHFloorsToGolden();
			CloseWindow();
		}
		else
		{
			hFloorsUnit.UpdateUnit();
			InitializationHFloorsItems();
			InitializationHFloorsRewardItems();
			UpdateWindow();
		}
	}

	public void UpdateHFloorsRewardItem(bool isChooseReward, bool isTakeReward)
	{
		for (int i = 0; i < hFloorsRewardItemPrefab.Length; i++)
		{
			hFloorsRewardItemPrefab[i].UpdateItem(isChooseReward, isTakeReward);
		}
	}

	private void UpdateHFloorsItem(bool isTakeReward)
	{
		for (int i = 0; i < hFloorsItemPrefab.Length; i++)
		{
			hFloorsItemPrefab[i].UpdateButtonSprite(isTakeReward);
		}
	}

	private void GenerateAndInstantiateKickBonus(int materialId)
	{
		refBonus.Clear();
		// Treasures fills refBonus with item id to amount for this material's bonus entry; each
		// entry is added to Stock and flown from this window.
		Treasures.instance.Generate(hFloorsData.HFloorsKicks.HFloorsKicksList[hFloorsUnit.unitLevel].bonus[materialId], false, ref refBonus, Treasures.TreasureType.SIMPLE);
		foreach (KeyValuePair<int, int> item in refBonus)
		{
			Stock.instance.Add(item.Key, item.Value);
			MakeFly(item.Key, base.transform, 0f);
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		// contentParams must hold an int under "sid" and an HFloors under "unit"; the casts throw
		// otherwise.
		Initialization((int)contentParams["sid"], (HFloors)contentParams["unit"]);
		base.transform.localScale = new Vector3(0.94f, 0.94f, 1f);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// The main sprite reference is cleared on close.
		mainSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);
	}
}
