/*
 * Writes game state when the app quits, when it pauses while no world load is in progress, or when
 * SaveGame is called. SaveGame does nothing in the tutorial. Otherwise it first raises
 * OnPauseSaveGame and, outside friend worlds, stores the current world's unit changes. It then
 * builds and stores a user dictionary with one entry per UserSaveType and saves friend and
 * guest-bonus data. Finally it asks the social layer to sync with the server outside friend worlds
 * and flushes PlayerPrefs. GetObjectForSave maps each save type to its owning manager's data. A
 * failing getter leaves a null value for that key instead of stopping the save.
 */
using System;
using System.Collections.Generic;
using CalendarX;
using CustomLogger;
using Newtonsoft.Json;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityAds;
using UserSaveExtensions;

public class SaveManager : MonoBehaviour
{
    #region Singleton

    private static SaveManager _instance;

    /// <summary>
    /// This is a public Action field, so any code can replace it rather than add to it. It is
    /// invoked at the start of every save outside the tutorial.
    /// </summary>
    public Action OnPauseSaveGame;

    public static SaveManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SaveManager>();

            }
            return _instance;
        }
    }

    #endregion

    void OnApplicationQuit()
    {
        SaveGame();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is true only when the app goes into the background, so resuming never saves.
        if (pauseStatus && !TravelManager.instance.IsLoadingGoing)
        {
            SaveGame();
        }
    }

    /// <summary>
    /// Returns false without writing anything during the tutorial, and true otherwise.
    /// </summary>
    public bool SaveGame()
    {
        if (WorldManager.instance.IsTutorial)
        {
            return false;
        }
        Debug.Log("-------------------------------------\nSAVE GAME");
        Debug.Log("-------------------------------------\n");
		if(OnPauseSaveGame != null)
		{
			// Listeners run before any data is gathered, so any state they change is part of this
			// save.
			OnPauseSaveGame();
		}
        SaveTerritory();
        SaveUserInfo();
        SaveFriendData();
		if(GuestBonusManager.instance != null) {
                        GuestBonusManager.instance.SaveGuestManagerPrefs();
                }
        PushSave();
        // Writes pending PlayerPrefs changes to disk after all the writes above.
        PlayerPrefs.Save();
        return true;
    }

    private void PushSave()
    {
        if (!WorldManager.instance.IsFriendWorld)
        {
            SocialNetworking.instance.SyncUserDataWebRequest();
        }
    }

    #region Territory

    private void SaveTerritory()
    {
        // A friend's world never has its unit changes stored or merged.
        if (WorldManager.instance.IsFriendWorld) return;
        SaveTerritoryChanges();
        TryMergeUnitsData();
    }

    private void SaveTerritoryChanges()
    {
        // The change set is serialised with Json.NET, stored in prefs and also written to the
        // WORLD_CHANGES file.
        var data = WorldManager.instance.helper.CurrentUnitChanges;
        string res = JsonConvert.SerializeObject(data);
        PrefsManager.SetObj(PrefsTypes.CurrentSceneChanges, res);
        App.WriteFile("WORLD_CHANGES", res);
    }

    private static void TryMergeUnitsData()
    {
        // Merging happens only when App.instance.needChangeWorld is set, and only after the change
        // set has been stored.
        if (App.instance.needChangeWorld)
        {
            WorldManager.instance.MergeUnitData();
        }
    }
    #endregion


    private void SaveUserInfo()
    {
        Dictionary<string, object> list = GenerateSaveDic();
        string jsonData = JsonConvert.SerializeObject(list);
        PrefsManager.SetObj(PrefsTypes.User, jsonData);
        // The time of the last save is stored alongside the user data.
        PrefsManager.SetObj(PrefsTypes.LastSave, UnixTime.instance.GetNowTime());
        SaveLastSceneName();
        App.WriteFile("USER_SAVE", jsonData);
    }

    private Dictionary<string, object> GenerateSaveDic()
    {
        Dictionary<string, object> saveDic = new Dictionary<string, object>();
        // Iterates every value of UserSaveType, keyed by its GetSaveName. Two values with the same
        // save name would make Add throw an ArgumentException, which this method does not catch.
        Array typeList = Enum.GetValues(typeof(UserSaveExtensions.UserSaveType));
        foreach (var item in typeList)
        {
            var type = (UserSaveExtensions.UserSaveType)item;
            string key = type.GetSaveName();
            object value = GetObjectForSave(type);
            saveDic.Add(key, value);
        }
        return saveDic;
    }

    private void SaveLastSceneName()
    {
        // The stored name is updated only when it is non-empty and outside friend worlds;
        // otherwise the previous value stays.
        if (!string.IsNullOrEmpty(App.instance.ChangeWorldName) && !WorldManager.instance.IsFriendWorld)
        {
            PrefsManager.SetObj(PrefsTypes.LastSceneName, App.instance.ChangeWorldName);
        }
    }

    private void SaveFriendData()
    {
        FriendsManager.instance.SaveFriendData();
    }

    /// <summary>
    /// Each case reads data from one manager. A UserSaveType that has no case reaches default and
    /// is saved as null, so a new save type needs its own case here.
    /// </summary>
    public object GetObjectForSave(UserSaveExtensions.UserSaveType type)
    {
        object returnObj = null;
        try
        {
            switch (type)
            {
                case UserSaveExtensions.UserSaveType.Shop:
                    returnObj = SceneGameData.instance.ShopItemsData;
                    break;
                case UserSaveExtensions.UserSaveType.ShipHold:
                    returnObj = SceneGameData.instance.shipSidAndCount.GetDictionary();
                    break;
                case UserSaveExtensions.UserSaveType.HeroView:
                    returnObj = SceneGameData.instance.HeroView;
                    break;
                case UserSaveExtensions.UserSaveType.HoldLevel:
                    returnObj = UserController.instance
                        .backPackLevel;
                    break;
                case UserSaveExtensions.UserSaveType.IsTutorial:
                    returnObj = UserController.instance
                        .isTutorial;
                    break;
                case UserSaveExtensions.UserSaveType.OpenZones:
                    returnObj = WorldManager.instance.openZones;
                    break;
                case UserSaveExtensions.UserSaveType.Levels:
                    returnObj = User.instance.userLevel;
                    break;
                case UserSaveExtensions.UserSaveType.Quests:
                    returnObj = QuestManager.instance.questDataDictionary;
                    break;
                case UserSaveExtensions.UserSaveType.NewUpdateQuests:
                    returnObj = QuestManager.instance.GetNewQuests();
                    break;
                case UserSaveExtensions.UserSaveType.OpenedChapter:
                    returnObj = QuestManager.instance.GetChapterDataToSave();
                    break;
                case UserSaveExtensions.UserSaveType.Actions:
                    returnObj = SalesManager.Instance._actionsArchive;
                    break;
                case UserSaveExtensions.UserSaveType.Bigsale:
                    returnObj = SalesManager.Instance.BigsaleArchive;
                    break;
                case UserSaveExtensions.UserSaveType.CalendarGifts:
                    returnObj = CalendarWindowController.GetCalendarDataToSave();
                    break;
                case UserSaveExtensions.UserSaveType.CollectedReward:
                    returnObj = CalendarWindowController.GetRewardDataToSave();
                    break;
                case UserSaveExtensions.UserSaveType.ShowRateWind:
                    // Without a NotificationManager these two entries are saved as null.
                    if (NotificationManager.instance != null)
                        returnObj = NotificationManager.instance.GetRateShow();
                    break;
                case UserSaveExtensions.UserSaveType.ShowFbWind:
                    if (NotificationManager.instance != null) returnObj = NotificationManager.instance.GetFBShow();
                    break;
                case UserSaveExtensions.UserSaveType.Achievements:
                    returnObj = GameServicesManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.Leaderboards:
                    returnObj = GameServicesManager.instance.GetLeaderboardScore();
                    break;
                case UserSaveExtensions.UserSaveType.Stock:
                    returnObj = Stock.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.Advertising:
                    returnObj = AdsManager.Instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.CurrentOrderData:
                    returnObj = IAPNative.Instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.Energy:
                    returnObj = EnergyManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.Retention:
                    returnObj = RetentionManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.GameEventSave:
                    returnObj = GameEventManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.MiniGameSave:
                    returnObj = MiniGameManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.GameRatingSave:
                    returnObj = GameRatingManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.Fair:
                    returnObj = FairManager.instance.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.CalendarX:
                    returnObj = CalendarXManager.GetSaveData();
                    break;
                case UserSaveExtensions.UserSaveType.IngameAchievement:
                    returnObj = IngameAchievementManager.GetSaveData();
                    break;
                default:
                    DebugLogger.Log(this, "Need Add Returned Obj in SaveManager - GetObjectForSave: " + type);
                    // This exception is caught just below, so an unhandled type is logged and
                    // reported instead of stopping the save.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }catch(Exception ex)
        { 
            Debug.LogError(ex.Message);
            // Any exception, including one from a getter, is logged locally and sent to the
            // server, and null is returned for that key.
            NetworkManager.LogErrorToServer(ex, "SaveManager.GetObjectForSave");
        }
        return returnObj;
    }

}
