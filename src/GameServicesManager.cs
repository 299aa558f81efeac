/*
 * Keeps this player's leaderboard scores and achievement progress in two dictionaries keyed by
 * enum value, and pushes each change to GameServiceController. At Start both dictionaries are
 * filled from the user's JSON save, or zero-filled when the save has no section for them, and any
 * achievements flagged for auto-report are checked against current game state. Achievement rules
 * come from the mission data of AchievementsDataModel and are cached in one shared field that
 * every report call overwrites. GetSaveData hands the achievement dictionary to the save system;
 * when units finish loading, the three daily-visit achievements are advanced.
 */
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using GameServices;
using LitJson;
using UnityEngine;

public class GameServicesManager : MonoBehaviour, ISaveManager
{
    /// <summary>
    /// Section names inside the user's JSON save; their entries map an enum value, as a string, to
    /// an integer.
    /// </summary>
    private const string LEADERBOARDS_JSON_KEY = "leaderboards";
    private const string ACHIEVEMENTS_JSON_KEY = "achievements";

    /// <summary>
    /// Found lazily with FindObjectOfType on first access and cached, so one instance in the scene
    /// is assumed.
    /// </summary>
    private static GameServicesManager _instance;

    public static GameServicesManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameServicesManager>();
            }

            return _instance;
        }
    }
#region Leaderboards

    /// <summary>
    /// Leaderboard score per LeaderboardType, keyed by the enum's integer value.
    /// </summary>
    private Dictionary<int, int> leaderboardScore = new Dictionary<int, int>();

    /// <summary>
    /// Both dictionaries must be filled before the unit-load handler is attached, because that
    /// handler reads achievementProgress.
    /// </summary>
    private void Start()
    {
        InitializationLeaderBoardScores();
        InitializationAchievementProgresses();
        UnitPool.OnAllUnitsLoad += UnitPool_OnAllUnitsLoad;
    }

    /// <summary>
    /// Loads saved scores, or writes 0 for keys 0 to n-1, where n is the number of LeaderboardType
    /// names.
    /// </summary>
    private void InitializationLeaderBoardScores()
    {
        if (SceneGameData.instance.userJsonFile.Keys.Contains(LEADERBOARDS_JSON_KEY))
        {
            // fill from savemanager
            JsonData leaderBoardJson = SceneGameData.instance.userJsonFile[LEADERBOARDS_JSON_KEY];
            foreach (string key in leaderBoardJson.Keys)
            {
                // Keys and values are stored as strings in the JSON and parsed here; a non-numeric
                // entry makes int.Parse throw.
                leaderboardScore.Add(int.Parse(key), int.Parse(leaderBoardJson[key].ToString()));
            }
        }
        else
        {
            // fill with 0
            leaderboardScore.Clear();
            // Assumes the enum values run from 0 without gaps, since the loop index stands in for
            // the enum value.
            for (int i = 0; i < System.Enum.GetNames(typeof(LeaderboardType)).Length; i++)
            {
                leaderboardScore.Add(i, 0);
            }
        }
    }
    
    /// <summary>
    /// Returns the live dictionary, not a copy, so callers that change it change this manager's
    /// state.
    /// </summary>
    public Dictionary<int, int> GetLeaderboardScore()
    {
        return leaderboardScore;
    }

    /// <summary>
    /// With the defaults, a call adds 1 to the stored score; with isIncrementLeaderboard false,
    /// score replaces the stored value. Either way the resulting total is sent to the service.
    /// </summary>
    public void ReportLeaderboardScore(LeaderboardType type, int score = 1, bool isIncrementLeaderboard = true)
    {
        try
        {
            if (isIncrementLeaderboard)
            {
                // Throws KeyNotFoundException when the type was missing from the loaded save,
                // which the catch turns into a warning.
                leaderboardScore[(int) type] += score;
            }
            else
            {
                leaderboardScore[(int) type] = score;
            }

            // The service always receives the running total, for example 7 after adding 2 to a
            // stored 5, never the delta.
            GameServiceController.SetLeaderboardProgress(type, leaderboardScore[(int) type]);
        }
        catch
        {
            // Any failure in the block, including one raised by the service call, ends up here
            // with the same message.
            Debug.LogWarning("Dictionary leaderboardScore not initialized");
        }
    }
#endregion


