/*
 * Runs a timed reward chain. The player steps through retention items, each with a wait time from
 * RetentionDataModel entry 1, and the chain ends with a main reward added to stock. Setup waits
 * for all units to load, or for the tutorial to end when in the tutorial. It then restores the
 * item index from the user save JSON and the start time from prefs. The button is hidden if the
 * main reward is owned, the index is past the list or the player is outside the main world.
 * Otherwise a per-tick countdown is shown on timeLabel, and a glow tween plays once it drops below
 * zero. GetSaveData hands the index to the save system.
 */
using System.Collections;
using GameDataModel;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;

public class RetentionManager : MonoBehaviour, ISaveManager
{
    private static RetentionManager _instance;

    [SerializeField]
    private GameObject retentionButton;

    [SerializeField]
    private UILabel timeLabel;

    [SerializeField]
    private UISprite glowSprite;

    [SerializeField]
    private TweenScale tweenScaleSprite;

    /// <summary>
    /// Reloaded from entry 1 of RetentionDataModel by both LoadSave and
    /// GenerateTimeForNextRetentionItem.
    /// </summary>
    private RetentionData retentionData;

    private JsonData loadData;

    /// <summary>
    /// Unix time at which the current step started, persisted under PrefsTypes.RetentionTime so
    /// that LoadSave can work out the elapsed seconds.
    /// </summary>
    private int startTime;

    /// <summary>
    /// Kept in memory only. After a reload, LoadSave relies on the stock and unit counts of the
    /// main reward instead.
    /// </summary>
    private bool gotMainReward;

