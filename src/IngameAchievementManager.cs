/*
 * Tracks each player's progress on in-game achievements defined in the game data model, keeping
 * one save record per achievement id. A component found in the scene, or created on demand, holds
 * the loaded definitions and records. Initialization fills both, then runs the daily-visit check
 * and registers the friends-count listener, and both report back through
 * SetIngameAchievementProgress. Gameplay code reports actions as controller, action and sid keys,
 * which are mapped to an achievement id whose score is added to or written over. Claiming a reward
 * advances the achievement's stage, and OnAchievementProggresChange announces each change so the
 * UI can redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using LitJson;
using Newtonsoft.Json;
using UI.Windows.SuperRatingWindow.AchievementWindow;
using UnityEngine;
using Object = UnityEngine.Object;


 public class IngameAchievementManager : MonoBehaviour
{
    [SerializeField] public IGameAchievement[] ingameAchievements;

    private Dictionary<int, IngameAchievementSaveData> _ingameAchievementSave;
    private IngameAchievementDataModel _ingameAchievementData;
    private static IngameAchievementManager _instance;
    /// <summary>
    /// Raised with the affected achievement's definition after each progress call and each claim
    /// attempt; one event serves all achievements, so listeners filter by Id.
    /// </summary>
    public static Action<IngameAchievementData> OnAchievementProggresChange;

    /// <summary>
    /// Uses the scene's existing manager if there is one, otherwise adds a new one to a bare
    /// GameObject, so callers always get an instance; Unity's null comparison also treats a
    /// destroyed instance as missing.
    /// </summary>
    private static IngameAchievementManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<IngameAchievementManager>();
            }

            if (_instance == null)
            {
                GameObject controllerObject = new GameObject();
                _instance = controllerObject.AddComponent<IngameAchievementManager>();
            }

            return _instance;
        }
    }


    public static Dictionary<int, IngameAchievementSaveData> IngameAchievementSave
    {
        get
        {
            if (Instance._ingameAchievementSave == null)
            {
                Initialization();
            }

            return Instance._ingameAchievementSave;
        }
    }

    public static IngameAchievementDataModel IngameAchievementData
    {
        get
        {
            if (Instance != null && Instance._ingameAchievementData == null)
            {
                Initialization();
            }

            if (Instance != null)
            {
                return Instance._ingameAchievementData;
            }
            return GameData.GetModel<IngameAchievementDataModel>();
        }
    }

    /// <summary>
    /// Order matters: LoadSave iterates the definitions LoadData fetched, and the start checks
    /// report progress that indexes the dictionary LoadSave builds. Each call rebuilds the records
    /// from the saved JSON.
    /// </summary>
    public static void Initialization()
    {
        Instance.LoadData();
        Instance.LoadSave();
        Instance.CheckStartAchievementsFromSave();
    }

    private void LoadData()
    {
        _ingameAchievementData = GameData.GetModel<IngameAchievementDataModel>();
    }

    private void LoadSave()
    {
        JsonData save = null;
        try
        {
            save = SceneGameData.instance.userJsonFile["IngameAchievement"];
        }
        catch (Exception e)
        {
            Debug.Log("Create new Save for IngameAchievement. Error: " + e);
        }

        // Add throws on a repeated key, so achievement Ids in the data model must be unique.
        _ingameAchievementSave = new Dictionary<int, IngameAchievementSaveData>();
        foreach (var t in _ingameAchievementData.ingameAchievementData)
        {
            _ingameAchievementSave.Add(t.Id, GetIngameAchievementSaveData(t, save));
        }
    }

    /// <summary>
    /// Reads one record from the JSON node keyed by the achievement Id as a string, converting
    /// values through ToString and int.Parse and reading one claimed flag per current mission. Any
    /// failure while reading discards the partial record, and the fallback gives stage 0, score 0
    /// and one 0 flag per mission. On both paths TakeLastReward ends up with exactly Missions.Count
    /// entries, and saved flags beyond that count are ignored.
    /// </summary>
    private IngameAchievementSaveData GetIngameAchievementSaveData(IngameAchievementData data, JsonData save)
    {
        IngameAchievementSaveData ingameAchievementSaveData = null;
        if (save != null)
        {
            try
            {
                ingameAchievementSaveData = new IngameAchievementSaveData
                {
                    CurrentIndex = int.Parse(save[data.Id.ToString()]["CurrentIndex"].ToString()),
                    CurrentScore = int.Parse(save[data.Id.ToString()]["CurrentScore"].ToString()),
                    TakeLastReward = new List<int>()
                };
                for (int i = 0; i < data.Missions.Count; i++)
                {
                    ingameAchievementSaveData.TakeLastReward.Add(int.Parse(save[data.Id.ToString()]["TakeLastReward"][i].ToString()));
                }
            }
            catch (Exception e)
            {
                Debug.Log("Create new IngameAchievementItem. Error: " + e);
                ingameAchievementSaveData = null;
            }
        }
        if (ingameAchievementSaveData == null)
        {
            ingameAchievementSaveData = new IngameAchievementSaveData
            {
                CurrentIndex = 0,
                CurrentScore = 0,
                TakeLastReward = new List<int>()
            };
            for (int i = 0; i < data.Missions.Count; i++)
            {
                ingameAchievementSaveData.TakeLastReward.Add(0);
            }
        }
        
        return ingameAchievementSaveData;
    }

    private void CheckStartAchievementsFromSave()
    {
        IngameAchievementVisitGame visitGame = new IngameAchievementVisitGame();
        visitGame.Initialization();
        IngameAchievementFbFriends fbFriends = new IngameAchievementFbFriends();
        fbFriends.Initialization();
    }
    
    /// <summary>
    /// Returns the live dictionary itself rather than a snapshot; reading it also initializes the
    /// manager if needed.
    /// </summary>
    public static object GetSaveData()
    {
        Debug.Log("IngameAchievementSave. GetSave: \n" + JsonConvert.SerializeObject(IngameAchievementSave));
        return IngameAchievementSave;
    }

    /// <summary>
    /// Maps the action to an achievement, then adds count to its score, or overwrites the score
    /// when isIncrement is false. Example: a score of 3 becomes 4 for an increment of 1, but 7 for
    /// count 7 with isIncrement false. The score is not capped and the stage does not move here. If
    /// definitions are not loaded yet, the id lookup returns 0 and the call is ignored.
    /// </summary>
    public static void SetIngameAchievementProgress(string controller, string action, int sid = 0, int count = 1, bool isIncrement = true)
    {
        int id = GetIngameAchievementId(controller, action, sid);
        if (id == 0)
        {
            return;
        }
        IngameAchievementData ingameAchievementData = GetIngameAchievementDataById(id);
        if (ingameAchievementData == null)
        {
            Debug.LogError("IngameAchievementData = null");
            return;
        }
        if (sid != 0 && ingameAchievementData.Missions.First().Sid != sid)
        {
            return;
        }
        IngameAchievementSaveData ingameAchievementSaveData = Instance._ingameAchievementSave[id];
        Debug.Log("SetIngameAchievementProgress. Id: " + id + ". Controller: " + controller + ". Action: " + action + ". Sid: " + sid + ". Count:" + count + ". IsIncrement: " + isIncrement);

        if (isIncrement)
        {
            ingameAchievementSaveData.CurrentScore += count;
        }
        else
        {
            ingameAchievementSaveData.CurrentScore = count;
        }
        
        if (OnAchievementProggresChange != null)
        {
            OnAchievementProggresChange(ingameAchievementData);
        }
    }

    /// <summary>
    /// Claims the current stage only once the score has reached its target: that stage's flag
    /// becomes 1 and CurrentIndex moves on. The score is kept, so it counts toward later stages.
    /// With targets 5 and 10 and a score of 7, claiming stage 0 leaves a score of 7 at stage 1,
    /// which needs 10. The id must exist in the save, and CurrentIndex must be below
    /// Missions.Count, which callers check through IsCanTakeReward.
    /// </summary>
    public static void SaveTakeReward(int id)
    {
        IngameAchievementSaveData ingameAchievementSaveData = Instance._ingameAchievementSave[id];
        IngameAchievementData ingameAchievementData = GetIngameAchievementDataById(id);
        if (ingameAchievementData == null)
        {
            Debug.LogError("IngameAchievementData = null");
            return;
        }

        if (ingameAchievementSaveData.CurrentScore >= ingameAchievementData.Missions[ingameAchievementSaveData.CurrentIndex].Count)
        {
            ingameAchievementSaveData.TakeLastReward[ingameAchievementSaveData.CurrentIndex] = 1;
            ingameAchievementSaveData.CurrentIndex++;
        }
        Debug.Log("SaveTakeReward. AchievementId: " + id + ". StageId: " + ingameAchievementSaveData.CurrentIndex);

        if (OnAchievementProggresChange != null)
        {
            OnAchievementProggresChange(ingameAchievementData);
        }
    }

    /// <summary>
    /// Scans achievements in list order and returns the first one whose first mission matches all
    /// three keys. The break after the first inner pass means later missions are never compared.
    /// Returns 0 when nothing matches or when definitions are not loaded.
    /// </summary>
    public static int GetIngameAchievementId(string controller, string action, int sid = 0)
    {
        if (Instance == null || Instance._ingameAchievementData == null)
        {
            Debug.LogError("IngameAchievementData = null");
            return 0;
        }
        List<IngameAchievementData> ingameAchievementDatas = Instance._ingameAchievementData.ingameAchievementData;
        for (int i = 0; i < ingameAchievementDatas.Count; i++)
        {
            for (int j = 0; j < ingameAchievementDatas[i].Missions.Count; j++)
            {
                if (ingameAchievementDatas[i].Missions[j].Action == action &&
                    ingameAchievementDatas[i].Missions[j].Controller == controller &&
                    ingameAchievementDatas[i].Missions[j].Sid == sid)
                {
                    return ingameAchievementDatas[i].Id;
                }
                break;
            }
        }
        return 0;
    }

    /// <summary>
    /// Has no early exit, so if Ids repeat the last match wins; returns null when none matches.
    /// </summary>
    public static IngameAchievementData GetIngameAchievementDataById(int id)
    {
        IngameAchievementData ingameAchievementData = null;
        for (int i = 0; i < Instance._ingameAchievementData.ingameAchievementData.Count; i++)
        {
            if (Instance._ingameAchievementData.ingameAchievementData[i].Id == id)
            {
                ingameAchievementData = Instance._ingameAchievementData.ingameAchievementData[i];
            }
        }

        return ingameAchievementData;
    }

    /// <summary>
    /// A stageId equal to Missions.Count means every stage is claimed. Otherwise the running score
    /// is compared with that stage's target: with targets 5 and 10 and a score of 7, stage 0 gives
    /// true while stages 1 and 2 give false.
    /// </summary>
    public static bool IsCanTakeReward(int id, int stageId)
    {
        IngameAchievementSaveData ingameAchievementSaveData = Instance._ingameAchievementSave[id];
        IngameAchievementData ingameAchievementData = GetIngameAchievementDataById(id);
        
        if (ingameAchievementData == null)
        {
            Debug.LogError("IngameAchievementData = null");
            return false;
        }

        if (stageId == ingameAchievementData.Missions.Count)
        {
            return false;
        }
        
        int currentScore = ingameAchievementSaveData.CurrentScore;
        int maxScore = ingameAchievementData.Missions[stageId].Count;
        
        return currentScore >= maxScore;
    }
}

/// <summary>
/// CurrentIndex is the next stage to claim and equals Missions.Count once all stages are claimed.
/// CurrentScore is one running score shared by all stages, and TakeLastReward holds a 0 or 1
/// claimed flag per stage.
/// </summary>
public class IngameAchievementSaveData
{
    public int CurrentIndex;
    public int CurrentScore;
    
    public List<int> TakeLastReward;
}
