/*
 * Tracks guest actions in a friend's world against ordered reward tiers, each needing a number of
 * actions and paying out stock items. Tier data loads from game data, and the saved action count
 * is reset once its checkpoint has passed. Each guest action bumps the count, refreshes the button
 * through OnButtonViewUpdate and grants the tier just reached. Reaching the highest tier sets a
 * next-day checkpoint, and RewardDrop spawns the last reward in the world after the reward window
 * is closed. ButtonUpdateParametr carries the button's sprite id and text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveManagerNamespace;

public class GuestBonusManager : MonoBehaviour,IStartManager {

    private static GuestBonusManager _instance;
    private bool rewardWindowIsOpen = false;
    [SerializeField]
    private GameObject guestBonusButton;

    public static GuestBonusManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GuestBonusManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Tiers sorted by their order; SortedList.Add throws on a duplicate order.
    /// </summary>
    private SortedList<int, int> orderAndSid = new SortedList<int, int>();
    /// <summary>
    /// Maps each tier's required action count to its stock id, so two tiers needing the same count
    /// would make Add throw.
    /// </summary>
    private Dictionary<int, int> needActsAndSid = new Dictionary<int, int>();

    public event Action<ButtonUpdateParametr> OnButtonViewUpdate;

    private int _lastActionsCount;
    private int madeActions;
    private int maxActions;

    private GameDataModel.GuestBonusDataModel dataModel;

    /// <summary>
    /// Tier data loads only in a friend's world; elsewhere both maps stay empty.
    /// </summary>
    public void LoadGameData()
    {
        if (WorldManager.instance.IsFriendWorld == false)
        {
            return;
        }
        GetDataFromJson();
    }

    public void DelayedOpenInformationWindow()
    {
        InvokeProxy.Invoke(this, OpenInformationWindow, 0.3f);
    }

    public void RewardDrop()
    {
        // Spawns only when OpenRewardWindow ran since the last drop, placed 2 units above the
        // camera at z 0; the flag is reset either way.
        if (rewardWindowIsOpen)
        {
            Vector3 pos = Camera.main.gameObject.transform.position + new Vector3(0, 2, 0);
            pos.z = 0;
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(GetSidCountDictionary()), pos, true));
        }
        rewardWindowIsOpen = false;
    }

    public void OpenInformationWindow()
    {
        // Queues the information window only if it is not already open, passing made, target and
        // last-reached counts plus the tier list.
        if (WindowManager.instance.IsWindowOpen(WindowUtility.guestActionRewardWindow) == false)
        {
            Hashtable table = new Hashtable();
            table.Add("madeAct", madeActions);
            table.Add("targAct", GetNearestCount());
            table.Add("lastCount", _lastActionsCount);
            table.Add("dict", orderAndSid);
            WindowManager.instance.AddWindowToQueue(WindowUtility.guestActionRewardWindow, WindowPriority.Normal, table);
        }
    }

    private void Start()
    {
        if (WorldManager.instance.IsFriendWorld == false)
        {
            return;
        }
        Stock.OnGuestAction += MadeGuestClick;
        StartCoroutine(WaitViewUpdate());
    }

    private IEnumerator WaitViewUpdate()
    {
        UpdateButtonView();
        // Updates once at once, then waits up to 10 frames for the button to become active and
        // updates again, giving up silently.
        int tryCount = 10;
        while (guestBonusButton.activeInHierarchy == false)
        {
            if (tryCount <= 0)
            {
                yield break;
            }
            tryCount--;
            yield return new WaitForEndOfFrame();
        }
        UpdateButtonView();
    }

    private void GetDataFromJson()
    {
        dataModel = GameData.GetModel<GameDataModel.GuestBonusDataModel>();

        foreach (GameDataModel.GuestBonusData element in dataModel.GetAllBonuses())
        {
            orderAndSid.Add(element.Order, element.Sid);
        }

        foreach (KeyValuePair<int, int> pair in orderAndSid)
        {
            needActsAndSid.Add(dataModel.GetGBbyOrder(pair.Key).ActionsCount, pair.Value);
            // maxActions ends as the highest tier threshold, starting from 0.
            if (dataModel.GetGBbyOrder(pair.Key).ActionsCount > maxActions)
            {
                maxActions = dataModel.GetGBbyOrder(pair.Key).ActionsCount;
            }
        }
        madeActions = (int)PrefsManager.GetObj(PrefsTypes.MadeGuestActions);
        int checktime = (int)PrefsManager.GetObj(PrefsTypes.GuestTimeCheckpoint);

        // A checkpoint of 0 means none is set; once now passes a set one, progress restarts at 0
        // and the checkpoint is cleared.
        if (checktime > 0 && UnixTime.instance.GetNowTime() > checktime)
        {
            madeActions = 0;
            PrefsManager.SetObj(PrefsTypes.GuestTimeCheckpoint, 0);
        }
    }

    private void UpdateButtonView()
    {
        // With no tiers loaded, nothing is sent to the button.
        if (orderAndSid.Count == 0)
        {
            return;
        }

        int image = 0;
        int neareastCount = GetNearestCount();
        int imageId = neareastCount;
        // Shows progress capped at the target; with 7 made and a target of 10 it reads 7/10, and
        // with all tiers passed at a top of 20 it reads 20/20.
        string text = Mathf.Min(madeActions, neareastCount) + "/" + imageId;
        // The button sprite is the first stock id in the target tier's output.
        DictInt_Int tempdictionary = dataModel.GetGBbySid(needActsAndSid[GetNearestCount()]).Outs;
        foreach (var key in tempdictionary.Keys)
        {
            image = key;
            break;
        }

        ButtonUpdateParametr parametr = new ButtonUpdateParametr()
        {
            sidForSprite = image,
            messageText = text
        };
        OnButtonUpdate(parametr);
    }

    private void OnButtonUpdate(ButtonUpdateParametr param)
    {
        if (OnButtonViewUpdate != null)
        {
            OnButtonViewUpdate(param);
        }
    }

    /// <summary>
    /// Walks the tiers in order, returning the first threshold above madeActions and recording
    /// passed ones in _lastActionsCount. With thresholds 5, 10 and 20, 7 actions give 10 with last
    /// 5, and 25 actions give 20 with last 20.
    /// </summary>
    private int GetNearestCount()
    {
        foreach (KeyValuePair<int, int> pair in orderAndSid)
        {
            int actCount = dataModel.GetGBbySid(pair.Value).ActionsCount;
            if (madeActions < actCount)
            {
                return actCount;
            }
            else _lastActionsCount = actCount;
        }
        return _lastActionsCount;
    }

    private void AddRewardToStock()
    {
        // Relies on UpdateButtonView having just refreshed _lastActionsCount; going from 4 to 5
        // with a threshold of 5 grants that tier once.
        if (madeActions == _lastActionsCount)
        {
            Stock.instance.AddAll(GetSidCountDictionary());
            OpenRewardWindow();
            if (madeActions == maxActions)
            {
                // At the top tier, progress is reset on a load after the next-day time.
                PrefsManager.SetObj(PrefsTypes.GuestTimeCheckpoint, UnixTime.instance.GetTommorowTime());
            }
        }
    }

    private void OpenRewardWindow()
    {
        Hashtable table = new Hashtable();
        table.Add("madeAct", madeActions);
        table.Add("rewardSidCount", GetSidCountDictionary());
        WindowManager.instance.AddWindowToQueue(WindowUtility.getGuestRewardWindow, WindowPriority.Normal, table);
        rewardWindowIsOpen = true;
    }

    private Dictionary<int, int> GetSidCountDictionary()
    {
        // Outputs of the tier last reached, copied into a new dictionary.
        int key = needActsAndSid[_lastActionsCount];
        var dic = new Dictionary<int, int>();
        foreach (var item in dataModel.GetGBbySid(key).Outs.Keys)
        {
            dic.Add(item, dataModel.GetGBbySid(key).Outs[item]);
        }
        return dic;
    }

    private void MadeGuestClick()
    {
        madeActions++;
        // The view update must come before the reward check because it refreshes
        // _lastActionsCount.
        UpdateButtonView();
        AddRewardToStock();
    }  

    public void SaveGuestManagerPrefs()
    {
        // Saves only in a friend's world, so a missing WorldManager or home world leaves the
        // stored count unchanged.
        if (WorldManager.instance == null || WorldManager.instance.IsFriendWorld == false)
        {
            return;
        }
        PrefsManager.SetObj(PrefsTypes.MadeGuestActions, madeActions);

    }

    private void OnDisable()
    {
        Stock.OnGuestAction -= MadeGuestClick;
    }

}

public class ButtonUpdateParametr
{
    public int sidForSprite { get; set; }
    public string messageText { get;   set; }
}
