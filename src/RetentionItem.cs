/*
 * Shows one daily retention reward slot, numbered from 1, with its sprite, title, take button,
 * done mark and a countdown to the next slot. Initialization reads retention data with id 1 and
 * uses retentionItem - 1 to index its Req and Obj lists. GetReward adds every entry of the slot's
 * object dictionary to stock, marks the slot taken and moves RetentionManager to the next slot,
 * flagging the last one. On each Timer tick the countdown reads the manager's remaining time and
 * re-enables the button once it drops below zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class RetentionItem : MonoBehaviour
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel buttonLabel;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UI2DSprite retentionSprite;
    [SerializeField]
    private UISprite markSprite;

    public ClickTipWithMessage tooltip;

    private int retentionItem;
    private int leftTime;

    private GameDataModel.RetentionData retentionData;

    public void Initialization(int retentionItem, int leftTime, bool canTake, bool bonusTake)
    {
        this.retentionItem = retentionItem;
        this.leftTime = leftTime;
        retentionData = GameData.GetModel<GameDataModel.RetentionDataModel>().GetData(1);
        
        // Slot 1 reads Req[0], so retentionItem must be at least 1 and no more than the list
        // length.
        var id = retentionData.devel.Req[retentionItem - 1].open;
        retentionSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName(id);

        SetLocales();

        ChangeBonusItemView(bonusTake);
        if (!bonusTake)
        {
            tooltip.Initialization(Lang.localeDictionary["flash:1540899163981"], transform.root.gameObject);
        }

        // Slots 1 and 4 keep the tooltip unflipped; every other slot flips it.
        if(retentionItem == 1 || retentionItem == 4)
        {
            tooltip.flipSide = false;
        }
        else
        {
            tooltip.flipSide = true;
        }

        NGUITools.SetActive(buttonLabel.gameObject.transform.parent.gameObject, canTake);

        // The countdown starts only when the slot cannot be taken yet and leftTime exceeds
        // retentionItem + 1. Slot 2 with leftTime 4 starts it; leftTime 3 does not.
        if (!canTake && leftTime > retentionItem + 1)
        {
            UpdateRetentionItem(retentionItem);
        }
    }

    private void Timer_OnTick()
    {
        timeLabel.text = TimeConverter.timeToString(RetentionManager.instance.GetTimeForNextRetentionItem);

        // The button shows and the tooltip is disabled once the remaining time is negative, not
        // when it reaches zero.
        if (RetentionManager.instance.GetTimeForNextRetentionItem < 0)
        {
            Timer.OnTick -= Timer_OnTick;
            NGUITools.SetActive(timeLabel.gameObject, false);
            NGUITools.SetActive(buttonLabel.gameObject.transform.parent.gameObject, true);

            tooltip.enabled = false;
        }
    }

    private void SetLocales()
    {
        titleLabel.text = Locale.Concat("flash:1511188506232", (retentionItem).ToString());
        buttonLabel.text = Lang.localeDictionary["flash:1382952379737"];
    }

    public void UpdateRetentionItem(int retentionID)
    {
        timeLabel.text = TimeConverter.timeToString(RetentionManager.instance.GetTimeForNextRetentionItem);
        NGUITools.SetActive(timeLabel.gameObject, true);

        // Removing first keeps a repeated call from adding a second handler; OnDisable also
        // removes it.
        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;
    }

    public void GetReward()
    {
        foreach(KeyValuePair<int, int> ii in retentionData.devel.Obj[retentionItem - 1])
        {
            Stock.instance.Add(ii.Key, ii.Value);
            RetentionManager.instance.MakeFly(ii.Key, transform);
        }

        ChangeBonusItemView(true);
        // The last slot is the one whose number reaches the Obj count, such as slot 7 with 7
        // objects.
        bool isLast = retentionItem >= retentionData.devel.Obj.Count;
        RetentionManager.instance.StepToNextRetentionItem(retentionItem + 1, isLast);
    }

    private void ChangeBonusItemView(bool isBonusTake)
    {
        NGUITools.SetActive(markSprite.gameObject, isBonusTake);
        NGUITools.SetActive(buttonLabel.gameObject.transform.parent.gameObject, !isBonusTake);
        // Taken slots are drawn at half opacity.
        retentionSprite.alpha = isBonusTake ? 0.5f : 1f;
    }

    void OnDisable()
    {
        Timer.OnTick -= Timer_OnTick;
    }

}
