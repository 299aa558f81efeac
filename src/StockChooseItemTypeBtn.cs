/*
 * Acts as one category tab of the stock window. InitButton binds the tab to a GameDataType and
 * sets its icon. It also shows a badge counting newly placed items whose sids belong to that
 * category. OnClick resets the window's first index and selects the category. MakeActive and
 * MakeUnactive swap the backing sprite and depth and shift it by ActivePositionOffset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StockChooseItemTypeBtn : MonoBehaviour {
	public UISprite BackgroundSprite;
	public UISprite IconSprite;
	public UISprite CounterBack;
	public UILabel CounterLabel;

	public int BackgroundSpriteDepth_Active = 30;
	public int BackgroundSpriteDepth_Inactive = 15;

	public string BackgroundSpriteActiveName = "ActiveTab";
	public string BackgroundSpriteInactiveName = "Tab";

	public Vector3 ActivePositionOffset = new Vector3(0,4,0);

	private GameDataType _stockItemType;

	public GameDataType StockItemType
	{
		get { return _stockItemType; }
	}

	public StockWindow StockWindow
	{
		get { return (StockWindow)WindowManager.instance.GetWindow(WindowUtility.stockWindow); }
	}

	public void InitButton(GameDataType itemType)
	{
		string spriteName = string.Empty;
		StockWindow.IconsSpriteNames.TryGetValue(itemType, out spriteName);
		IconSprite.spriteName = spriteName;
		IconSprite.MakePixelPerfect();

		_stockItemType = itemType;

		int newItemsCount = 0;

		var ItemsList = WindowManager.instance.GetWindow<global::StockWindow>(WindowUtility.stockWindow).StockItemsList;
		// The loop walks a copy, so removing entries from dictNewPlacedBuildings does not change
		// the collection being enumerated.
		var dictShopItems = new Dictionary<int, int>(TopPanel.GetNewPlacedBuildings());

		var dictNewPlacedBuildings = TopPanel.GetNewPlacedBuildings();

		foreach (var item in dictShopItems)
		{
			// Adds the new-item count for each sid found in this category's list. For example, two
			// matching sids with 1 and 3 new items give a badge of 4.
			bool isSelectedItem = ItemsList[itemType].Exists(x => x.Key == item.Key);
			if (isSelectedItem)
			{
				newItemsCount += item.Value;
				dictNewPlacedBuildings.Remove(item.Key);
			}
		}

		NGUITools.SetActive(CounterBack.gameObject, newItemsCount > 0);
		CounterLabel.text = newItemsCount.ToString();
	}

	public void MakeActive()
	{		
		SoundManager.Instance.PlaySingle("Click");

		SetSpriteActive();
	}
	
	public void MakeUnactive()
	{
		SetSpriteInactive();
	}

	public void OnClick()
	{
		StockWindow.IndexFirstShopItem = 0;
		// The category is selected immediately and again after 0.05 seconds through WaitTab.
		StartCoroutine(WaitTab());
		
		StockWindow.IsSwitchedTab = true;
		StockWindow.OnChooseItemCategory(StockItemType);


	}
	
	IEnumerator WaitTab()
	{
		yield return new WaitForSeconds(0.05f);
		StockWindow.IsSwitchedTab = true;
		StockWindow.OnChooseItemCategory(StockItemType);
	}

	public void SetSpriteActive()
	{
		BackgroundSprite.spriteName = BackgroundSpriteActiveName;
		BackgroundSprite.depth = BackgroundSpriteDepth_Active;
		BackgroundSprite.MakePixelPerfect();

		string spriteName = string.Empty;
		StockWindow.IconsSpriteNames.TryGetValue(StockItemType, out spriteName);
		IconSprite.spriteName = spriteName;
		IconSprite.MakePixelPerfect();

		// The offset is added here and subtracted on deactivation, so active and inactive calls
		// must alternate or the tab drifts.
		BackgroundSprite.transform.localPosition += ActivePositionOffset;
	}

	public void SetSpriteInactive()
	{
		BackgroundSprite.spriteName = BackgroundSpriteInactiveName;
		BackgroundSprite.depth = BackgroundSpriteDepth_Inactive;
		BackgroundSprite.MakePixelPerfect();

		IconSprite.MakePixelPerfect();

		BackgroundSprite.transform.localPosition -= ActivePositionOffset;

	}
}
