/*
 * Shows how many of a material are in stock against a required count and offers buying the
 * shortfall with material 3 or searching for it. Initialization loads the material data, fills the
 * labels and sprite, then works out the cost text and which buttons show. BuyButton pays for
 * exactly the missing amount and adds it to stock. It then refreshes the view and raises BuyEvent
 * for subscribers, even when the purchase window opened instead.
 */
using System;
using System.Linq;
using UnityEngine;

public class MaterialsPriceItem : MonoBehaviour
{

    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel buyButtonTitleLabel;
    [SerializeField]
    private UILabel buyButtonCountLabel;
    [SerializeField]
    private UILabel addButtonTitleLabel;
    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private GameObject searchButton;
    [SerializeField]
    private GameObject addButton;
    [SerializeField]
    private GameObject markSprite;
    [SerializeField]
    private UI2DSprite materialSprite;
    [SerializeField]
    private ClickTipOnCollider clickTip;

    private GameDataModel.MaterialsData materialData;
    private int sid;
    private int count;

    public event Action BuyEvent;

    public void Initialization(int sid, int count)
    {
        this.sid = sid;
        this.count = count;

        materialData = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
 
        SetLocales();
        SetSprites();
        UpdateActionItem();
        CheckCount();

        clickTip.Initialization(gameObject, sid, true);
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary[materialData.Title];
        buyButtonTitleLabel.text = Lang.localeDictionary["flash:1382952379751"];
        addButtonTitleLabel.text = Lang.localeDictionary["flash:1518003947560"];
    }

    private void SetSprites()
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
    }

    private void UpdateActionItem()
    {
        // Shows stock over the required count; 2 in stock of 5 gives "2/5".
        countLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + count;
        if(materialData.Price.Count > 0)
        {
            // The cost is the first price value times the shortfall, so price 10 with 2 of 5 held
            // gives 30. A material with no price gets an empty label.
            buyButtonCountLabel.text = (materialData.Price[materialData.Price.Keys.FirstOrDefault()] * (count - Stock.instance.GetMaterialCount(sid))).ToString();
        }
        else
        {
            buyButtonCountLabel.text = string.Empty;
        }
    }

    private void CheckCount(bool isAlreadyAdd = false)
    {
        // Holding at least the required count hides buy and search and shows the check mark.
        bool isAlreadyHave = Stock.instance.GetMaterialCount(sid) >= count ? true : false;

        NGUITools.SetActive(buyButton, !isAlreadyHave);
        NGUITools.SetActive(searchButton, !isAlreadyHave);
        NGUITools.SetActive(markSprite, isAlreadyHave);
    }

    public void BuyButton()
    {
        // Only the shortfall is priced: price 10 with 2 of 5 held costs 30 and adds 3.
        int remains = count - Stock.instance.GetMaterialCount(sid);
        int price = materialData.Price[materialData.Price.Keys.FirstOrDefault()] * remains;
        if (Stock.instance.GetMaterialCount(3) < price)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else
        {
            StatData d = new StatData()
            {
                StatType = StatisticType.objects,
                Controller = sid.ToString(),
                Action = "buy",
                Sid = sid.ToString()
            };

            Stock.instance.Take(3, price, d);
            Stock.instance.Add(sid, remains);
        }

        // Refreshes buttons and cost after either branch, so a buy that opened the purchase window
        // leaves them as they were.
        CheckCount();
        UpdateActionItem();

        if(BuyEvent != null)
        {
            BuyEvent();
        }
    }

    public void SearchButton()
    {
        SoundManager.Instance.PlaySingle("Click");
        Others.FindUtil.Find(sid, null);
    }

}
