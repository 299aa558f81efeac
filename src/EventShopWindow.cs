/*
 * Shows an event shop: one item per entry of event shop data 828, a live count of the event
 * currency and a countdown to a fixed timestamp. Opening builds the items and subscribes to stock
 * and timer events; closing clears the items and unsubscribes. BuyMoney routes to the purchase
 * window and queues this one to reopen.
 */
using System.Collections;
using UnityEngine;


public class EventShopWindow : Window
{
    #region Const

    private const int MAX_SHOPITEM_SHOW_IN_GRID = 4;

    #endregion

    #region Inspector
    
    [SerializeField] private UIGrid shopGrid;
    [SerializeField] private UIScrollView shopScrollView;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private GameObject eventShopItemPrefab;
    [SerializeField] private UILabel pageNubmerLabel;
    [SerializeField] private UILabel timeTitleLabel;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private NGUIScrollArrow ScrollArrows;

    #endregion

    #region Fields

    private int timeLeft;
    private GameDataModel.EventShopData eventShopData;

    #endregion

    public void Initialization()
	{
	    // Items are rebuilt on every open and removed again in CloseWindow through objectsToClear.
	    eventShopData = GameData.GetModel<GameDataModel.EventShopDataModel>().GetEventShopData(828);

	    for (int i = 0; i < eventShopData.Items.Count; i++)
	    {
	        GameObject item = NGUITools.AddChild(shopGrid.gameObject, eventShopItemPrefab);
	        EventShopItem eventShopItem = item.GetComponent<EventShopItem>();
	        eventShopItem.Initialization(eventShopData.Items[i].Sid, i);
	        objectsToClear.Add(item);
	        // Naming by 9999 minus price makes a name sort put costlier items first: price 2000
	        // gives "item_7999_…", which sorts before price 150's "item_9849_…".
	        item.name = "item_" + preffix((9999 - eventShopData.Items[i].Price).ToString(),4) + "_" + eventShopData.Items[i].Sid;
	    }
        grid.GetComponent<UIGrid>().Reposition();
	    ScrollArrows.Count = eventShopData.Items.Count;
        
	    SetLocales();
        // Called once so the count shows straight away, then on each stock change.
        Stock_OnStockUpdate();
        Stock.OnStockUpdate += Stock_OnStockUpdate;
        Timer.OnTick += Timer_OnTick;
	}

    private void Stock_OnStockUpdate()
    {
        countLabel.text = Stock.instance.GetMaterialCount(Stock.WINTER_SPIRIT).ToString();
    }

    private void Timer_OnTick()
    {
        // Recomputed from the clock each tick, measured against the same fixed timestamp used for
        // closing.
        timeLeft = 1533816000 - UnixTime.instance.GetNowTime();
        timeLabel.text = TimeConverter.timeToDays(timeLeft);

        // Once the timestamp has passed the window stops listening and closes.
        if (UnixTime.instance.GetNowTime() > 1533816000)
        {
            Timer.OnTick -= Timer_OnTick;
            CloseWindow();
        } 
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1382952379765"];
        timeTitleLabel.text = Lang.localeDictionary["flash:1505140319223"];
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        Initialization();        
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        ClearObjects();
        Stock.OnStockUpdate -= Stock_OnStockUpdate;
        Timer.OnTick -= Timer_OnTick;
    }

    public void BuyMoney()
    {
        // Clears pending windows, opens the purchase window, then queues this shop to come back at
        // low priority.
        WindowManager.instance.ClearQueue();
        WindowManager.instance.helper.OpenPurchaseWindow(828);
        WindowManager.instance.AddWindowToQueue(WindowUtility.eventShopWindow,WindowPriority.Low);
    }

    /// <summary>
    /// Left-pads with zeros up to length: "49" becomes "0049"; longer strings are returned
    /// unchanged.
    /// </summary>
    private string preffix(string str, int length)
    {
        while(str.Length < length)
            str = "0" + str;

        return str;
    }
}
