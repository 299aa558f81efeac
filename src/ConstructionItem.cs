/*
 * Drives one row of a construction requirement list, showing a material's icon, name, held/needed
 * count and a buy button for any shortage. Initialization fills the row and subscribes to window
 * events that punch or highlight the buttons while the need is unmet. BuyMaterials routes a
 * purchase: sids 2, 3 and 4 go to a purchase window. Other materials are paid for in material 3,
 * after a confirmation when the price exceeds 1000. A short tap on the row searches for the
 * material, while holding it shows its tooltip.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System;
using System.Linq;

public class ConstructionItem : MonoBehaviour, ISortable
{
	public GameObject buyButton;
	
	public GameObject searchButton;
	
	public GameObject glow;

    public GameObject substrate;
    
	public JsonData data;

	public UI2DSprite itemSprite;
	
	public UILabel buyPriceLabel;
	
	public UILabel haveNeedCountLabel;

    public UILabel nameLabel;
    
	private int sid;
	
	private int needCount;
	
	private int buyPrice;
	
	public bool isEnough;

    private bool isPressed;

    public UILabel buyButtonLabel;

    public int SortOrder { get; set; }

	public void Initialization(int sid, int needCount, bool isEnough, int sort = 0)
    {
        // The buy label is set first, because the special-sid branch below repositions it.
        buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];

        SortOrder = sort;

		this.isEnough = isEnough;

        SingleWindow.InactiveButtonClick += PunchButton;
        TreasureFlightWindow.InactiveButtonClick += PunchButton;
		
		this.sid = sid;
		
		this.needCount = needCount;
		
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        
        SpriteManager.MakeSpritePerfect(itemSprite, 98, 84);

        // Shows or hides the buy button and subscribes the highlight while the need is unmet. The
        // shortage check further down sets the final button state.
        if (!isEnough)
        {
            NGUITools.SetActive(buyButton, true);
            SingleWindow.InactiveButtonClick += HighlightItemButtons;
        }
        else
        {
            SingleWindow.InactiveButtonClick -= HighlightItemButtons;
			NGUITools.SetActive(buyButton, false);
		}
        
        haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + needCount;

        GameDataModel.MaterialsData matData = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
        if (matData.Price != null && matData.Price.Count > 0)
        {
            // Only the first price entry's value is used as the unit price; a material without
            // prices keeps its previous buyPrice.
            buyPrice = matData.Price.First().Value;
        }

        if (needCount - Stock.instance.GetMaterialCount(sid) > 0)
		{
			// The button shows the cost of the shortage only; for example need 10, have 4 and a
			// price of 5 show 30. It is hidden when the price is 0.
			buyPriceLabel.text = ((needCount - Stock.instance.GetMaterialCount(sid)) * buyPrice).ToString();	
			NGUITools.SetActive(buyButton, buyPrice > 0);
		}
		else
		{
			NGUITools.SetActive(buyButton, false);
		}

        nameLabel.text = Lang.GetTitle(sid);

        // Sids 2, 3 and 4 are never bought directly. Their price is zeroed, the buy button's
        // second child is hidden, the label is centred and search is turned off.
        if (sid == 4 || sid == 2 || sid == 3)
        {
            buyPrice = 0;

            NGUITools.SetActive(buyButton.transform.GetChild(1).gameObject, false);

            buyButtonLabel.transform.localPosition = new Vector3(0, 0, 0);

            NGUITools.SetActive(searchButton, false);
        }

    }
	
	public int GetPriceForAllNeedCount()
	{
		// This goes negative when stock exceeds the need, since the shortage is not clamped at
		// zero.
		int price = (needCount - Stock.instance.GetMaterialCount(sid)) * buyPrice;
		return price;
	}
    
    void PunchButton()
    {
        // The punch and glow play only while the item still lacks stock.
        if (!isEnough)
        {
            iTween.PunchScale(buyButton, iTween.Hash("y", 0.2f, "x", 0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));

            NGUITools.SetActive(glow, true);
            glow.GetComponent<TweenAlpha>().ResetToBeginning();
            glow.GetComponent<TweenScale>().ResetToBeginning();

            glow.GetComponent<TweenAlpha>().PlayForward();
            glow.GetComponent<TweenScale>().PlayForward();
        }
        else
            return;
    }
    
    public void OffShine()
    {
        NGUITools.SetActive(glow, false);
    }

	public void RefreshItem()
    {
		haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + needCount;
		
		// Once the need is met, the row stays marked enough; a later drop in stock does not bring
		// the button back here.
		if (Stock.instance.GetMaterialCount(sid) >= needCount)
        {
			isEnough = true;
            NGUITools.SetActive(buyButton, false);
		}
	}

    public void BuyMaterials()
    {
        SoundManager.Instance.PlaySingle("Click");

        // Removing before adding keeps RefreshItem registered once, however many times the button
        // is pressed.
        Stock.OnStockUpdate -= RefreshItem;
        Stock.OnStockUpdate += RefreshItem;

        switch (sid)
        {
            case 2:
                WindowManager.instance.helper.OpenPurchaseWindow(2);
                return;
            case 4:
                WindowManager.instance.helper.OpenPurchaseWindow(4);
                return;
            case 3:
                WindowManager.instance.helper.OpenPurchaseWindow(3);
                return;
        }

        int price = buyPrice * (needCount - Stock.instance.GetMaterialCount(sid));
        // Material 3 is what other materials are paid with, so a shortfall opens its purchase
        // window instead.
        if (Stock.instance.GetMaterialCount(3) < price)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else if (price > 1000)
        {
            WindowManager.instance.helper.OpenConfirmWindow(3, price, ConfirmedBuy);
        }
        else
        {
            ConfirmedBuy();
        }
    }
    
    public void ConfirmedBuy()
    {
        // Each amount below recomputes the shortage from live stock, so the order matters. The
        // hint and the payment must come before Add, after which the shortage is zero. Example:
        // need 10, have 4 and a price of 5 show -30, take 30 of material 3, then add 6.
        PurchaseTip.InitHint(buyButton.transform, buyPrice * (needCount - Stock.instance.GetMaterialCount(sid)) * -1);

        StatData stats = new StatData()
        {
            StatType = StatisticType.objects,
            Controller = "stock",
            Action = "buy",
            CountStat = needCount - Stock.instance.GetMaterialCount(sid),
            Sid = sid.ToString()
        };
        Stock.instance.Take(3, buyPrice * (needCount - Stock.instance.GetMaterialCount(sid)),stats);

		Stock.instance.Add(sid, needCount - Stock.instance.GetMaterialCount(sid));

		haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + needCount;

		NGUITools.SetActive(buyButton, false);

        SingleWindow.InactiveButtonClick -= HighlightItemButtons;
        SingleWindow.InactiveButtonClick -= HighlightItemButtons;

        // RefreshItem is no longer needed, since the label was updated directly above.
        Stock.OnStockUpdate -= RefreshItem;
    }

    void OnDestroy()
    {
        Stock.OnStockUpdate -= RefreshItem;
        SingleWindow.InactiveButtonClick -= PunchButton;
        TreasureFlightWindow.InactiveButtonClick -= PunchButton;
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            isPressed = true;

            ToolTipManager.instance.showTime = 60f;
            if (sid == 2 || sid == 3 || sid == 4)
            {
                // Sids 2, 3 and 4 get a tooltip without description and with a size of -1, while
                // others get a description at size 24.
                ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, sid.ToString(), Vector2.one, new Vector2(0, 40), false, -1);
            }
            else
            {
                ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, sid.ToString(), Vector2.one, new Vector2(0, 40), true, 24);
            }

            // Stopping by name first restarts the wait on each press.
            StopCoroutine("ClickWait");
			StartCoroutine("ClickWait");
        }
        else
        {
            isPressed = false;
        }
    }

    private IEnumerator ClickWait()
    {
        yield return new WaitForSeconds(0.1f);
        // A release within 0.1 seconds counts as a tap and triggers a search, while a longer hold
        // only shows the tooltip.
        if(!isPressed)
        {
			Search();
		}
    }

    public void Search()
    {
		// Searching is disabled during the tutorial.
		if(WorldManager.instance.IsTutorial)
		{
			return;
		}

        SoundManager.Instance.PlaySingle("Click");
        Others.FindUtil.Find(sid);
    }

    public void HighlightItemButtons()
    {
        if (substrate != null)
        {
            {
                substrate.SetActive(true);
                substrate.GetComponent<TweenScale>().ResetToBeginning();
                substrate.GetComponent<TweenScale>().PlayForward();
            }
        }
    }

    void OnEnable(){
		// Highlighting follows the enabled state, so a hidden row does not react to clicks on
		// inactive window buttons.
		if (!isEnough) {
			SingleWindow.InactiveButtonClick += HighlightItemButtons;		
		}
	}
	
	void OnDisable(){
        SingleWindow.InactiveButtonClick -= HighlightItemButtons;
    }
}
