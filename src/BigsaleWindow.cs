using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The big sale that SalesManager offers: its items at their old and new gem prices, each bought
/// for gems, and the time left of the sale, which closes the window.
/// </summary>
public class BigsaleWindow : SaleCountdownWindow
{
    public UILabel titleLabel;
    public GameObject itemPrefab;

    private string saleId;

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);
        saleId = SalesManager.Instance.BigsaleArchive.Keys.FirstOrDefault(key => SalesManager.Instance._offers.ContainsKey(key + "_bigsale"));
        if (saleId == null)
        {
            CloseWindow();
            return;
        }
        GameDataModel.BigsaleData saleData = SalesManager.Instance.GetBigsale(saleId);
        titleLabel.text = Lang.localeDictionary[saleData.title];

        ClearObjects();
        foreach (GameDataModel.BigsaleItemData item in saleData.items)
        {
            GameObject itemObj = NGUITools.AddChild(grid, itemPrefab);
            itemObj.GetComponent<BigsaleItem>().Initialize(this, item);
            objectsToClear.Add(itemObj);
        }
        grid.GetComponent<UIGrid>().Reposition();

        StartCountdown(SalesManager.Instance.BigsaleArchive[saleId].startTime
                       + TimeExtensions.TimeExtensions.HoursToSeconds(saleData.duration)
                       - UnixTime.instance.GetNowTime());
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }

    /// <summary>
    /// The item is paid with gems at its new price; without enough gems the bank opens instead.
    /// </summary>
    public void Buy(GameDataModel.BigsaleItemData item)
    {
        SoundManager.Instance.PlaySingle("Click");
        if (Stock.instance.GetMaterialCount(Stock.GEMS) < item.priceNew)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(Stock.GEMS);
            return;
        }
        Stock.instance.Take(Stock.GEMS, item.priceNew);
        Stock.instance.Add(item.sid, item.count);
        Stock.instance.AddAll(item.items);
        SalesManager.Instance.BuyBigsale(saleId);
    }
}
