/*
 * Fills the paid side of a barter row and lets the player buy the missing amount. Init caches the
 * sid, the required count and the first listed unit price, then shows "have/need" and the buy
 * button. Buying spends material 3 and tops the stock up to exactly the required count.
 */
using System.Linq;
using UnityEngine;

public class BarterWantItem : MonoBehaviour
{
	public UILabel titleLabel;
	public UI2DSprite itemSprite;
	public UILabel countLabel;
	public GameObject button;
	public UILabel buttonLabel;
	public TweenScale btnSubstrate;
	public TweenScale searchButtonSubstrate;
	int buyAllPrice = 0;
	int buyOnePrice = 0;
	int sid = 0;
	int count;
	
	public void Init(int sid, int count)
	{
		this.sid = sid;
		this.count = count;
		
		// Only the first entry of the Price collection is read as the unit price.
		GameDataModel.MaterialsData matModel = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
		
		this.titleLabel.text = Lang.GetTitle(sid);
		if (matModel.Price.Count > 0)
		{
			this.buyOnePrice = matModel.Price.First().Value;
		}
		this.itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		SpriteManager.MakeSpritePerfect(this.itemSprite, 120, 120);
		
		this.itemSprite.GetComponent<ClickTipOnCollider>().Initialization(base.transform.parent.parent.parent.gameObject, sid, true, true, null);
		
		CheckButtonState();
		CheckButtonIfPriseNull(matModel);
	}
	
	void CheckButtonState()
	{
		this.countLabel.text = Stock.instance.GetMaterialCount(this.sid) + "/" + this.count;
		if(this.count > Stock.instance.GetMaterialCount(this.sid))
		{
			NGUITools.SetActive(this.button, true);
			// Price covers only the shortfall: need 5, have 2, unit price 10 gives (5 - 2) * 10 =
			// 30.
			this.buyAllPrice = (this.count - Stock.instance.GetMaterialCount(this.sid)) * this.buyOnePrice;
			this.buttonLabel.text = this.buyAllPrice.ToString();
		}
		else
		{
			NGUITools.SetActive(this.button, false);
		}
	}
	
	/// <summary>
	/// Runs after CheckButtonState, so a material with no price has its button hidden even when
	/// stock is short.
	/// </summary>
	void CheckButtonIfPriseNull(GameDataModel.MaterialsData matModel)
	{
		if(matModel.Price.Count < 1)
		{
			NGUITools.SetActive(this.button, false);
		}
	}
	//buy missing resource
	public void BuyItem()
	{
		SoundManager.Instance.PlaySingle("Click");
		// If material 3 is short the purchase window opens; totals over 1000 ask for confirmation,
		// smaller ones buy at once.
		if(Stock.instance.GetMaterialCount(3) < this.buyAllPrice)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
		}
		else
		{
			if(this.buyAllPrice > 1000)
			{
				WindowManager.instance.helper.OpenConfirmWindow(3, this.buyAllPrice, ConfirmedBuy);
			}
			else
			{
				ConfirmedBuy();
			}
		}
	}
	
	public void ConfirmedBuy()
	{
		StatData statData = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "stock",
			Action = "buy",
			CountStat = this.count,
			Sid = this.sid.ToString()
		};
		PurchaseTip.InitHint(button.transform, this.buyAllPrice * -1, false);
		Stock.instance.Take(3, this.buyAllPrice, statData);
		// Adds only the difference from the current count, so the stock ends exactly at the
		// required count.
		Stock.instance.Add(this.sid, this.count - Stock.instance.GetMaterialCount(this.sid));
		CheckButtonState();
	}

	public void onSearch()
	{
		Others.FindUtil.Find(sid, null);
	}
}
