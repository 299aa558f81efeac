/*
 * Fills one quest entry in a quest list from the quest model and keeps it current while enabled.
 * Initialize must run first: it loads questData, which every later step reads. It then builds the
 * mission rows, fills the reward slots, and hands text, sprites and timer state to the
 * QuestItemView. For timed quests it also subscribes to the global Timer tick. OnDisable undoes
 * the per-quest part: it unsubscribes, destroys the mission rows and clears the view. The reward
 * slot objects stay for reuse by the next Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestItemController : MonoBehaviour
{
    [SerializeField] private GameObject missionItem;
    [SerializeField] private UIGrid targetsGrid;
    
    [SerializeField] private int maxRewardElements;
    [SerializeField] private GameObject questRewardItem;
    [SerializeField] private UIGrid rewardsGrid;
    
    [SerializeField] private QuestItemView view;
    [SerializeField] private GameObject highlightSprite;
    [SerializeField] private UICenterOnChild centerOnChild;

    /// <summary>
    /// Raised from a tick once the quest's end time has passed; listeners get no arguments.
    /// </summary>
    public event System.Action OnTimerExpired;

    private GameDataModel.QuestData questData;

    private int skipQuestPrice;
    private int currentQuestID;

    /// <summary>
    /// Mission rows are created on each Initialize and destroyed in OnDisable; reward slots are
    /// created once and kept.
    /// </summary>
    GameObject[] missionObjects;
    GameObject[] createdRewardItems;

    public void Initialize(int qId)
    {
        InitializeItemData(qId);
        CreateMissionItems();
        RenewRewardItems();
        UpdateViewText();
        UpdateNewMark(qId);
        UpdateBack();
        UpdateViewSprites();
        UpdateSkipCost();
        initTimer();
    }

    private void InitializeItemData(int questId)
    {
        currentQuestID = questId;
        questData = GameData.GetModel<GameDataModel.QuestDataModel>().GetQuest(questId);
    }

    private void CreateMissionItems()
    {
        missionObjects = new GameObject[questData.missions.Count];
        int i = 0;
        // Rows are laid out in mission ID order, not in the model's stored order.
        var sorted = questData.missions.OrderBy(item => item.ID).ToList();
        foreach (var missionData in sorted)
        {
            GameObject mission = NGUITools.AddChild(targetsGrid.gameObject, missionItem);
            MissionTargetItem item = mission.GetComponent<MissionTargetItem>();
            item.Initialization(currentQuestID, missionData, view);
            missionObjects[i] = mission;
            i++;
        }
        targetsGrid.Reposition();
    }
    
    /// <summary>
    /// The order matters. The slots must exist before they can be hidden, and all of them are
    /// hidden before the ones with a bonus are shown. That way a quest with fewer bonuses than the
    /// previous one leaves no old slots visible.
    /// </summary>
    private void RenewRewardItems()
    {
        CheckRewardVisibility();
        CreateRewardItems();
        DisableRewardItems();
        UpdateRewardItems();
    }

    private void CheckRewardVisibility()
    {
        if (questData.bonus.Count > 0)
        {
            view.EnableDisableRewardTab(true);
        }
        else
        {
            view.EnableDisableRewardTab(false);
        }
    }

    private void CreateRewardItems()
    {
        // Slots are built only on the first call; later Initialize calls reuse the same
        // maxRewardElements objects.
        if (createdRewardItems != null) {
           return;
        }
        createdRewardItems = new GameObject[maxRewardElements];
        for (int i = 0; i < maxRewardElements; i++)
        {
            GameObject reward = NGUITools.AddChild(rewardsGrid.gameObject, questRewardItem);
            createdRewardItems[i] = reward;
        }
        rewardsGrid.Reposition();
    }

    private void UpdateRewardItems()
    {
        int i = 0;
        foreach (var bonus in questData.bonus)
        {
            // Bonus keys are strings in the quest data and are parsed to int item IDs; the i-th
            // bonus fills the i-th slot.
            int sid = int.Parse(bonus.Key);
            int count = bonus.Value;
            
            QuestUniversalItem qui = createdRewardItems[i].GetComponent<QuestUniversalItem>();
            qui.InitializationForRewardSmall(sid, count);
            
            NGUITools.SetActive(qui.gameObject, true);

            i++;
        }
    }
   
    private void DisableRewardItems()
    {
        for (int j = 0; j < maxRewardElements; j++)
        {
            NGUITools.SetActive(createdRewardItems[j], false);
        }
    }

    private void UpdateViewText()
    {
        string title = Lang.localeDictionary[questData.title];
        string description = Lang.localeDictionary[questData.description];
        view.UpdateText(title, description);
    }

    private void UpdateNewMark(int questId)
    {
        StartCoroutine(view.UpdateNewMark(questId));
    }

    private void UpdateBack()
    {
        StartCoroutine(view.UpdateSpriteAndCollider(questData.missions.Count));
    }

    private void UpdateViewSprites()
    {
        view.UpdatePersonage(questData.character);
    }

    private void UpdateSkipCost()
    {
        // Reads the quest again by currentQuestID into a local that shadows the questData field.
        GameDataModel.QuestData questData = GameData.GetModel<GameDataModel.QuestDataModel>().GetQuest(currentQuestID);
        int res = 0;
        // Adds up the skip price of each mission whose first target is not yet covered in stock
        // for the needed amount. Example: missions with skip 5 and 7, where only the first is
        // covered, give a total of 7.
        foreach (var item in questData.missions)
        {
            if (Stock.instance.CheckMaterial(item.target[0], item.need))
            {
                continue;
            }
            res += item.skip;
        }
        skipQuestPrice = res;
    }

    private void initTimer()
    {
        // Type 9 marks a timed quest: it gets the framed skin, shows the remaining time at once
        // and then refreshes on each Timer tick. Other quests get the plain skin, and UpdateTimer
        // with no argument hides the timer.
        if (questData.type == 9)
        {
            view.SetTimerQuestSkin(true);

            UpdateTimer();
            Timer.OnTick += onTick;
        }
        else
        {
            view.SetTimerQuestSkin(false);
            view.UpdateTimer();
        }
    }

    private void UpdateTimer()
    {
        // Seconds left until the quest's end time.
        int unixTime = questData.timeEnd - UnixTime.instance.GetNowTime();

        if (unixTime > 0)
        {
            view.UpdateTimer(TimeConverter.timeToDays(unixTime));
        }
        else
        {
            // When time runs out, the item stops listening to ticks before it raises
            // OnTimerExpired.
            Timer.OnTick -= onTick;
            if (OnTimerExpired != null)
                OnTimerExpired();
        }
    }

    private void onTick()
    {
        UpdateTimer();
    }

    private void OnDisable()
    {
        // Unsubscribing here keeps ticks from reaching a disabled item.
        Timer.OnTick -= onTick;
        ClearOldItems();
        MakeViewDefault();
        DisableShineItem();
    }

    private void ClearOldItems()
    {
        // There is nothing to destroy if Initialize never ran.
        if (missionObjects == null)
        {
            return;
        }
        foreach (GameObject mission in missionObjects)
        {
            DestroyImmediate(mission);
        }     
    }

    private void MakeViewDefault()
    {
        view.ClearViewOnDisable();
    }

    /// <summary>
    /// Highlights this item and scrolls the list to center on it. After five seconds it removes the
    /// highlight and turns centering off. It has to be run with StartCoroutine.
    /// </summary>
    public IEnumerator ShineItem()
    {
        NGUITools.SetActive(highlightSprite, true);
        centerOnChild.enabled = true;
        centerOnChild.CenterOn(transform);
        yield return new WaitForSeconds(5f);
        DisableShineItem();
    }

    private void DisableShineItem()
    {
        NGUITools.SetActive(highlightSprite, false);
        centerOnChild.enabled = false;
    }
}
