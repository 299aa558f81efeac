/*
 * Keeps the sales scroll list in step with a dictionary of sale items, and shows the bank bonus
 * marks while a bonus period lasts. UpdateSalesScroll removes items whose key is gone, adds items
 * for new keys, raises SaleItemAddEvent for each added item, then repositions the grid at the end
 * of the frame. Scrolling and the arrow buttons are only turned on when there are more than two
 * entries, with the bank item counting as one. CheckBonuseLevels and CheckBonuseTime use the money
 * data and the clock to decide whether the bonus marks appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

public class SalesPresenter : MonoBehaviour
{
    [SerializeField] private GameObject scrollItemPrefab;
    [SerializeField] private GameObject bankItemPrefab;
    
    public GameObject[] salesButtons;
    
    public event EventHandler<SaleEventArg> SaleItemAddEvent;

    public GameObject GemsBonusMark;
    public GameObject CoinsBonusMark;
    public List<SaleScrollItem> SaleScrollItems = new List<SaleScrollItem>();
    public UIGrid salesGrid;
    public UIScrollView scroll;
    
    private SaleBankItem _bankActionItem;
    private int endTime;
    private int leftTimeToEndBankAction;
    /// <summary>
    /// Threshold count of entries; above it, scrolling and the arrow buttons are turned on.
    /// </summary>
    private const int BothVisibleItems = 2;

    void Start()
    {

    }

    static Comparison<Transform> customSort;
    public void UpdateSalesScroll(Dictionary<string, SalesItem> sales)
    {
         salesGrid.Reposition();
         scroll.ResetPosition();
        salesGrid.sorting = UIGrid.Sorting.Custom;
        
        var finished = new List<string>();
        // Removes stale items one at a time. Each removal changes the list, so the foreach is
        // abandoned, finished is cleared and the scan starts over. The loop ends on a full pass in
        // which every item's sid_actType key is in sales, which leaves finished holding the keys
        // of the kept items.
        while (true)
        {
            bool breake = true;
            foreach (SaleScrollItem saleItem in SaleScrollItems)
            {
                var key = saleItem.sid + "_" + saleItem.actType;
                if (sales.ContainsKey(key))
                {
                    finished.Add(key);
                }
                else
                {
                    SaleScrollItems.Remove(saleItem);
                    DestroyImmediate(saleItem.gameObject);
                    finished.Clear();
                    breake = false;
                    break;
                }
            }
            if (breake) 
                break;
        }

        foreach (var keyValuePair in sales)
        {
            // Only keys without a kept item get a new scroll item. For example, sales keys A, B
            // and C with kept items for A and B add one item, for C.
            if (!finished.Contains(keyValuePair.Key))
            {
                var scrollPrefabGameobject = NGUITools.AddChild(salesGrid.gameObject, scrollItemPrefab);
                SaleScrollItem saleScrollItem = scrollPrefabGameobject.GetComponent<SaleScrollItem>();
                SaleScrollItems.Add(saleScrollItem);
                
                saleScrollItem.Initialize(keyValuePair.Value.sid, keyValuePair.Value.type);
                // SortOrder is only assigned for the "actions" and "bigsale" types, taken from the
                // order of the matching promo or big sale.
                if(keyValuePair.Value.type == "actions")
                {
                    saleScrollItem.SortOrder =  SalesManager.Instance.GetPromo(keyValuePair.Key).order;
                }
                else if(keyValuePair.Value.type == "bigsale")
                {
                    saleScrollItem.SortOrder =  SalesManager.Instance.GetBigsale(keyValuePair.Key).order;
                }

                if (SaleItemAddEvent != null)
                {
                    SaleItemAddEvent(this, new SaleEventArg { sid = keyValuePair.Value.sid, Item = scrollPrefabGameobject});
                }
            }
        }
        
        foreach (var salesButton in salesButtons)
        {
            // The arrow buttons are shown or hidden together here, and SalesGridReposition later
            // sets each one from the scroll position.
            NGUITools.SetActive(salesButton, MoreBothVisibleItems);
        }

        if (SalesManager.Instance._offers.Count > 0)
        {
            StartCoroutine(SalesGridReposition());
        }

    }
    
    
    private IEnumerator SalesGridReposition()
    {
        // Waits for the end of the frame before repositioning, and again before reading the scroll
        // bar, so both steps see the list as rebuilt.
        yield return new WaitForEndOfFrame();
        salesGrid.Reposition();
        scroll.ResetPosition();
        yield return new WaitForEndOfFrame();
        UpdateSalesScrollArrows(scroll.verticalScrollBar.value);
        scroll.enabled = MoreBothVisibleItems;
    }

    public void UpdateSalesScrollArrows(float value)
    {
        // Shows the up arrow when the scroll value is above 0.01 and the down arrow when it is
        // below 0.99, and neither when there are two entries or fewer.
        var showUpButton = value > 0.01f && MoreBothVisibleItems;
        var showDownButton =  value < 0.99f && MoreBothVisibleItems;
        NGUITools.SetActive(salesButtons[0], showUpButton);
        NGUITools.SetActive(salesButtons[1], showDownButton);
    }
    
    public void DeleteSaleScrollItem(SaleScrollItem item)
    {
        // Returns at once for a null or already destroyed item, using Unity's object truth test.
        if(!item)
            return;
        SaleScrollItems.Remove(item);
        DestroyImmediate(item.gameObject);
        // Removes the item from the list and destroys it immediately, then asks SalesManager to
        // refresh its offers.
        SalesManager.Instance.UpdateOffers();
    }

    void OnDestroy()
    {
    }
    
     private bool MoreBothVisibleItems
     {
         get
         {
             // The bank item adds one to the count. Two scroll items plus a bank item give 3,
             // which is more than 2, so the result is true; two scroll items alone give false.
             return _bankActionItem ? SaleScrollItems.Count + 1 > BothVisibleItems : SaleScrollItems.Count > BothVisibleItems;
         }
     }

    public void CheckBonuseLevels()
    {
        var data = GameData.GetModel<GameDataModel.MoneyDataModels>().GetMoney("Android");
        
        var dayCount = data.Duration;
        var nowTime = UnixTime.instance.GetNowTime();
        var isActive = data.Enabled;
        var startTime = (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.TimeWhenBonusLevelTake);
        var showBankActionAndMark = false;
        // The bonus period runs for Duration times 3600 seconds from the stored start time, so a
        // start of 1000 with a Duration of 2 ends at 8200.
        endTime = startTime + dayCount * 3600;
        // The period is active while the data is enabled and the end has not passed. Otherwise the
        // marks are hidden and the dated window in CheckBonuseTime is checked.
        if (isActive && nowTime < endTime)
        {
            showBankActionAndMark = true;
            leftTimeToEndBankAction = endTime - UnixTime.instance.GetNowTime();
        }
        
        if (showBankActionAndMark)
        {
            NGUITools.SetActive(GemsBonusMark, true);
            NGUITools.SetActive(CoinsBonusMark, true);
            AddBankActionInScroll();
        }
        else
        {
            NGUITools.SetActive(GemsBonusMark, false);
            NGUITools.SetActive(CoinsBonusMark, false); 
            DeleteSaleBankItem(_bankActionItem);
            CheckBonuseTime();
        }
       
    }

    private void CheckBonuseTime()
    {
        var data = GameData.GetModel<GameDataModel.MoneyDataModels>().GetMoney("Android");
        int level = data.CLevel;
        // Returns without changing the marks when the player's level is above CLevel, so only
        // players at or below CLevel reach the date check.
        if(level < User.instance.userLevel) {
            return;
        }
        var startTime = data.DateFrom;
        var endTime = data.DateTo;
        var nowTime = UnixTime.instance.GetNowTime();
        // Both bounds are exclusive, so the marks show only strictly between DateFrom and DateTo.
        var showBankActionAndMark = nowTime > startTime && nowTime < endTime;
        if (showBankActionAndMark)
        {
            // Stores the end of the dated window so that countdown refreshes measure against it.
            this.endTime = endTime;
            leftTimeToEndBankAction = this.endTime - UnixTime.instance.GetNowTime();
            NGUITools.SetActive(GemsBonusMark, true);
            NGUITools.SetActive(CoinsBonusMark, true);
            AddBankActionInScroll();
        }
        else
        {
            NGUITools.SetActive(GemsBonusMark, false);
            NGUITools.SetActive(CoinsBonusMark, false); 
            DeleteSaleBankItem(_bankActionItem);
        }
    }

    private void AddBankActionInScroll()
    {
    }

    public void DeleteSaleBankItem(SaleBankItem item)
    {
    }

    private void RefreshTime()
    {
        leftTimeToEndBankAction = endTime - UnixTime.instance.GetNowTime();
    }

    private IEnumerator UpdateTimer()
    {
        // Counts the remaining seconds down once per second, then hides both marks and removes the
        // bank item.
        while (leftTimeToEndBankAction > 0)
        {
            leftTimeToEndBankAction--;
            yield return new WaitForSeconds(1f);
        }
        NGUITools.SetActive(GemsBonusMark, false);
        NGUITools.SetActive(CoinsBonusMark, false);
        DeleteSaleBankItem(_bankActionItem);
    }
}