    public static RetentionManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RetentionManager>();
            }
            return _instance;
        }
    }

    public int GetCurrentRetentionItem { get; private set; }
    /// <summary>
    /// Seconds remaining for the current step, decremented once per Timer.OnTick.
    /// </summary>
    public int GetTimeForNextRetentionItem { get; private set; }

    private void Start()
    {
        // The button stays hidden until Init or LoadSave decides it should be shown.
        SetButtonActive(false);
        UnitPool.OnAllUnitsLoad += Init;
    }

    private void Init()
    {
        UnitPool.OnAllUnitsLoad -= Init;

        if (WorldManager.instance.IsTutorial)
        {
            StartCoroutine(CheckForStartRetentionWindow());
        }
        else
        {
            LoadSave();
        }
    }

    /// <summary>
    /// The start time is recorded and persisted before the wait is computed. Removing then adding
    /// the tick handler keeps it from being attached twice.
    /// </summary>
    public void StepToNextRetentionItem(int nextRetentionItem, bool isFinalReward)
    {
        startTime = UnixTime.instance.GetNowTime();
        PrefsManager.SetObj(PrefsTypes.RetentionTime, startTime);
        // This runs before the index is updated, so it still uses the old index. For example, with
        // index 2 and nextRetentionItem 3, the wait becomes Req[3].t, or retentionData.time when
        // Req has at most 3 entries. The index is then set to 2.
        GenerateTimeForNextRetentionItem();

        var window = WindowManager.instance.GetWindow("RetentionWindow").GetComponent<RetentionWindow>();

        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;

        GetCurrentRetentionItem = (nextRetentionItem - 1);

        if (!isFinalReward)
        {
            window.UpdateNextRetentionItem(nextRetentionItem);
        }
        else
        {
            window.UpdateMainReward();
        }
    }

    /// <summary>
    /// Adds one main-reward item to stock. On the next load, LoadSave sees that item and keeps the
    /// button hidden.
    /// </summary>
    public void GotMainReward()
    {
        Stock.instance.Add(retentionData.mainRewardSid, 1);
        GetCurrentRetentionItem++;
        gotMainReward = true;
        SetButtonActive(false);
    }

    /// <summary>
    /// Every tick shows the label, hides the glow and stops the tween before decrementing. A value
    /// of 2 therefore shows 1, then 0, and the third tick reaches -1. That tick detaches the
    /// handler and starts the glow animation.
    /// </summary>
    private void Timer_OnTick()
    {
        NGUITools.SetActive(timeLabel.gameObject, true);
        NGUITools.SetActive(glowSprite.gameObject, false);
        tweenScaleSprite.ResetToBeginning();
        tweenScaleSprite.enabled = false;
        GetTimeForNextRetentionItem--;
        timeLabel.text = TimeConverter.timeToString(GetTimeForNextRetentionItem);

        if (GetTimeForNextRetentionItem < 0)
        {
            Timer.OnTick -= Timer_OnTick;
            NGUITools.SetActive(timeLabel.gameObject, false);
            NGUITools.SetActive(glowSprite.gameObject, true);
            tweenScaleSprite.ResetToBeginning();
            tweenScaleSprite.PlayForward();
        }
    }

    /// <summary>
    /// Uses the next Req entry while one exists, and falls back to the final main-reward time once
    /// the index reaches the end of Req.
    /// </summary>
    private void GenerateTimeForNextRetentionItem()
    {
        retentionData = GameData.GetModel<RetentionDataModel>().GetData(1);
        if (GetCurrentRetentionItem + 1 < retentionData.devel.Req.Count)
        {
            GetTimeForNextRetentionItem = retentionData.devel.Req[GetCurrentRetentionItem + 1].t;
        }
        else
        {
            GetTimeForNextRetentionItem = retentionData.time;
        }
    }

    /// <summary>
    /// Subscribes to the end of the tutorial, then hides the button again after one second.
    /// </summary>
    private IEnumerator CheckForStartRetentionWindow()
    {
        BaseCutScene.OnTutorialEnd -= CutSceneNew_OnTutorialEnd;
        BaseCutScene.OnTutorialEnd += CutSceneNew_OnTutorialEnd;

        yield return new WaitForSeconds(1f);
        SetButtonActive(false);
    }

    /// <summary>
    /// Runs only once because it unsubscribes itself. The delayed window is invoked by method name,
    /// so renaming OpenWindowAfterDelay breaks the call.
    /// </summary>
    private void CutSceneNew_OnTutorialEnd()
    {
        BaseCutScene.OnTutorialEnd -= CutSceneNew_OnTutorialEnd;

        LoadSave();
        Invoke("OpenWindowAfterDelay", 1f);
    }

    private void OpenWindowAfterDelay()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.retentionWindow);
    }

    private void LoadSave()
    {
        retentionData = GameData.GetModel<RetentionDataModel>().GetData(1);

        // Without a "retention" key, the index keeps its current value.
        if (SceneGameData.instance.userJsonFile.Keys.Contains("retention"))
        {
            GetCurrentRetentionItem = int.Parse(SceneGameData.instance.userJsonFile["retention"].ToString());
        }

        int userUnitsCount = UnitsManager.instance.GetCount(retentionData.mainRewardSid);
        int userMaterialsCount = Stock.instance.GetMaterialCount(retentionData.mainRewardSid);
        // The button is hidden when the main reward is owned as a unit or as a material, when the
        // index exceeds Obj.Count, outside the main world, or after the main reward was collected
        // this session.
        if ((userUnitsCount + userMaterialsCount > 0) || (GetCurrentRetentionItem > retentionData.devel.Obj.Count) || (!WorldManager.instance.IsMainWorld) || (gotMainReward))
        {
            SetButtonActive(false);
            return;
        }

        SetButtonActive(true);

        // The remaining time is the step's wait minus the seconds elapsed since the saved start.
        // For example, Req[index].t of 3600 with 600 elapsed leaves 3000. An index equal to
        // Req.Count uses the final time instead.
        var timeDiff = UnixTime.instance.GetNowTime() - (int)PrefsManager.GetObj(PrefsTypes.RetentionTime);
        if (retentionData.devel.Req.Count == GetCurrentRetentionItem)
        {
            GetTimeForNextRetentionItem = retentionData.time - timeDiff;
        }
        else
        {
            GetTimeForNextRetentionItem = retentionData.devel.Req[GetCurrentRetentionItem].t - timeDiff;
        }

        // In a friend's world the remaining time is computed, but no countdown runs.
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;
    }

    private void SetButtonActive(bool value)
    {
        if (retentionButton != null)
        {
            NGUITools.SetActive(retentionButton, value);
        }
    }

    public void MakeFly(int sid, Transform parent)
    {
        Vector3 itemScaleAchievement = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        // Spawns the flying item under OverDepthItems at the parent's position, at a scale of 1.6.
        GameObject goRes = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
        goRes.transform.position = parent.position;
        goRes.transform.localScale = itemScaleAchievement;
        int num = 0;
        // boom receives 1 when the item's world x is below -100 and -1 otherwise.
        if (goRes.transform.position.x < -100f)
        {
            num = 1;
        }
        else
        {
            num = -1;
        }
        goRes.GetComponent<CollectedItem>().sid = sid;
        goRes.GetComponent<CollectedItem>().achievement = true;
        NGUITools.SetActive(goRes.GetComponent<CollectedItem>().shine, true);
        CollectedItem ci = goRes.GetComponent<CollectedItem>();
        ci.StartCoroutine(ci.boom(true, Vector3.zero, 1.5f, num));
        OverDepthItems.instance.LastObjectSpawned(goRes);
    }

    public object GetSaveData()
    {
        // Only the index is saved here. The step start time is kept separately in prefs.
        return GetCurrentRetentionItem;
    }

    private void OnDisable()
    {
        Timer.OnTick -= Timer_OnTick;
    }
}