#region Achievements

    /// <summary>
    /// Progress count per AchievementType, keyed by the enum's integer value; this is the object
    /// GetSaveData returns.
    /// </summary>
    private Dictionary<int, int> achievementProgress = new Dictionary<int, int>();

    private void InitializationAchievementProgresses()
    {
        if (SceneGameData.instance.userJsonFile.Keys.Contains(ACHIEVEMENTS_JSON_KEY))
        {
            // fill from savemanager
            JsonData achievementJson = SceneGameData.instance.userJsonFile[ACHIEVEMENTS_JSON_KEY];

            //////////////////if new Achievement Added

            if (System.Enum.GetNames(typeof(AchievementType)).Length > achievementJson.Count)
            {
                // Assumes saved entries cover enum values 0 to Count-1, so only the values past
                // that are new. These calls run before achievementProgress is filled, so an index
                // write inside ReportAchievementProgress creates the entry and the zero-fill below
                // then skips it.
                for (int i = achievementJson.Count; //////////index Last not filled Achivement
                    i < System.Enum.GetNames(typeof(AchievementType)).Length; //////////i< all Achivements count
                    i++)
                {
                    AutoReportAchieveProgresses((AchievementType) i);
                }
            }

            // Add throws if a key was already created by the auto-report calls above.
            foreach (string key in achievementJson.Keys)
            {
                achievementProgress.Add(int.Parse(key), int.Parse(achievementJson[key].ToString()));
            }

            // Gives every achievement that has no saved or auto-reported value a starting progress
            // of 0.
            for (int i = 0; i < System.Enum.GetNames(typeof(AchievementType)).Length; i++)
            {
                if (!achievementProgress.ContainsKey(i))
                    achievementProgress.Add(i, 0);
            }
        }
        else
        {
            // fill with 0
            achievementProgress.Clear();
            for (int i = 0; i < System.Enum.GetNames(typeof(AchievementType)).Length; i++)
            {
                achievementProgress.Add(i, 0);
                // A fresh save adds the 0 entry first, so the auto-report call that follows can
                // read and overwrite it.
                AutoReportAchieveProgresses((AchievementType) i);
            }
        }
    }

    /// <summary>
    /// Mission rules of the achievement handled most recently; each report call reloads it, and it
    /// keeps its old value when the data model or mission is absent.
    /// </summary>
    AchievementsData.MissionData achievementMissionsData;

    /// <summary>
    /// Runs each time UnitPool reports that all units are loaded; the daily-visit logic below
    /// decides whether any of the three counters actually moves.
    /// </summary>
    private void UnitPool_OnAllUnitsLoad()
    {
        ReportAchievementProgress(AchievementType.PlayGameOne, "visit");
        ReportAchievementProgress(AchievementType.PlayGameTwo, "visit");
        ReportAchievementProgress(AchievementType.PlayGameThree, "visit");
    }


    /// <summary>
    /// Reports progress derived from current game state for achievements whose mission has
    /// AutoReport set to 1. Achievements of other kinds are passed on with the mission's own Sid
    /// and Count.
    /// </summary>
    void AutoReportAchieveProgresses(AchievementType type)

    {
        // Fetches the model once for the test and again for each later lookup; the mission is
        // cached only when both the data entry and its mission exist.
        if (GameData.GetModel<AchievementsDataModel>())
        {
            AchievementsDataModel achievementsDataModel = GameData.GetModel<AchievementsDataModel>();

            if (achievementsDataModel.GetData((int) type) != null &&
                achievementsDataModel.GetData((int) type).GetMission() != null)

                achievementMissionsData = GameData.GetModel<AchievementsDataModel>().GetData((int) type).GetMission();
        }

        // A null field here means no mission has been cached by this call or any earlier one.
        if (achievementMissionsData == null)
        {
            Debug.LogError("ReportAchievementProgress. achievementsData = null");
            return;
        }

        int sid = achievementMissionsData.Sid;
        int steps = achievementMissionsData.Count;

        if (achievementMissionsData.AutoReport == 1)
        {
            switch (type)
            {
                // The sid becomes the player's level, and nothing is reported until that level
                // reaches the mission Count; at Count 10, level 9 returns early and level 10
                // reports with sid 10.
                case AchievementType.Experience:
                    sid = User.instance.userLevel;
                    if (sid < achievementMissionsData.Count)
                        return;
                    break;
                // The mission Sid names a unit, and that unit's capacity becomes the step count;
                // with no such unit nothing is reported.
                case AchievementType.HutLevel:
                    Unit unit = UnitsManager.instance.FindBySid(sid);
                    if (unit != null) steps = unit.capacity;
                    else return;
                    break;
                // Reports only once the zone given by the mission Sid is among the open zones.
                case AchievementType.OpenWorld:
                    if (!WorldManager.instance.openZones.Contains(achievementMissionsData.Sid))
                        return;
                    break;
                default:
                    
                    break;
            }

            // The action string from the mission data chooses the branch in
            // ReportAchievementProgress.
            ReportAchievementProgress(type, achievementMissionsData.Action, steps, sid);
        }



    }
    /// <summary>
    /// Part of ISaveManager; returns the live achievement dictionary, and leaderboard scores are
    /// not part of it.
    /// </summary>
    public object GetSaveData()
    {
        return achievementProgress;
    }
    /// <summary>
    /// Updates stored progress according to the action and then, on some paths, forwards steps to
    /// the service. Paths that return early change local progress without reporting.
    /// </summary>
    public void ReportAchievementProgress(AchievementType type, string action, int steps = 1, int sid = 0)
    {
        if (GameData.GetModel<AchievementsDataModel>())
        {
            AchievementsDataModel achievementsDataModel = GameData.GetModel<AchievementsDataModel>();

            if (achievementsDataModel.GetData((int) type) != null &&
                achievementsDataModel.GetData((int) type).GetMission() != null)

                achievementMissionsData = GameData.GetModel<AchievementsDataModel>().GetData((int) type).GetMission();
        }

        // Nothing is reported when no mission has ever been cached.
        if (achievementMissionsData == null)
        {
            Debug.LogError("ReportAchievementProgress. achievementsData = null");
            return;
        }

        // Action names that no case lists fall through to the report with no change to stored
        // progress.
        switch (action)
        {
            case "craft":
            case "buy":
            case "openzone":
                // A sid of 0 skips the check; any other sid must match the mission Sid, so buying
                // or crafting a different item reports nothing.
                if (sid != 0)
                {
                    if (sid != achievementMissionsData.Sid)
                        return;
                }

                break;
            // Daily-visit streak measured against one shared timestamp stored in preferences. The
            // service is called only when the counter already equals Count; the increment then
            // pushes it past Count, and from then on later visits return early.
            case "visit":
                try
                {
                    // Every path inside this block returns, so a counter still below Count never
                    // reaches the service call.
                    if (achievementProgress[(int)type] < achievementMissionsData.Count)
                    {
                        if (achievementProgress[(int)type] > 0)
                        {
                            // Both values are Unix times, so their difference is the number of
                            // seconds since the last counted visit.
                            int now = UnixTime.instance.GetNowTime();
                            int visitGameTime = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace
                                .PrefsTypes.LastTimeVisitGameForAchievement);

                            // Two TwelveHour spans make one day: a visit within a day of the last
                            // counted one neither advances nor resets the streak.
                            if (now - visitGameTime < UnixTime.TwelveHour + UnixTime.TwelveHour)
                            {
                                // The three visit achievements share one timestamp, so a call in
                                // the same second as the last stamp copies the progress of the
                                // entry whose enum value is one lower.
                                if (now - visitGameTime <= 0)
                                {
                                    achievementProgress[(int) type] = achievementProgress[(int) type - 1];
                                }

                                return;
                            }

                            // Between one and two days after the last counted visit, the streak
                            // grows by one and the time is stamped again. With Count 3, visits on
                            // three days in a row leave the counter at 3, and the next visit after
                            // a day reaches the report.
                            if (now - visitGameTime >= UnixTime.TwelveHour + UnixTime.TwelveHour && now - visitGameTime < UnixTime.TwelveHour + UnixTime.TwelveHour + UnixTime.TwelveHour + UnixTime.TwelveHour)
                            {
                                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes
                                    .LastTimeVisitGameForAchievement, UnixTime.instance.GetNowTime());

                                achievementProgress[(int) type] += 1;
                                if (achievementProgress[(int) type] < achievementMissionsData.Count)
                                    return;
                            }
                            else
                            {
                                // Two days or more without a visit restarts the streak at 1.
                                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes
                                    .LastTimeVisitGameForAchievement, UnixTime.instance.GetNowTime());

                                achievementProgress[(int) type] = 1;
                                return;
                            }
                        }
                        else
                        {
                            // The first visit starts the streak at 1 and records the time.
                            SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes
                                .LastTimeVisitGameForAchievement, UnixTime.instance.GetNowTime());
                            
                            achievementProgress[(int) type] += 1;
                        }
                        
                        return;
                    }

                    // A counter already above Count has been reported before, so nothing more is
                    // done.
                    if (achievementProgress[(int) type] > achievementMissionsData.Count)
                        return;

                    achievementProgress[(int) type] += 1;
                }
                catch
                {
                    Debug.LogWarning("Dictionary achievementProgress not initialized");
                    return;
                }

                break;
            case "improve":

                try
                {
                    // Progress becomes steps, and when that is below Count it goes up by one more
                    // without reporting; with Count 5, steps 3 stores 4 and returns.
                    achievementProgress[(int) type] = steps;

                    if (achievementProgress[(int) type] < achievementMissionsData.Count)
                    {
                        achievementProgress[(int) type] += 1;
                        return;
                    }
                }
                catch
                {
                    Debug.LogWarning("Dictionary achievementProgress not initialized");
                }

                break;
            case "levelUp":

                try
                {
                    // Progress follows the player's level and reporting waits until the level
                    // reaches Count; with Count 10, level 9 is stored as 10 and nothing is
                    // reported.
                    achievementProgress[(int) type] = User.instance.userLevel;

                    if (achievementProgress[(int) type] < achievementMissionsData.Count)
                    {
                        achievementProgress[(int) type] += 1;
                        return;
                    }
                }
                catch
                {
                    Debug.LogWarning("Dictionary achievementProgress not initialized");
                }

                break;
            default:
                break;
        }

        // The service receives the steps argument, not the stored progress value.
        GameServices.GameServiceController.SetAchievementProgress(type, steps);
    }

#endregion
}
