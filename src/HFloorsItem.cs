/*
 * Shows one material needed for a floor level and lets the player add it from stock, buy it with
 * material 3, or search for it. Add and buy are reported to the owning HFloorsWindow.
 * Initialization loads material data by sid and floor data by hFloorsSid, then reads that level's
 * kicks and buy tables at currentLevel and materialId. Every button handler does nothing while
 * isTakeReward is false; UpdateButtonSprite sets that flag together with gray or colored button
 * sprites.
 */
using System.Linq;
using UnityEngine;

public class HFloorsItem : MonoBehaviour
{
    [SerializeField]
    private HFloorsWindow hFloorsWindow;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel priceCountLabel;
    [SerializeField]
    private UILabel addButtonLabel;
    [SerializeField]
    private UILabel searchButtonLabel;
    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private GameObject addButton;
    [SerializeField]
    private GameObject searchButton;
    [SerializeField]
    private UI2DSprite materialSprite;
    [SerializeField]
    private UISprite addButtonSprite;
    [SerializeField]
    private UISprite buyButtonSprite;
    [SerializeField]
    private UISprite searchButtonSprite;
    [SerializeField]
    private ClickTipOnCollider clickTip;

    private GameDataModel.MaterialsData materialData;
    private GameDataModel.HFloorsData hFloorsData;
    private int sid;
    private int currentLevel;
    private int materialId;

    private bool isAlreadyInStock;
    private bool isMaterialForBuy;
    private bool isTakeReward;

    /// <summary>
    /// sid is the material shown, currentLevel indexes the level list, and materialId indexes the
    /// per-level kicks and buy lists. The closing UpdateButtonSprite(true) leaves the buttons
    /// usable after setup.
    /// </summary>
    public void Initialization(int sid, int hFloorsSid, int currentLevel, int materialId)
    {
        this.sid = sid;
        this.currentLevel = currentLevel;
        this.materialId = materialId;

        materialData = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
        hFloorsData = GameData.GetModel<GameDataModel.HFloorsDataModel>().GetData(hFloorsSid);

        clickTip.Initialization(gameObject, sid, true);

        SetSprites(sid);
        SetLocales();
        UpdateItem();
        UpdateButtonSprite(true);
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary[materialData.Title];
        addButtonLabel.text = Lang.localeDictionary["flash:1516716602408"];
        // The price shown is the value under the first key of the Price dictionary; the key itself
        // is not used here.
        priceCountLabel.text = materialData.Price[materialData.Price.Keys.FirstOrDefault()].ToString();
        searchButtonLabel.text = Lang.localeDictionary["flash:1405687705056"];
        // Shows the required count from the kicks list; a kicks value of 4 gives "x4".
        countLabel.text = "x" + hFloorsData.HFloorsKicks.HFloorsKicksList[currentLevel].kicks[materialId];
    }

    private void SetSprites(int sid)
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(materialSprite, 110, 110);
    }

    public void UpdateButtonSprite(bool isTakeReward)
    {
        this.isTakeReward = isTakeReward;

        addButtonSprite.spriteName = isTakeReward ? "YellowBttn64" : "GrayBttn64";
        buyButtonSprite.spriteName = isTakeReward ? "GreenBttn64" : "GrayBttn64";
        searchButtonSprite.spriteName = isTakeReward ? "YellowBttn64" : "GrayBttn64";
    }

    private void UpdateItem()
    {
        // A buy flag of 1 makes the material bought directly, so only the buy button shows.
        // Otherwise the search button shows while the material is missing from stock, and the add
        // button shows once it is there.
        isMaterialForBuy = hFloorsData.HFloorsKicks.HFloorsKicksList[currentLevel].buy[materialId] == 1 ? true : false;

        if (isMaterialForBuy)
        {
            NGUITools.SetActive(searchButton, !isMaterialForBuy);
            NGUITools.SetActive(addButton, !isMaterialForBuy);
            NGUITools.SetActive(buyButton, isMaterialForBuy);
        }
        else
        {
            isAlreadyInStock = Stock.instance.CheckMaterial(sid);

            NGUITools.SetActive(searchButton, !isAlreadyInStock);
            NGUITools.SetActive(addButton, isAlreadyInStock);
            NGUITools.SetActive(buyButton, isMaterialForBuy);
        }
    }

    public void SearchButton()
    {
        if(!isTakeReward)
        {
            return;
        }

        SoundManager.Instance.PlaySingle("Click");
        Others.FindUtil.Find(sid, null);
    }

    public void BuyButton()
    {
        if (!isTakeReward)
        {
            return;
        }

        // If the stock of material 3 is below the price, the purchase window for 3 opens and
        // nothing is taken. In either case the window is then told a buy happened for this
        // materialId.
        if (Stock.instance.GetMaterialCount(3) < materialData.Price[materialData.Price.Keys.FirstOrDefault()])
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

            // Takes the price from material 3, with statistics recording a buy of this sid.
            Stock.instance.Take(3, materialData.Price[materialData.Price.Keys.FirstOrDefault()], d);
        }

        hFloorsWindow.BuyButtonFromHFloorsItem(materialId);
    }

    public void AddButton()
    {
        if(!isTakeReward)
        {
            return;
        }

        // Reports the add, removes one unit of the material from stock, then recomputes which
        // buttons show, since the stock may now have run out.
        hFloorsWindow.AddButtonFromHFloorsItem(materialId);
        Stock.instance.Take(sid, 1);
        UpdateItem();
    }

}
