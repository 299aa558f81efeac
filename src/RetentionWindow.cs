/*
 * Daily login reward window. It shows one item per reward day from the retention data, plus a main
 * reward that becomes available after the last day. Initialization reads the current day and the
 * seconds to the next day from RetentionManager and builds items keyed 1 to N. When every day is
 * reached, a timer driven by Timer.OnTick counts down to the main reward and then shows its
 * button. GetMainReward hands out the main reward and marks it as taken. CloseWindow unloads the
 * picture, clears the items and unhooks the timer.
 */
using GameDataModel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RetentionWindow : Window
{
    #region GameObjects

    [SerializeField] private UIGrid UIGrid;

    [SerializeField] private GameObject retentionItemPrefab;

    [SerializeField] private UILabel retentionTitleLabe;

    [SerializeField] private UILabel retentionButtonLabel;

    [SerializeField] private UIButton retentionButton;

    [SerializeField] private UISprite markSprite;

    [SerializeField] private UILabel titleLabel;

    [SerializeField] private UILabel descriptionLabel;

    [SerializeField] private UILabel okButtonLabel;

    [SerializeField] private UILabel timeLabel;

    [SerializeField] private ClickTipOnCollider clickTip;
    private Sprite loadedSprite;

    [SerializeField] private UI2DSprite mainRewardSprite;

    #endregion

    #region Variables

    /// <summary>
    /// Scratch values set for each item in the Initialization loop.
    /// </summary>
    private bool canTake;

    private bool isBonusTake;

    private bool lastRetentionBonusTake;

    private int time;

    private RetentionData retentionData;

    /// <summary>
    /// Items keyed by day number from 1 to N, which is how UpdateNextRetentionItem finds them.
    /// </summary>
    private Dictionary<int, RetentionItem> retentionItems = new Dictionary<int, RetentionItem>();

    #endregion

    #region Functions

    public void Initialization()
    {
        // Always reads the retention entry with id 1.
        retentionData = GameData.GetModel<RetentionDataModel>().GetData(1);

        int currentRetentionItem = RetentionManager.instance.GetCurrentRetentionItem;
        int timeForNextRetentionItem = RetentionManager.instance.GetTimeForNextRetentionItem;

        for (int i = 1; i <= retentionData.devel.Obj.Count; i++)
        {
            var item = NGUITools.AddChild(grid, retentionItemPrefab);
            var retentionItem = item.GetComponent<RetentionItem>();
            retentionItems.Add(i, retentionItem);
            objectsToClear.Add(item);
            // Only the next day gets the real remaining time; other days get i + 1, so canTake is
            // true only for the next day and only once its time is 1 or less. With current = 2 and
            // 300 seconds left, days 1 and 2 are marked taken, and day 3 shows 300 and cannot be
            // taken yet.
            time = currentRetentionItem + 1 == i ? timeForNextRetentionItem : i + 1;
            canTake = time <= 1 ? true : false;
            // Days up to and including the current one are marked as taken.
            isBonusTake = currentRetentionItem + 1 > i;
            retentionItem.Initialization(i, time, canTake, isBonusTake);
        }

        UIGrid.Reposition();

        clickTip.Initialization(gameObject, retentionData.mainRewardSid);

        SetLocales();
        SetMainRewardSprite();

        // Once the current day equals the number of days, the main reward is next: the timer is
        // shown while time remains, otherwise the button is shown.
        if (currentRetentionItem == retentionData.devel.Obj.Count)
        {
            if (timeForNextRetentionItem > 0)
                UpdateMainReward();
            else
            {
                NGUITools.SetActive(timeLabel.gameObject, false);
                NGUITools.SetActive(retentionButton.gameObject, true);
            }
        }
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["bonus:1:title"];
        descriptionLabel.text = Lang.localeDictionary["bonus:1:description"];
        okButtonLabel.text = Lang.localeDictionary["flash:1382952380298"];
        retentionTitleLabe.text = Locale.Concat("flash:1511188506232", new string[] { "7" });
        retentionButtonLabel.text = Lang.localeDictionary["flash:1382952379737"];
    }

    private void SetMainRewardSprite()
    {
        loadedSprite = Resources.Load<Sprite>("BigSprites/Actions/Biggle");
        mainRewardSprite.sprite2D = loadedSprite;
        mainRewardSprite.MakePixelPerfect();
    }

    //Get Reward on Main Window
    public void GetMainReward()
    {
        RetentionManager.instance.GotMainReward();
        RetentionManager.instance.MakeFly(retentionData.mainRewardSid, transform);

        ConfirmGettingMainReward(true);
    }

    //Confirm that Main Reward was Taken
    private void ConfirmGettingMainReward(bool isBonusTake)
    {
        NGUITools.SetActive(timeLabel.gameObject, false);
        NGUITools.SetActive(markSprite.gameObject, isBonusTake);
        NGUITools.SetActive(retentionButton.gameObject, !isBonusTake);

        mainRewardSprite.alpha = isBonusTake ? 0.5f : 1.0f;
    }

    //Update Retention Item
    public void UpdateNextRetentionItem(int currentRetentionItem)
    {
        retentionItems[currentRetentionItem].UpdateRetentionItem(currentRetentionItem);
    }

    //Update Timer for Main Reward
    public void UpdateMainReward()
    {
        NGUITools.SetActive(timeLabel.gameObject, true);
        timeLabel.text = TimeConverter.timeToString(RetentionManager.instance.GetTimeForNextRetentionItem);
        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;
    }

    /// <summary>
    /// On each tick the remaining time is shown; at zero or below, the handler removes itself and
    /// the button replaces the timer.
    /// </summary>
    private void Timer_OnTick()
    {
        timeLabel.text = TimeConverter.timeToString(RetentionManager.instance.GetTimeForNextRetentionItem);
        if (RetentionManager.instance.GetTimeForNextRetentionItem <= 0)
        {
            Timer.OnTick -= Timer_OnTick;
            NGUITools.SetActive(timeLabel.gameObject, false);
            NGUITools.SetActive(retentionButton.gameObject, true);
        }
    }

    #endregion

    #region Window_Functions

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        Initialization();
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        mainRewardSprite.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);
        base.CloseWindow(CascadeClose);
        retentionItems.Clear();
        ClearObjects();
        // Unhooks the tick handler so a closed window no longer updates its label.
        Timer.OnTick -= Timer_OnTick;
    }

    #endregion
}
