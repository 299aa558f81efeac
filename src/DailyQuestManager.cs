/*
 * Runs staged daily missions read from the static dailyQuestsData table. Each stage holds a
 * mission set, a mission count and a stage bonus. LoadQuests picks the stage from saved prefs,
 * then either restores saved progress or draws fresh missions through GenerateQuests. Gameplay
 * reports actions to CheckAction, which advances each mission's progress, pays that mission's
 * bonus to Stock and calls StageComplete once every drawn mission is done. StageComplete pays the
 * stage bonus and moves on, drawing the next stage's missions while stages remain. Progress and
 * stage are written to prefs on pause, and stage 0 stops CreateSender from placing its unit.
 */
using UnityEngine;
using SaveManagerNamespace;
using System.Collections.Generic;
using MiniJSON;
using System.Collections;

public class DailyQuestManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton, filled lazily by the instance getter with a scene search.
    /// </summary>
    private static DailyQuestManager _instance;
    /// <summary>
    /// Stage table indexed by the stage number as a string; each entry is read for "missions",
    /// "count" and "bonus".
    /// </summary>
    public static LitJson.JsonData dailyQuestsData;
    /// <summary>
    /// Progress of the drawn missions of the current stage, keyed by mission id and capped at that
    /// mission's "need".
    /// </summary>
    private Dictionary<string, int> dailyQuests;
    /// <summary>
    /// Current stage; GenerateQuests sets it to 0 when too few missions qualify, and LoadQuests
    /// treats a stored 0 as a first start.
    /// </summary>
    private int stage;

    public event System.Action OnDailyComplete;
    /// <summary>
    /// Unit id passed to PrefabsManager.GetUnit to get the sender prefab.
    /// </summary>
    public const int DAILY_SENDER = 999;

    public static DailyQuestManager instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = GameObject.FindObjectOfType<DailyQuestManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Only stages 1 to 3 take progress. For a drawn mission whose controller and event match, each
    /// target entry equal to fId adds count while progress is below need. Reaching need clamps
    /// progress and pays the mission bonus once, since the below-need test fails on later calls.
    /// Example: need 5, progress 4, count 3 gives 7, stored as 5.
    /// </summary>
    public void CheckAction(string controller, string _event, string fId, int count = 1)
    {
        if(stage > 0 && stage < 4)
        {
            var stageData = dailyQuestsData[stage.ToString()]["missions"];
            // Iterating a copy lets the loop write progress into this.dailyQuests without changing
            // the dictionary it enumerates.
            var dailyQuests = new Dictionary<string, int>(this.dailyQuests);
            foreach(var q in dailyQuests.Keys)
            {
                if(stageData[q]["controller"].ToString().Equals(controller)
                    && stageData[q]["event"].ToString().Equals(_event)
                )
                {
                    for(int i = 0; i < stageData[q]["target"].Count; i++)
                    {
                        if(stageData[q]["target"][i].ToString() == fId && this.dailyQuests[q] < int.Parse(stageData[q]["need"].ToString()))
                        {
                            this.dailyQuests[q] += count;
                            if(this.dailyQuests[q] >= int.Parse(stageData[q]["need"].ToString()))
                            {
                                this.dailyQuests[q] = int.Parse(stageData[q]["need"].ToString());
                                var bonus = new Dictionary<int, int>();
                                // Bonus keys are item ids and values are amounts, both parsed to
                                // int for Stock.AddAll.
                                foreach(var key in stageData[q]["bonus"].Keys)
                                {
                                    bonus.Add(int.Parse(key), int.Parse(stageData[q]["bonus"][key].ToString()));
                                }

                                Stock.instance.AddAll(bonus);
                            }
                        }
                    }
                }
            }

            // The stage completes when the number of missions at their need equals the current
            // stage's MissionCount.
            int compCount = 0;
            foreach(var q in this.dailyQuests.Keys)
            {
                if(this.dailyQuests[q] >= int.Parse(stageData[q]["need"].ToString()))
                {
                    compCount++;
                }
            }

            if(compCount == MissionCount)
            {
                StageComplete();
            }
        }
    }

    /// <summary>
    /// The bonus is collected before stage++, so it belongs to the stage just finished. The next
    /// stage's missions are drawn only while that stage number is within dailyQuestsData. The bonus
    /// is paid last.
    /// </summary>
    void StageComplete()
    {
        var bonus = new Dictionary<int, int>();
        foreach(var key in dailyQuestsData[stage.ToString()]["bonus"].Keys)
        {
            bonus.Add(int.Parse(key), int.Parse(dailyQuestsData[stage.ToString()]["bonus"][key].ToString()));
        }

        // Empties stored progress, so LoadQuests restores nothing until a later pause saves again.
        PrefsManager.SetObj(PrefsTypes.DailyQuests, string.Empty);

        var fields = new Hashtable();
        fields.Add("id", "dailyQuest");
        fields.Add("bonuses", bonus);

        stage++;
        if(stage <= dailyQuestsData.Count)
        {
            GenerateQuests();
        }

        Stock.instance.AddAll( bonus );
    }

    /// <summary>
    /// Needs dailyQuestsData loaded first. A stored stage of 0 starts stage 1, and a time past the
    /// saved checkpoint restarts at stage 1 with fresh missions. Otherwise a stage within the table
    /// restores progress from the JSON that OnApplicationPause saved.
    /// </summary>
    public void LoadQuests()
    {
        dailyQuests = new Dictionary<string, int>();
        stage = (int)PrefsManager.GetObj(PrefsTypes.DailyQuestStage);
        var checkTime = (int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint);

        if(stage == 0)
        {
            stage++;
            GenerateQuests();
        }
        else if(UnixTime.instance.GetNowTime() > checkTime)
        {
            stage = 1;
            GenerateQuests();
        }
        else if(stage <= dailyQuestsData.Count)
        {
            var data = PrefsManager.GetObj(PrefsTypes.DailyQuests).ToString();
            dailyQuests = new Dictionary<string, int>();
            // If the stored text does not deserialize to an object, map is null and progress stays
            // empty.
            var map = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
            if(map != null)
            {
                foreach(var pair in map)
                {
                    dailyQuests.Add(pair.Key, int.Parse(pair.Value.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Keeps missions whose levelStart is below and levelFinish above the user level, both strict:
    /// with 5 and 10, levels 6 to 9 qualify. With at least 3 candidates it draws MissionCount of
    /// them at random, each starting at progress 0. With fewer it sets stage to 0.
    /// </summary>
    public void GenerateQuests()
    {
        var count = MissionCount;
        var availableQuests = new List<string>();
        var missions = dailyQuestsData[stage.ToString()]["missions"];
        foreach(var mission in missions.Keys)
        {
            LitJson.JsonData m = missions[mission];
            if(int.Parse(m["levelStart"].ToString()) < User.instance.userLevel &&
                int.Parse(m["levelFinish"].ToString()) > User.instance.userLevel)
            {
                availableQuests.Add(mission);
            }
        }

        dailyQuests.Clear();
        if(availableQuests.Count >= 3)
        {
            for(int i = 0; i < count; i++)
            {
                // The int Random.Range excludes its upper bound, and removing each pick keeps the
                // drawn missions distinct.
                int r = Random.Range(0, availableQuests.Count);
                dailyQuests.Add(availableQuests[r], 0);
                availableQuests.Remove(availableQuests[r]);
            }
        }
        else
        {
            stage = 0;
        }
    }

    /// <summary>
    /// Does nothing in the tutorial or at stage 0. Otherwise it instantiates the sender unit on the
    /// parent's island and places it next to the parent.
    /// </summary>
    public void CreateSender(GameObject parent)
    {
        if(!CheckSenderCondition())
        {
            return;
        }

        GameObject unitObj = GameObject.Instantiate(
            PrefabsManager.instance.GetUnit(DAILY_SENDER), 
            Vector2.zero, 
            Quaternion.identity
        );
        var unit = unitObj;
        var unitReplace = parent.GetComponent<Replace>();
        var unitCreate = unitObj.GetComponentInChildren<Replace>();
        unitCreate.fromShop = false;

        {
            unitCreate.unitIsland = unitReplace.unitIsland;
            // Last column of the parent (x + width - 1), one row past its far edge (y + length): a
            // parent at (4,2) with size (3,2) gives (6,4).
            unitCreate.positionInGrid = new Vector2(
                unitReplace.positionInGrid.x + unitReplace.GetComponent<Unit>().lengthXwidth.x - 1,
                unitReplace.positionInGrid.y + unitReplace.GetComponent<Unit>().lengthXwidth.y
            );

            // Parented to the island first so that localPosition is the island-relative position
            // from ConvertToUnityDimention.
            unit.transform.parent = unitReplace.unitIsland.transform;
            unit.transform.localPosition = Island.ConvertToUnityDimention(unit.GetComponentInChildren<Replace>().positionInGrid);

            // Each sprite keeps its offset from the first sprite's original order, rebased on the
            // depth of the new cell: orders 10 and 12 with depth 40 become 40 and 42. The base is
            // read before the loop, so rewriting sprites[0] does not shift later offsets.
            var sprites = unitObj.GetComponentsInChildren<SpriteRenderer>(true);
            int sortingOrder = sprites[0].sortingOrder;
            foreach(var s in sprites)
            {
                int diff = s.sortingOrder - sortingOrder;
                int depth = Replace.CalculateUnitDepth(unit.GetComponentInChildren<Replace>().positionInGrid, unit.GetComponentInChildren<Unit>());
                s.sortingOrder = depth + diff;
            }
        }
    }

    bool CheckSenderCondition()
    {
        if(WorldManager.instance.IsTutorial)
        {
            return false;
        }
        else
        {
            return NeedInstantiateSender();
        }
    }

    /// <summary>
    /// Queues the window at stage 4 or at any stage from 1 to the table size; stage 0 queues
    /// nothing.
    /// </summary>
    public void OpenDailyWindow()
    {
        if(stage == 4)
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.dailyQuestWindow, WindowPriority.Normal, null);
        }
        else if(stage > 0 && stage <= dailyQuestsData.Count)
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.dailyQuestWindow, WindowPriority.Normal, null);
        }
    }

    /// <summary>
    /// Saves only when the app pauses, not on resume. The TimeCheckpoint that LoadQuests compares
    /// against is not written here.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            var data = Json.Serialize(dailyQuests);
            PrefsManager.SetObj(PrefsTypes.DailyQuests, data);
            PrefsManager.SetObj(PrefsTypes.DailyQuestStage, stage);
        }
    }

    public LitJson.JsonData StageBonus
    {
        get
        {
            return dailyQuestsData[stage.ToString()]["bonus"];
        }
    }

    /// <summary>
    /// Returns the key at position itemNum in the dictionary's enumeration order, or an empty
    /// string when itemNum is negative or past the last key.
    /// </summary>
    public string GetQuestIdByNumber(int itemNum)
    {
        int count = 0;
        string questId = string.Empty;
        foreach(var key in dailyQuests.Keys)
        {
            if(itemNum == count)
            {
                questId = key;
                break;
            }
            count++;
        }
        return questId;
    }

    public LitJson.JsonData GetQuestItem(string qId)
    {
        return dailyQuestsData[stage.ToString()]["missions"][qId];
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an id that is not among the drawn
    /// missions.
    /// </summary>
    public int GetQuestProgress(string qId)
    {
        return dailyQuests[qId];
    }

    /// <summary>
    /// Parsed from the current stage's "count", so it needs stage to be a key of dailyQuestsData.
    /// </summary>
    public int MissionCount
    {
        get
        {
            return int.Parse(dailyQuestsData[stage.ToString()]["count"].ToString());
        }
    }

    public int Stage
    {
        get
        {
            return stage;
        }
    }

    public bool NeedInstantiateSender()
    {
        if(stage > 0) return true;
        return false;
    }
}
