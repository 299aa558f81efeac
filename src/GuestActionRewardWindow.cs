/*
 * Shows the reward tiers of a guest bonus and the player's progress towards the next one.
 * OpenWindow passes the made and target action counts, the previous target and a sorted list of
 * tier sids to Initialization. Initialization spawns one item per tier, marks each as done or
 * current, then draws the progress bar. Closing the window, which TakeReward also does, calls
 * GuestBonusManager.RewardDrop before the items are cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameDataModel;

public class GuestActionRewardWindow : Window
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel takeButtonLabel;

    [SerializeField] private UILabel progressBarStatusLabel;
    [SerializeField] private UISprite progressBar;

    [SerializeField] private GameObject guestRewardItem;

    private SortedList<int, int> localOrderAndSid;
    private int _lastTargetCount;

    private void Initialization(int madeActions, int targetActions, int lastTargetCount, SortedList<int, int> orderAndSid)
    {
        localOrderAndSid = orderAndSid;
        _lastTargetCount = lastTargetCount;
        var prefactionslvl = -1;

        // Tiers are visited in ascending key order of the sorted list, and each tier's threshold
        // is its ActionsCount.
        foreach (var or in orderAndSid)
        {
            GuestBonusData gb = GameData.GetModel<GuestBonusDataModel>().GetGBbySid(or.Value);
            GameObject itemPrefab = NGUITools.AddChild(grid, guestRewardItem);
            objectsToClear.Add(itemPrefab);

            var actionslvl = gb.ActionsCount;

            int count = 0;
            int sid = 0;
            // Only the first output of the tier is shown.
            foreach (int v in gb.Outs.Keys)
            {
                sid = v;
                count = gb.Outs[v];
                break;
            }
            
            var isDone = madeActions >= actionslvl;
            // A tier is current when the made count lies strictly between the previous threshold
            // and its own; with thresholds 5, 10 and 20 and 7 actions made, the first is done, the
            // second current and the third neither.
            var isCurrentLvl = madeActions > prefactionslvl && madeActions < actionslvl;
            
            var itemsScript = itemPrefab.GetComponent<GuestActionRewardItem>();
            itemsScript.Initialization(sid, count, actionslvl, isDone, isCurrentLvl);

            prefactionslvl = actionslvl;
        }

        grid.GetComponent<UIGrid>().Reposition();
        SetLocalization();
        SetProgressBar(madeActions, targetActions);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        
        var orderAndSid = contentParams["dict"] as SortedList<int, int>;
        Initialization((int)contentParams["madeAct"], (int)contentParams["targAct"], (int)contentParams["lastCount"], orderAndSid);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1f)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }

        GuestBonusManager.instance.RewardDrop();
        ClearObjects();
    }

    private void SetProgressBar(int madeActions, int targetActions)
    {
        var madeActs = madeActions;
        var targetActs = targetActions;

        // Once the target is reached, it moves up to the first tier threshold still above the made
        // count.
        if (madeActions >= targetActions)
            foreach (var or in localOrderAndSid)
            {
                GuestBonusData gb = GameData.GetModel<GuestBonusDataModel>().GetGBbySid(or.Value);
                var actionslvl = gb.ActionsCount;

                if (madeActions < actionslvl)
                {
                    targetActs = actionslvl;
                    break;
                }
            }

        // Progress is measured from the previous target: previous 5, target 10 and 7 made give
        // (7-5)/(10-5) = 0.4. With 12 made and thresholds 5, 10 and 20, the target becomes 20,
        // giving 7/15, about 0.47, and the label "12/20".
        var progress = (float) (madeActs - _lastTargetCount) / (targetActs - _lastTargetCount);
        
        progressBar.fillAmount = progress;
        progressBarStatusLabel.text = Mathf.Min(madeActs, targetActs) + "/" + targetActs;
    }

    private void SetLocalization()
    {
        titleLabel.text = Lang.localeDictionary["flash:1424171922968"];
        descriptionLabel.text = Lang.localeDictionary["flash:1423055726862"];
        takeButtonLabel.text = Lang.localeDictionary["flash:1382952380242"];
    }

    
    
    public void TakeReward()
    {
        CloseWindow();
    }
}
