/*
 * Lists the guest bonus rewards received, one item for each material sid and count passed in
 * "rewardSidCount". Closing the window restores its scale, asks GuestBonusManager to open its
 * information window after a delay, and clears the spawned items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

public class GetGuestRewardWindow : Window
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel buttonLabel;

    [SerializeField] private GameObject guestRewardItem;

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        
        Initialization((int)contentParams["madeAct"], contentParams["rewardSidCount"] as Dictionary<int, int>);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1f)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // Runs after the base close and before the items are cleared.
        GuestBonusManager.instance.DelayedOpenInformationWindow();
        
        ClearObjects();
    }

    private void Initialization(int actionsCount, Dictionary<int, int> rewardSidCount)
    {
        foreach (var gbSaveData in rewardSidCount)
        {
            GameObject itemPrefab = NGUITools.AddChild(grid, guestRewardItem);
            // Registered so ClearObjects removes the item when the window closes.
            objectsToClear.Add(itemPrefab);

            int count = gbSaveData.Value;
            int sid = gbSaveData.Key;

            itemPrefab.GetComponent<GuestActionRewardItem>().Initialization(sid, count);
        }

        // The grid is laid out once, after every item exists.
        grid.GetComponent<UIGrid>().Reposition();
        
        SetLocales(actionsCount);
    }

    private void SetLocales(int actionsCount)
    {
        buttonLabel.text = Lang.localeDictionary["flash:1382952380242"];
        descriptionLabel.text = Lang.localeDictionary["flash:1507303558732"];
    }
}
