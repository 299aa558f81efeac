/*
 * Presents one item of the event shop, priced in the material with sid 828, which is also the sid
 * used to look up the shop record. Initialization loads the storage and shop records, fills labels
 * and sprite, and subscribes UpdateButtonBuy to a static event that each purchase raises, so every
 * item on screen recolors its buy button to match the remaining currency. Items with a positive
 * CountOnMap also count how many exist on the map and in stock, and show a sold-out state at the
 * limit.
 */
using GameDataModel;
using System.Linq;
using UnityEngine;

public class EventShopItem : MonoBehaviour
{
    public const string YELLOW_BUTTON = "YellowBttn64";
    public const string GRAY_BUTTON = "GrayBttn64";
    private const int EventShopSid = 828;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private UILabel priceButtonLabel;
    [SerializeField]
    private UILabel soldOutLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel buttonLabel;
    [SerializeField]
    private UISprite buttonBuy;
    [SerializeField]
    private UI2DSprite itemSprite;
    [SerializeField]
    private ClickTipOnCollider clickTip;

    private int prgPrice;
    private int maxCount;
    private int id;
    private int sid;

    private StorageData storageItemInfo;
    private EventShopData eventShopItemInfo;

    public static event System.Action BuyEventShopEvent;

    public void Initialization(int sid, int eventShopItemId)
    {
        id = eventShopItemId;
        this.sid = sid;
        storageItemInfo = GameData.GetModel<StorageDataModel>().GetData(sid);
        eventShopItemInfo =
            GameData.GetModel<EventShopDataModel>().GetEventShopData(EventShopSid);
        clickTip.Initialization(gameObject, sid);
        SetLocales();
        SetSprites(sid);
        UpdateButtonBuy();
        // Removing before adding keeps a single subscription if Initialization runs again on the
        // same object.
        BuyEventShopEvent -= UpdateButtonBuy;
        BuyEventShopEvent += UpdateButtonBuy;
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary[storageItemInfo.Title];
        buttonLabel.text = Lang.localeDictionary["flash:1382952379751"];
        soldOutLabel.text = Lang.localeDictionary["flash:1403518557570"];
        // Price and limit come from the shop record's Items entry at the id passed to
        // Initialization; a limit of zero or less skips the count check.
        prgPrice = eventShopItemInfo.Items[id].Price;
        priceLabel.text = prgPrice.ToString();
        maxCount = eventShopItemInfo.Items[id].CountOnMap;
        if (maxCount > 0) CheckCountOnMap();
    }

    private void SetSprites(int sid)
    {
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(itemSprite, 140, 140);
    }

    public void BuyEventShopItem()
    {
        if (Stock.instance.GetMaterialCount(EventShopSid) < prgPrice)
        {
            // Not enough currency: the queue is cleared, the purchase window opens, and the event
            // shop window is queued at low priority so it comes back afterwards.
            WindowManager.instance.ClearQueue();
            WindowManager.instance.helper.OpenPurchaseWindow(EventShopSid, WindowPriority.Normal, null);
            WindowManager.instance.AddWindowToQueue(WindowUtility.eventShopWindow, WindowPriority.Low, null);
            return;
        }
        
        Stock.instance.Add(sid, 1);
        // Runs after the Add, so the item just bought counts against the limit.
        if (maxCount > 0) CheckCountOnMap();
        MakeFly();
        Stock.instance.Take(EventShopSid, prgPrice);
        if (BuyEventShopEvent != null) BuyEventShopEvent();
    }

    private void CheckCountOnMap()
    {
        // Example: a limit of 3 with two placed on the map and one in stock gives 3/3, so sold out
        // shows, the price button hides and the sprite dims.
        var count = (UnitsManager.instance.FindBySid(sid) != null) ? UnitsManager.instance.GetCount(sid) : 0;
        var materialCount = Stock.instance.GetMaterialCount(sid);
        var num = count + materialCount;
        countLabel.text = string.Format("{0}/{1}", num, maxCount);
        NGUITools.SetActive(soldOutLabel.gameObject.transform.parent.gameObject, maxCount <= num);
        NGUITools.SetActive(countLabel.gameObject, maxCount > 0);
        NGUITools.SetActive(priceButtonLabel.gameObject.transform.parent.gameObject, maxCount > num);
        itemSprite.color = maxCount <= num ? Colors.HexToColor("#FFFFFF64") : Colors.HexToColor("#FFFFFFFF");
    }

    private void MakeFly()
    {
        var vector = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        var gameObject = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
        gameObject.transform.position = transform.position;
        gameObject.transform.localScale = vector;
        var num = 0;
        // Passes 1 to the flight animation for items left of x -100 and -1 otherwise.
        if (gameObject.transform.position.x < -100f)
            num = 1;
        else
            num = -1;

        gameObject.GetComponent<CollectedItem>().sid = sid;
        gameObject.GetComponent<CollectedItem>().achievement = true;
        NGUITools.SetActive(gameObject.GetComponent<CollectedItem>().shine, true);
        var component = gameObject.GetComponent<CollectedItem>();
        component.StartCoroutine(component.boom(true, Vector3.zero, 1.5f, num));
        OverDepthItems.instance.LastObjectSpawned(gameObject);
    }

    private void UpdateButtonBuy()
    {
        var needValue = Stock.instance.GetMaterialCount(EventShopSid);
        // Yellow when the currency covers the price, gray otherwise.
        if (needValue >= prgPrice)
            buttonBuy.spriteName = YELLOW_BUTTON;
        else
            buttonBuy.spriteName = GRAY_BUTTON;
    }

    private void OnDisable()
    {
        BuyEventShopEvent -= UpdateButtonBuy;
    }
}
