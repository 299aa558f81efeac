/*
 * Handles a rewarded-ad window for a unit. Before an ad plays, it shows a watch button and an
 * auto-scrolling strip of every material the unit's pools can drop. After a successful ad, static
 * isAddWatched makes Initialization build CHESTS_AMOUNT reward items from the pool SetRewardPool
 * picks. Because the flags are static, they are shared by all instances and outlive a single
 * window. Closing is refused while an ad has been watched and no item is marked rewarded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityAds;
using UnityEngine;

public class WatchAddWindow : Window
{
    #region Fields

    /// <summary>
    /// Number of reward items created after an ad, numbered 1 to 3.
    /// </summary>
    public static int CHESTS_AMOUNT = 3;

    public List<TweenScale> tweenShades;

    public UILabel titleLabel;
    public UILabel watchAddButtonLabel;
    public UILabel hintLabel;
    public GameObject watchAddRewardItemPrefab;
    public GameObject watchAddContainer;
    public GameObject giveRewardContainer;

    [SerializeField]
    private GameObject Grid;
    [SerializeField]
    private GameObject CinemaRewardItemPrefab;

    [SerializeField]
    private RewardPool curRewardPool;

    private float currentAutoSpeed;
    private int firstAttemptTime;

    /// <summary>
    /// Static flags shared across all instances of the window. ResetWindow and the before-ad branch
    /// of Initialization reset them.
    /// </summary>
    private static bool isAddWatched;
    private static bool isRewarded;
    private static bool isCanReroll;

    private int unitSid;

    [SerializeField]
    private CWScrollView scrollView;
    /// <summary>
    /// Items in the scrolling preview strip.
    /// </summary>
    private List<CinemaRewardItem> rewardItems = new List<CinemaRewardItem>();
    public float scrollAutoSpeed = 10f;
    public List<WatchAddRewardItem> curItems;

    #endregion

    #region UNITY

    protected override void Initialization()
    {
        base.Initialization();

        currentAutoSpeed = scrollAutoSpeed;

        // After an ad, it builds the reward items and shows the reward container; otherwise it
        // clears every flag, animates the shades and shows the watch container.
        if (isAddWatched)
        {
            SetRewardPool();

            for (int i = 1; i <= CHESTS_AMOUNT; i++)
            {
                GameObject rewObj = NGUITools.AddChild(giveRewardContainer, watchAddRewardItemPrefab);
                WatchAddRewardItem reward = rewObj.GetComponent<WatchAddRewardItem>();
                reward.Initialization(curRewardPool, i, unitSid, true);
                curItems.Add(rewObj.GetComponent<WatchAddRewardItem>());
            }

            NGUITools.SetActive(watchAddContainer, false);
            NGUITools.SetActive(giveRewardContainer, true);
        }
        else
        {
            isRewarded = false;
            isCanReroll = false;
            isAddWatched = false;

            SpreadShades();

            NGUITools.SetActive(watchAddContainer, true);
            NGUITools.SetActive(giveRewardContainer, false);
        }

        SetLocales();

        UpdateRewardItems();
    }

    /// <summary>
    /// Scrolls by speed times frame time; at 10 units per second and 60 fps, that is about 0.17 per
    /// frame.
    /// </summary>
    public void Update()
    {
        if (scrollView.gameObject.active)
        {
            scrollView.MoveRelative(new Vector3(currentAutoSpeed * Time.deltaTime, 0f));
        }
    }

    private void UpdateRewardItems()
    {
        GameDataModel.WatchAddData watchAdd = GameData.GetModel<GameDataModel.WatchAddDataModel>().GetData(unitSid);

        // Holding the mouse on a preview item pauses the strip and releasing it resumes, through
        // static delegates.
        CinemaRewardItem.OnMouseDownDelegate += PauseAutoScroll;
        CinemaRewardItem.OnMouseUpDelegate += ResumeAutoScroll;

        var poolMaterials = new List<CinemaRewardItemVO>();

        foreach (var pool in watchAdd.currentPools)
        {
            foreach (var material in pool.poolMaterials)
            {
                // Removes duplicates by sid across all pools, keeping the first pool's MaxOnceDrop
                // for a shared sid.
                if (poolMaterials.FirstOrDefault(item => item.sid == material.SID) == null)
                {
                    poolMaterials.Add(new CinemaRewardItemVO(material.SID, material.MaxOnceDrop));
                }
            }
        }

        for (int i = 0; i < poolMaterials.Count; i++)
        {
            GameObject itemObj = NGUITools.AddChild(Grid, CinemaRewardItemPrefab);
            CinemaRewardItem item = itemObj.GetComponent<CinemaRewardItem>();
            item.Initialization(poolMaterials[i]);
            rewardItems.Add(item);
        }
    }

    private void PauseAutoScroll()
    {
        currentAutoSpeed = 0f;
    }

    private void ResumeAutoScroll()
    {
        currentAutoSpeed = scrollAutoSpeed;
    }

    public void DisableButtons()
    {
        if (curItems != null)
        {
            foreach (WatchAddRewardItem item in curItems)
            {
                if (item != null)
                {
                    item.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
    }

    public void EnableButtons()
    {
        if (curItems != null)
        {
            foreach (WatchAddRewardItem item in curItems)
            {
                if (item != null)
                {
                    item.GetComponent<BoxCollider>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Locks the reward items and ends the cycle as rewarded, so the next close destroys the items.
    /// </summary>
    public void ResetWindow()
    {
        DisableButtons();
        isCanReroll = false;
        isAddWatched = false;
        isRewarded = true;
    }

    /// <summary>
    /// Moves every item except the chosen one to the Third pool; the chosen item keeps its reward.
    /// </summary>
    public void Reroll(bool value, int itemNumber)
    {
        hintLabel.text = Lang.localeDictionary["flash:1502357574166"];

        isCanReroll = value;

        foreach (WatchAddRewardItem item in curItems)
        {
            if (item != null)
            {
                if (item.itemNumber != itemNumber)
                {
                    item.Initialization(RewardPool.Third, item.itemNumber, unitSid, false);
                }
            }
        }
    }

    /// <summary>
    /// Values start at 1, so Fourth equals 4.
    /// </summary>
    public enum RewardPool
    {
        First = 1,
        Second,
        Third,
        Fourth
    }

    /// <summary>
    /// Picks Fourth once the ad limit is reached. On a first attempt (time 0), it records now on
    /// the cinema and AdsManager and picks First. Otherwise it picks Third when a reroll is
    /// allowed, and Second when not.
    /// </summary>
    private void SetRewardPool()
    {
        if (AdsManager.Instance.IsLimitRiched)
        {
            curRewardPool = RewardPool.Fourth;
        }
        else
        {

            if (firstAttemptTime == 0)
            {
                firstAttemptTime = UnixTime.instance.GetNowTime();
                Cinema cinema = UnitsManager.instance.FindBySid(int.Parse(this.unitSid.ToString())) as Cinema;
                cinema.firstAttemptTime = firstAttemptTime;
                AdsManager.Instance.SetAdvertisingDataFirstAttemptTime(this.unitSid, firstAttemptTime);
                curRewardPool = RewardPool.First;
            }
            else if (isCanReroll)
            {
                curRewardPool = RewardPool.Third;
            }
            else
            {
                curRewardPool = RewardPool.Second;
            }
        }
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1502356982873"];
        hintLabel.text = Lang.localeDictionary["flash:1502357415631"];
        watchAddButtonLabel.text = Lang.localeDictionary["flash:1502357799641"];
    }

    #endregion

    #region Public API

    /// <summary>
    /// contentParams must hold string values for "unitSid" and "1stAttemptTime"; int.Parse throws
    /// on non-numeric text. These must be set before Initialization, which reads unitSid and
    /// firstAttemptTime.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);
        this.unitSid = int.Parse((string)contentParams["unitSid"]);
        this.firstAttemptTime = int.Parse((string)contentParams["1stAttemptTime"]);
        Initialization();
    }

    public void MakeAllSecondFirstItemNotRewarded()
    {
        foreach (WatchAddRewardItem item in curItems)
        {
            if (item != null)
            {
                item.isShownFromSecondPool = false;
            }
        }
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        bool isAnyAdditionalItemRewarded = false;

        // Gives the reward of only the first item marked as rewarded or shown from the second
        // pool, then stops looking.
        foreach (WatchAddRewardItem item in curItems)
        {
            if (item != null)
            {
                if (item.isShownFromSecondPool || item.isThisItemRewarded)
                {
                    item.HardGiveRewardItem();
                    isAnyAdditionalItemRewarded = item.isShownFromSecondPool || item.isThisItemRewarded;
                    break;
                }
            }
        }

        // An ad was watched but no item was claimed, so the items are highlighted and the window
        // stays open.
        if (isAddWatched && !isAnyAdditionalItemRewarded)
        {
            foreach (WatchAddRewardItem item in curItems)
            {
                if (item != null)
                {
                    item.HighlightItemButtons();
                }
            }
            return;
        }

        // Drops items already destroyed, which Unity compares as null.
        List<WatchAddRewardItem> existItems = new List<WatchAddRewardItem>();
        foreach(WatchAddRewardItem item in curItems)
        {
            if(item!= null)
            {
                existItems.Add(item);
            }
        }
        curItems.Clear();
        curItems = existItems;

        foreach (WatchAddRewardItem item in curItems)
        {
            if (isRewarded)
            {
                // Delays destruction by 0.1 s so items outlive the current frame.
                Destroy(item.gameObject, 0.1f);
            }
        }

        if (isRewarded)
        {
            curItems.Clear();
            // Asks the cinema to refresh its rewarded material counts after a completed reward.
            Cinema cinema = UnitsManager.instance.FindBySid(int.Parse(this.unitSid.ToString())) as Cinema;
            cinema.RefreshRewardedMaterialsCounts();
        }

        curItems.Clear();
        base.CloseWindow(CascadeClose);
    }
    #endregion

    #region Social API
    public void ClickOnWatchAddButton()
    {
        SoundManager.Instance.PlaySingle("Click");

        // ShowRewardGrid receives whether the rewarded video finished successfully.
        AdsManager.Instance.ShowAds("rewardedVideo", ShowRewardGrid);
    }

    private void ShowRewardGrid(bool isSuccess)
    {
        // A failed or skipped ad leaves the window in its before-ad state.
        if (!isSuccess)
        {
            return;
        }
        isAddWatched = true;

        Initialization();
    }
    #endregion

    #region Animation
    /// <summary>
    /// Restarts every shade tween from its beginning.
    /// </summary>
    private void SpreadShades()
    {
        foreach (TweenScale item in tweenShades)
        {
            item.ResetToBeginning();
            item.PlayForward();
        }
    }
    #endregion
}
