/*
 * A row in the production window for one crafting recipe. Initialization copies the CraftingData
 * and fills in the sprite, labels, lock state and food counter. It reads the Building component of
 * RaycastThrow's picked unit, which must be set at that point. Update polls the widget's
 * visibility and raises OnChangeVisible when it changes. RecipeButtonClick passes clicks to the
 * parent ProductionWindow, as a locked click or a recipe click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

public class ProductionItem : MonoBehaviour, ISortable
{
	public ClickTipOnCollider clickTip;

	public UISprite backSprite;

	[SerializeField]
	private GameObject foodOutObject;

	[SerializeField]
	private GameObject wheel;

	[SerializeField]
	private GameObject clock;

	[SerializeField]
	private GameObject button;

	[SerializeField]
	private GameObject lockButton;

	[SerializeField]
	private GameObject lockSprite;

	[SerializeField]
	private UILabel lockTitleLabel;

	[SerializeField]
	private UILabel lockTimeLabel;

	[SerializeField]
	private UILabel countLabel;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel recipeButtonLabel;

	[SerializeField]
	private UILabel timeLabel;

	[SerializeField]
	private UI2DSprite itemSprite;

	public int sidOut;

	private int fId;

	private int productTime;

	private int count;

	private ProductionWindow parentWindow;

	public CraftingData craftData;

	/// <summary>
	/// First UIWidget found under this item; the Visible property reads it.
	/// </summary>
	private UIWidget _UIWidget;

	public GameObject backShine;

	public TweenAlpha backShineAlphaTween;

	/// <summary>
	/// Last visibility seen by Update, used to detect changes.
	/// </summary>
	private bool isVisible;

	public bool isKitchen;

	private UIButton btn;

	public int SortOrder { get; set; }

	public event Action OnChangeVisible;

	/// <summary>
	/// The order of the calls matters. ShowFoodCount may show the food counter, and then CheckItems
	/// hides it for a locked recipe and CheckKitchen hides it for a building that is not a kitchen.
	/// </summary>
	public void Initialization(CraftingData craftingData)
	{
		craftData = craftingData;
		fId = craftData.ID;
		parentWindow = GetComponentInParent<ProductionWindow>();
		_UIWidget = GetComponentInChildren<UIWidget>();
		sidOut = craftData.Out;
		productTime = craftData.Time;
		count = craftData.Count;
		clickTip.Initialization(base.gameObject, sidOut, true, false, base.transform);
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(sidOut);
		SpriteManager.MakeSpritePerfect(itemSprite, 90, 80);
		SetLocales();
		ShowFoodCount();
		CheckItems();
		CheckKitchen();
	}

	/// <summary>
	/// The first branch does nothing, so the only effect is that buildings which are not kitchens
	/// hide the food counter.
	/// </summary>
	private void CheckKitchen()
	{
		if (RaycastThrow.Instance.pickedUnit.GetComponent<Building>().isKitchen && craftData.Level < User.instance.userLevel)
		{
		}
		else if (!RaycastThrow.Instance.pickedUnit.GetComponent<Building>().isKitchen)
		{
			NGUITools.SetActive(foodOutObject, false);
		}
	}

	private void CheckItems()
	{
		// The lock is strict: a recipe at exactly the user's level is available. A locked recipe
		// shows its required level and a semi-transparent sprite.
		if (craftData.Level > User.instance.userLevel)
		{
			NGUITools.SetActive(button, false);
			NGUITools.SetActive(lockButton, true);
			NGUITools.SetActive(foodOutObject, false);
			NGUITools.SetActive(countLabel.gameObject, true);
			NGUITools.SetActive(lockTitleLabel.gameObject, true);
			NGUITools.SetActive(lockTimeLabel.gameObject, true);
			NGUITools.SetActive(lockSprite, true);
			lockTimeLabel.text = craftData.Level.ToString();
			itemSprite.color = Colors.HexToColor("#FFFFFF64");
		}
		else
		{
			NGUITools.SetActive(button, true);
			NGUITools.SetActive(lockButton, false);
			NGUITools.SetActive(countLabel.gameObject, true);
			NGUITools.SetActive(lockTitleLabel.gameObject, false);
			NGUITools.SetActive(lockSprite, false);
			NGUITools.SetActive(lockTimeLabel.gameObject, false);
			itemSprite.color = Colors.HexToColor("#FFFFFFFF");
		}
	}

	/// <summary>
	/// Only "Luckybag" materials give a count: every value in every entry of LuckyBagItems is
	/// summed, so [{5:2, 7:3}, {9:1}] gives 6. Any other type gives 0, which hides the counter.
	/// </summary>
	private void ShowFoodCount()
	{
		int num = 0;
		MaterialsData material = GameData.GetModel<MaterialsDataModel>().GetMaterial(sidOut);
		if (material.Type == "Luckybag")
		{
			for (int i = 0; i < material.LuckyBagItems.Count; i++)
			{
				foreach (int key in material.LuckyBagItems[i].Keys)
				{
					num += material.LuckyBagItems[i][key];
				}
			}
		}
		if (num > 0)
		{
			NGUITools.SetActive(foodOutObject, true);
			foodOutObject.GetComponentInChildren<UILabel>().text = num.ToString();
		}
		else
		{
			NGUITools.SetActive(foodOutObject, false);
		}
	}

	private void SetLocales()
	{
		// A count of 3 shows "x3"; a count of 1 or less shows nothing.
		if (count > 1)
		{
			countLabel.text = "x" + count;
		}
		else
		{
			countLabel.text = string.Empty;
		}
		lockTitleLabel.text = Lang.localeDictionary["flash:1504267819004"];
		titleLabel.text = Lang.GetTitle(sidOut);
		recipeButtonLabel.text = Lang.localeDictionary["flash:1493197005118"];
		// Times over 60 are formatted by TimeConverter. A time of 60 or less is shown as the
		// number followed by a localized suffix, for example 45 plus the suffix.
		if (productTime > 60)
		{
			int num = productTime / 60;
			int num2 = productTime - num * 60;
			if (num2 == 0)
			{
				timeLabel.text = TimeConverter.timeToCuts(productTime);
			}
			else
			{
				timeLabel.text = TimeConverter.timeToCuts(productTime);
			}
		}
		else
		{
			timeLabel.text = productTime + Lang.localeDictionary["flash:1382952379730"];
		}
	}

	/// <summary>
	/// SwitchToFull and SwitchToEmpty toggle the same group of objects in opposite directions. The
	/// empty state also shows the wheel and hides the food counter.
	/// </summary>
	public void SwitchToFull()
	{
		NGUITools.SetActive(countLabel.gameObject, true);
		NGUITools.SetActive(titleLabel.gameObject, true);
		NGUITools.SetActive(button, true);
		NGUITools.SetActive(lockButton, false);
		NGUITools.SetActive(clock, true);
		NGUITools.SetActive(itemSprite.gameObject, true);
		NGUITools.SetActive(wheel, false);
	}

	public void SwitchToEmpty()
	{
		NGUITools.SetActive(countLabel.gameObject, false);
		NGUITools.SetActive(titleLabel.gameObject, false);
		NGUITools.SetActive(button, false);
		NGUITools.SetActive(lockButton, true);
		NGUITools.SetActive(clock, false);
		NGUITools.SetActive(itemSprite.gameObject, false);
		NGUITools.SetActive(foodOutObject, false);
		NGUITools.SetActive(wheel, true);
	}

	public int GetFid()
	{
		return fId;
	}

	/// <summary>
	/// Polled every frame, so OnChangeVisible fires once for each change, including the first frame
	/// the widget becomes visible.
	/// </summary>
	public void Update()
	{
		if (isVisible != Visible)
		{
			isVisible = Visible;
			if (this.OnChangeVisible != null)
			{
				this.OnChangeVisible();
			}
		}
	}

	public bool Visible
	{
		get
		{
			// Counts as not visible when no UIWidget was found during Initialization.
			return _UIWidget != null && _UIWidget.isVisible;
		}
	}

	public void Highlight(bool light)
	{
	}

	private void OnDisable()
	{
		NGUITools.SetActive(backShine, false);
	}

	/// <summary>
	/// A coroutine, so it needs StartCoroutine. It waits 0.6 seconds, then shows the back shine and
	/// replays its alpha tween.
	/// </summary>
	public IEnumerator ShineItem()
	{
		yield return new WaitForSeconds(0.6f);
		NGUITools.SetActive(backShine, true);
		backShineAlphaTween.ResetToBeginning();
		backShineAlphaTween.PlayForward();
	}

	public void DisableGlow()
	{
		NGUITools.SetActive(backShine, false);
	}

	/// <summary>
	/// A locked recipe bounces and reports a locked click with a localized message. An unlocked
	/// recipe is passed on only when its id is positive.
	/// </summary>
	public void RecipeButtonClick()
	{
		if (craftData.Level > User.instance.userLevel)
		{
			iTween.PunchScale(base.gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
			parentWindow.LockedClick(fId, Lang.localeDictionary["flash:1507650987593"]);
		}
		else if (fId > 0)
		{
			parentWindow.RecipeButtonClick(fId);
		}
	}
}
