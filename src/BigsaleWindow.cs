using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The big sale that SalesManager offers: its items at their old and new gem prices, each bought
/// for gems, and the time left of the sale, which closes the window.
/// </summary>
public class BigsaleWindow : Window
{
    public UILabel titleLabel;
    public UILabel leftTimeLabel;
    public GameObject itemPrefab;

    private string saleId;
    private int leftTime;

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

        leftTime = SalesManager.Instance.BigsaleArchive[saleId].startTime
                   + TimeExtensions.TimeExtensions.HoursToSeconds(saleData.duration)
                   - UnixTime.instance.GetNowTime();
        leftTimeLabel.text = TimeConverter.timeToDays(leftTime);
        StopCoroutine("Check");
        StartCoroutine("Check");
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        StopCoroutine("Check");
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }

    private IEnumerator Check()
    {
        while (leftTime > 0)
        {
            leftTime--;
            leftTimeLabel.text = TimeConverter.timeToDays(leftTime);
            yield return new WaitForSeconds(1);
        }

        CloseWindow();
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
