/*
 * Lists rewards, each a sid with a count, in a grid that scrolls only when there are more than
 * four. OpenWindow passes the "SingledecorUpgradeReward" dictionary to Initialization, which
 * builds one item with a click tip per entry and sets up the arrows. A coroutine then re-lays out
 * the grid and resets the scroll over three frames. UpdateScrollArrows hides or shows the arrows
 * from a scroll value between 0 and 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingledecorRewardWindow : Window
{

    #region GameObjects

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel okButtonLabel;

    [SerializeField] private UIGrid rewardGrid;
    [SerializeField] private UIScrollView scroll;
    [SerializeField] private UIProgressBar progressBar;
    [SerializeField] private GameObject rewardItemPrefab;

    [SerializeField] private GameObject leftArrow;
    [SerializeField] private GameObject rightArrow;

    #endregion

    #region Variables

    /// <summary>
    /// Number of entries shown; more than four turns scrolling and the arrows on.
    /// </summary>
    private int itemsCount;
    private Dictionary<int, int> singledecorUpgradeRewardItems = new Dictionary<int, int>();

    #endregion

    #region Functions

    public void Initialization(Dictionary<int, int> singledecorUpgradeRewardItems)
    {
        this.singledecorUpgradeRewardItems = singledecorUpgradeRewardItems;
        // The count is reset here so a repeated Initialization does not carry over an earlier
        // count.
        itemsCount = 0;

        foreach (var item in singledecorUpgradeRewardItems)
        {
            var sid = item.Key;
            var count = item.Value;
            var obj = NGUITools.AddChild(rewardGrid.gameObject, rewardItemPrefab);
            var rwdItem = obj.GetComponent<SingledecorRewardItem>();
            rwdItem.Initialization(sid, count);
            obj.GetComponent<ClickTipOnCollider>().Initialization(gameObject, sid, false, false);
            objectsToClear.Add(obj);
            itemsCount++;
        }

        rewardGrid.Reposition();
        SetLocales();

        // With more than four items the scroll bar starts at 0 and the arrows are set for the left
        // end.
        if (itemsCount > 4)
        {
            scroll.GetComponent<UIProgressBar>().value = 0;
            UpdateScrollArrows(0);
        }
        if (itemsCount <= 4)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, false);
        }
        else NGUITools.SetActive(rightArrow, true);

        // The final layout runs in a coroutine, because the grid and scroll view must be laid out
        // over the next frames.
        StartCoroutine(ScrollReposition());
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1447939811359"];
        okButtonLabel.text = Lang.localeDictionary["flash:1480443546989"];
    }

    private System.Collections.IEnumerator ScrollReposition()
    {
        // Each step waits one frame so the grid is positioned before the scroll view resets, and
        // the view is reset before the bar is zeroed.
        yield return new WaitForEndOfFrame();
        rewardGrid.Reposition();
        rewardGrid.repositionNow = true;

        yield return new WaitForEndOfFrame();
        scroll.ResetPosition();

        yield return new WaitForEndOfFrame();
        progressBar.value = 0;

        // Scrolling is off when all items fit, at four or fewer.
        if (itemsCount <= 4)
            scroll.enabled = false;
        else scroll.enabled = true;
    }

    public void UpdateScrollArrows(float value)
    {
        if (itemsCount <= 4) return;
        // The column length is the item count plus 4. For example, 6 items give 10: the left arrow
        // hides below 0.11, the right arrow hides above 0.87, and both show in between.
        var colLength = (float) (itemsCount + 4);

        if (itemsCount > 4)
        {
            // At the left end only the left arrow is hidden; the right arrow keeps its current
            // state.
            if (value < 1 / colLength + 0.01f)
            {
                NGUITools.SetActive(leftArrow, false);
            }
            else if (value > 1 / colLength * (colLength - 1) - 0.03f)
            {
                NGUITools.SetActive(rightArrow, false);
            }
            else if (itemsCount > 4)
            {
                NGUITools.SetActive(leftArrow, true);
                NGUITools.SetActive(rightArrow, true);
            }
        }
    }

    #endregion

    #region Window_Functions

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        // The parameter must hold a Dictionary<int, int> under "SingledecorUpgradeReward"; any
        // other type gives null.
        Initialization(contentParams["SingledecorUpgradeReward"] as Dictionary<int, int>);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // Reward items are cleared after the base close runs.
        ClearObjects();
    }

    #endregion
}
