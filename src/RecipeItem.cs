/*
 * One ingredient slot of a recipe, showing the material, how many are held against how many are
 * needed, and a buy price for the shortfall. The shortfall is max(0, need − held): need 5 and held
 * 2 give 3, priced at 3 × buyPrice. While enabled, the slot follows stock updates to refresh its
 * labels and follows craft clicks to pulse its outline. A short tap searches for the material, and
 * the buy button spends stock item 3 to add the shortfall.
 */
using System.Collections;
using UnityEngine;

public class RecipeItem : MonoBehaviour
{
	public GameObject plus;

	public UI2DSprite materialSprite;

	public UI2DSprite outlineSprite;

	public GameObject buyButton;

	public UILabel priceLabel;

	public UILabel titleLabel;

	public UILabel haveNeedCountLabel;

	public UILabel buyButtonLabel;

	private int sid;

	private int buyPrice;

	/// <summary>
	/// _needCount, _haveCount and _notEnoughCount are set in Initialization and recomputed in
	/// RefreshRecipeItem.
	/// </summary>
	private int _needCount;

	private int _haveCount;

	private int _notEnoughCount;

	private bool isPressed;

	public void Initialization(int sid, int needCount, int buyPrice)
	{
		this.sid = sid;
		_needCount = needCount;
		this.buyPrice = buyPrice;
		_haveCount = Stock.instance.GetMaterialCount(sid);
		_notEnoughCount = Mathf.Max(0, _needCount - _haveCount);
		materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		SpriteManager.MakeSpritePerfect(materialSprite, 78, 78);
		outlineSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		SpriteManager.MakeSpritePerfect(outlineSprite, 78, 78);
		SetLocales();
		NGUITools.SetActive(outlineSprite.gameObject, true);
	}

	private void RefreshRecipeItem()
	{
		_haveCount = Stock.instance.GetMaterialCount(sid);
		_notEnoughCount = Mathf.Max(0, _needCount - _haveCount);
		priceLabel.text = (_notEnoughCount * buyPrice).ToString();
		haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + _needCount;
		// When the stock already covers the need, the buy button is hidden whatever the price.
		if (Stock.instance.CheckMaterial(sid, _needCount))
		{
			NGUITools.SetActive(buyButton, false);
		}
		else
		{
			// _notEnoughCount is recomputed from the current stock above, so the price follows
			// the label.
			NGUITools.SetActive(buyButton, _notEnoughCount * buyPrice > 0);
		}
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.GetTitle(sid);
		haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + _needCount;
		priceLabel.text = (_notEnoughCount * buyPrice).ToString();
		buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];
		if (_notEnoughCount * buyPrice > 0)
		{
			NGUITools.SetActive(buyButton, true);
		}
		else
		{
			NGUITools.SetActive(buyButton, false);
		}
	}

	/// <summary>
	/// With buyPrice 4 and a shortfall of 3 the cost is 12. Too little of item 3 opens the purchase
	/// window, a cost over 1000 asks for confirmation first, and any other cost buys straight away.
	/// </summary>
	public void BuyMaterialsButton()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (Stock.instance.GetMaterialCount(3) < buyPrice * _notEnoughCount)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3);
		}
		else if (buyPrice * _notEnoughCount > 1000)
		{
			WindowManager.instance.helper.OpenConfirmWindow(3, buyPrice * _notEnoughCount, ConfirmedBuyMaterials);
		}
		else
		{
			ConfirmedBuyMaterials();
		}
	}

	/// <summary>
	/// Uses the shortfall from the last initialization or refresh. It shows the cost as a negative
	/// hint, takes item 3 and adds exactly the missing amount of this material.
	/// </summary>
	public void ConfirmedBuyMaterials()
	{
		PurchaseTip.InitHint(buyButton.transform, buyPrice * _notEnoughCount * -1);
		StatData statData = new StatData();
		statData.StatType = StatisticType.objects;
		statData.Controller = "stock";
		statData.Action = "buy";
		statData.CountStat = _notEnoughCount;
		statData.Sid = sid.ToString();
		Stock.instance.Take(3, buyPrice * _notEnoughCount, statData);
		Stock.instance.Add(sid, _notEnoughCount);
		haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + _needCount;
		NGUITools.SetActive(buyButton, false);
	}

	/// <summary>
	/// Each press shows the tooltip for 60 seconds and restarts ClickWait, so only the most recent
	/// press is timed.
	/// </summary>
	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			isPressed = true;
			UIWidget component = GetComponent<UIWidget>();
			Vector2 size = new Vector2(component.width, component.height);
			ToolTipManager.instance.showTime = 60f;
			ToolTipManager.instance.ShowToolTipBySid(base.gameObject, sid.ToString(), size, new Vector2(0f, 1f));
			StopCoroutine("ClickWait");
			StartCoroutine("ClickWait");
		}
		else
		{
			isPressed = false;
		}
	}

	/// <summary>
	/// If the press has already been released after 0.2 seconds, it counts as a tap and runs
	/// Search.
	/// </summary>
	private IEnumerator ClickWait()
	{
		yield return new WaitForSeconds(0.2f);
		if (!isPressed)
		{
			Search();
		}
	}

	public void Search()
	{
		// Searching does nothing while the tutorial is running.
		if (!WorldManager.instance.IsTutorial)
		{
			SoundManager.Instance.PlaySingle("Click");
			global::Others.FindUtil.Find(sid);
		}
	}

	private void MakeItemOutline()
	{
		if (!Stock.instance.CheckMaterial(sid, _needCount))
		{
			iTween.PunchScale(outlineSprite.gameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "time", 0.55f, "easetype", iTween.EaseType.easeOutElastic));
		}
	}

	/// <summary>
	/// The subscriptions are paired with OnDisable so that only enabled slots react to the static
	/// events.
	/// </summary>
	private void OnEnable()
	{
		RecipePanel.OnCraftClickButton += MakeItemOutline;
		Stock.OnStockUpdate += RefreshRecipeItem;
	}

	private void OnDisable()
	{
		RecipePanel.OnCraftClickButton -= MakeItemOutline;
		Stock.OnStockUpdate -= RefreshRecipeItem;
	}
}
