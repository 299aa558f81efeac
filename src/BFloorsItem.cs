/*
 * Shows one purchasable material in a list and switches its buttons among buy, search, add and an
 * added mark. Initialization loads the material record, fills sprite and labels, subscribes to the
 * static stock-update event and draws the first state; OnDisable removes that subscription. Buying
 * spends the currency under sid 3, at the value of the first entry in the material's Price
 * dictionary, and adds one of the material to stock. Adding hands the sid to the owning window.
 */
using System.Linq;
using GameDataModel;
using Others;
using UnityEngine;

public class BFloorsItem : MonoBehaviour
{
    /// <summary>
    /// Stock sid of the currency that BuyButton compares against and takes.
    /// </summary>
    private const int DonatSid = 3;

    [SerializeField] private BFloorsWindow bFloorsWindow;
    
    [SerializeField] private UILabel addButtonLabel;
    [SerializeField] private UILabel priceCountLabel;
    [SerializeField] private UI2DSprite materialSprite;
    [SerializeField] private GameObject buyButton;
    [SerializeField] private GameObject addButton;
    [SerializeField] private GameObject searchButton;
    [SerializeField] private GameObject Mark;
    [SerializeField] private ClickTipOnCollider clickTip;
    
    private int sid;
    
    private bool isAlreadyInStock;
    private bool isAlreadyAdd;

    private MaterialsData materialData;

    public void Initialization(int sid, bool isAlreadyAdd)
    {
        this.sid = sid;
        this.isAlreadyAdd = isAlreadyAdd;
        materialData = GameData.GetModel<MaterialsDataModel>().GetMaterial(sid);

        clickTip.Initialization(gameObject, sid);
        SetSprites(sid);
        SetLocales();
        Stock.OnStockUpdate += Stock_OnStockUpdate;
        UpdateItem(isAlreadyAdd);
    }

    private void Stock_OnStockUpdate()
    {
        // Once added, the item keeps its added look and ignores stock changes.
        if (isAlreadyAdd) return;
        UpdateItem(false);
    }

    private void SetSprites(int sid)
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(materialSprite, 110, 110);
    }

    private void SetLocales()
    {
        addButtonLabel.text = Lang.localeDictionary["flash:1516716602408"];
        // Shows the value under the first key of the Price dictionary, the same figure BuyButton
        // compares and takes.
        priceCountLabel.text = materialData.Price[materialData.Price.Keys.FirstOrDefault()].ToString();
    }

    private void UpdateItem(bool isAlreadyAdd)
    {
        // Added state: buy, add and search are hidden, the mark is shown and the sprite is full
        // white.
        if (isAlreadyAdd)
        {
            NGUITools.SetActive(buyButton, !isAlreadyAdd);
            NGUITools.SetActive(addButton, !isAlreadyAdd);
            NGUITools.SetActive(searchButton, !isAlreadyAdd);
            NGUITools.SetActive(Mark, isAlreadyAdd);
            materialSprite.color = isAlreadyAdd ? Colors.HexToColor("FFFFFFFF") : materialSprite.color = Colors.HexToColor("FFFFFF78");
        }
        else
        {
            // Not added: owning at least one shows Add; otherwise Buy and Search show and the
            // sprite turns semi-transparent.
            isAlreadyInStock = Stock.instance.CheckMaterial(sid);

            NGUITools.SetActive(buyButton, !isAlreadyInStock);
            NGUITools.SetActive(addButton, isAlreadyInStock);
            NGUITools.SetActive(searchButton, !isAlreadyInStock);
            NGUITools.SetActive(Mark, isAlreadyAdd);
            materialSprite.color = isAlreadyInStock ? Colors.HexToColor("FFFFFFFF") : materialSprite.color = Colors.HexToColor("FFFFFF78");
        }
    }

    public void BuyButton()
    {
        // Example: a price of 5 with 3 currency opens the purchase window for the currency and
        // changes nothing in stock.
        if (Stock.instance.GetMaterialCount(DonatSid) <
            materialData.Price[materialData.Price.Keys.FirstOrDefault()])
        {
            WindowManager.instance.helper.OpenPurchaseWindow(DonatSid, WindowPriority.Normal, null);
            UpdateItem(false);
            return;
        }

        var stat = new StatData()
        {
            StatType = StatisticType.objects,
            Controller = sid.ToString(),
            Action = "buy",
            Sid = sid.ToString()
        };

        Window.MakeFly(sid, bFloorsWindow.transform, 0f);
        // Currency is taken before the material is added, and the refresh afterwards shows Add
        // because the material is now in stock.
        Stock.instance.Take(DonatSid, materialData.Price[materialData.Price.Keys.FirstOrDefault()], stat);
        Stock.instance.Add(sid, 1);

        UpdateItem(false);
    }

    public void AddButton()
    {
        UpdateItem(true);
        bFloorsWindow.AddButtonFromBFloorsItem(sid);
    }

    public void SearchButton()
    {
        SoundManager.Instance.PlaySingle("Click");
        FindUtil.Find(sid);
    }

    void OnDisable()
    {
        Stock.OnStockUpdate -= Stock_OnStockUpdate;
    }
}
