/*
 * Runs a timed rating with a leaderboard. LoadGameData reads the rating model, rebuilds the save
 * and shows the button if CheckAccessToRating passes, then ticks a countdown to EndTime. When the
 * rating ends and the user is logged in, a findroom request looks up the player's room; depending
 * on the reply, it stores the room or sends a begin request to join one. Opening the leaderboard
 * needs a room id, loads room scores and reports the result through a static event. Every server
 * call is polled by a coroutine every 0.1 s.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataModel;
using System;
using System.Collections;
using System.Linq;

public class GameRatingManager : MonoBehaviour, IStartManager, ISaveManager
{
    private static GameRatingManager _instance;

    public GameRatingDataModel GetGameRatingData { get; private set; }
    /// <summary>
    /// Room state is filled from server replies: currentRoomId and currentRoomLevel come from
    /// findroom or begin, and playersScore from roomdata.
    /// </summary>
    public List<int> GetAllRatingsOfRoom { get; private set; }

    [SerializeField] private GameObject button;
    [SerializeField] private UILabel buttonLabel;

    [HideInInspector] public bool isRatingEnd = false;
    [HideInInspector] public bool isLeaderboardWindowFailed = false;
    [HideInInspector] public string currentRoomId;
    [HideInInspector] public int currentRoomLevel;
    [HideInInspector] public int playersCount = 0;
    [HideInInspector] public List<PlayersScoreData> playersScore;
    /// <summary>
    /// After LoadSave, this holds an entry keyed by the current rating id; callers read First(),
    /// and a value above 0 denies access.
    /// </summary>
    public Dictionary<int, int> gameRatingSave;
    [HideInInspector] public int currentGameRatingId;

    public Action OnGetRoom = null;
    public Action OnStockPush = null;
    private bool isPointRating = false;
    /// <summary>
    /// Set when a room reply leaves no room id, which ends the wait loop in
    /// GetAllRatingsOfCurrentRoom.
    /// </summary>
    private bool isRoomLookupFailed = false;

    public static GameRatingManager instance
    {
        get
        {
            if (_instance == null) _instance = GameObject.FindObjectOfType<GameRatingManager>();
            return _instance;
        }
    }

    public void LoadGameData()
    {
        GetGameRatingData = GameData.GetModel<GameRatingDataModel>();

        // A user below the required level is watched through level-ups; User_UserLvlUp re-runs
        // this method once access passes and then unsubscribes.
        if (User.instance.userLevel < GetGameRatingData.gameRatingData.Level)
            User.UserLvlUp += User_UserLvlUp;

        LoadSave();

        if (buttonLabel)
        {
            buttonLabel.text = (Lang.localeDictionary["flash:1524663434409"]);
        }
        Debug.Log("GameRatingManager\ncheck access: " + CheckAccessToRating());
        if (CheckAccessToRating())
        {
            // A rating with exchange materials counts as a points rating, which changes the window
            // opened by OpenWindow.
            isPointRating = GetGameRatingData.gameRatingData.ExchangeMaterials.Count > 0 ? true : false;
            SetButtonActive(isPointRating);
            Debug.Log("GAMERATINGICO ISPOINTRATING?: " + isPointRating);
            if (gameRatingSave.First().Value > 0)
            {
                Debug.Log("GAMERATINGICO SAVE > 0: " + gameRatingSave.First().Value);
                SetButtonActive(false);
                return;
            }
            else
            {
                // Removing before adding keeps one tick subscription when LoadGameData runs again
                // after a level-up.
                Timer.OnTick -= Timer_OnTick;
                Timer.OnTick += Timer_OnTick;
            }
        }

        // Re-evaluates the button and hides the countdown label if the rating has already ended.
        CheckEndRating();
    }

    void SetButtonActive(bool value)
    {
        if (button != null)
        {
            NGUITools.SetActive(button, value);
        }
    }

    private void User_UserLvlUp(int obj)
    {
        Debug.Log("USERLVLUP LEVEL: " + User.instance.userLevel + " CHECKACESSUSERLVLUP: " + CheckAccessToRating());
        if (CheckAccessToRating())
        {
            Debug.Log("INITITALIZATION AFTER USERLELVLVUP");
            // Re-running LoadGameData also rebuilds gameRatingSave from the user JSON.
            LoadGameData();
            User.UserLvlUp -= User_UserLvlUp;
        }
    }

    private bool CheckAccessToRating()
    {
        if (GetGameRatingData.gameRatingData.Worlds.Any() &&
            !GetGameRatingData.gameRatingData.Worlds.Any(kvp => kvp.Value.ToString() == WorldManager.instance.currentWorldName))
            return false;

        if (User.instance.userLevel < GetGameRatingData.gameRatingData.Level)
            return false;

        if (WorldManager.instance.IsTutorial || WorldManager.instance.IsFriendWorld)
            return false;

        // Stays 0 when the configured id is 0, since LoadSave only copies a non-zero id.
        if (currentGameRatingId == 0)
            return false;

        if (gameRatingSave.First().Value > 0)
            return false;

        // After the end, a room id of one or two characters denies access, while an empty or
        // longer id passes: "12" hides the button, "" does not.
        if (isRatingEnd && currentRoomId != string.Empty && currentRoomId.Length <= 2)
            return false;

        return true;
    }

    private void LoadSave()
    {
        try
        {
            gameRatingSave = new Dictionary<int, int>();

            if (GetGameRatingData.gameRatingData.Id != 0)
                currentGameRatingId = GetGameRatingData.gameRatingData.Id;

            var saveData = SceneGameData.instance.userJsonFile["GameRatingSave"];
            // An empty save starts the current rating at 0.
            if (saveData.Keys.Count == 0)
            {
                saveData.Clear();
                gameRatingSave.Add(GetGameRatingData.gameRatingData.Id, 0);
            }
            Debug.Log("GameRating load save:" + LitJson.JsonMapper.ToJson(saveData));

            // A stored value is kept only when its key equals the current rating id: save
            // {"7":"3"} with id 7 gives {7:3}, and with id 8 it gives {8:0}.
            foreach (string key in saveData.Keys)
            {
                if (int.Parse(key) != GetGameRatingData.gameRatingData.Id)
                {
                    saveData.Clear();
                    gameRatingSave.Add(GetGameRatingData.gameRatingData.Id, 0);
                    break;
                }

                gameRatingSave[GetGameRatingData.gameRatingData.Id] = int.Parse(saveData[key].ToString());
            }
        }
        catch
        {
            // Reached when the user JSON lacks a readable GameRatingSave entry; the current rating
            // then starts at 0.
            Debug.Log("MiniGame Data is null. New data created");
            gameRatingSave.Add(GetGameRatingData.gameRatingData.Id, 0);
        }
    }

    private void Timer_OnTick()
    {
        // Before StartTime, the tick also unsubscribes, so the countdown only resumes when
        // LoadGameData runs again.
        if (UnixTime.instance.GetNowTime() < GetGameRatingData.gameRatingData.StartTime)
        {
            Debug.Log("RATING NOT STARTED");
            SetButtonActive(false);
            Timer.OnTick -= Timer_OnTick;
            return;
        }

        int time = GetGameRatingData.gameRatingData.EndTime - UnixTime.instance.GetNowTime();

        // The label shows time left while positive and is blank from EndTime on: with EndTime 1000
        // and now 1000, it is empty but the rating is not yet ended.
        if (time > 0)
        {
            buttonLabel.text = TimeConverter.timeToDays(time);
        }
        else
        {
            buttonLabel.text = string.Empty;
        }
        // Ending needs now to be strictly past EndTime; from then on isRatingEnd changes what
        // CheckAccessToRating allows.
        if (!(UnixTime.instance.GetNowTime() > GetGameRatingData.gameRatingData.EndTime)) return;
        Debug.Log("END TIME: " + TimeConverter.timeToDays(GetGameRatingData.gameRatingData.EndTime - UnixTime.instance.GetNowTime()));
        Timer.OnTick -= Timer_OnTick;
        isRatingEnd = true;
        if (FacebookManager.IsLoggedToFB)
        {
            // The room lookup's reply sets the button again, so the state set on the next line may
            // be replaced.
            GetRoomByFkFromServer();
        }
        SetButtonActive(CheckAccessToRating());
        Debug.Log("GameRatingManager\nrating ended and icon status is: " + CheckAccessToRating());
        NGUITools.SetActive(buttonLabel.gameObject, false);
    }

    public void CheckEndRating()
    {
        Debug.Log("GameRatingManager\ncheck for payed in rating and button status is: " + CheckAccessToRating());
        SetButtonActive(CheckAccessToRating());
        // The label is hidden either on the ended flag or on EndTime alone, so a restart after the
        // end also hides it.
        if (isRatingEnd || GetGameRatingData.gameRatingData.EndTime - UnixTime.instance.GetNowTime() < 0)
        {
            Debug.Log("GameRatingManager\nturn off button label time text");
            if (buttonLabel != null)
            {
                NGUITools.SetActive(buttonLabel.gameObject, false);
            }
        }
    }

    public void OpenWindow()
    {
        // Without a login, the queue is cleared so the login notice is the only pending window.
        if (!FacebookManager.IsLoggedToFB)
        {
            WindowManager.instance.ClearQueue();
            WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High);
        }
        else if (GetGameRatingData == null)
        {
            Debug.LogError("GameRatingData is null");
            SetButtonActive(false);
        }
        else if (GetGameRatingData.gameRatingData.ExchangeMaterials == null ||
            GetGameRatingData.gameRatingData.ExchangeMaterials.Count == 0)
            OpenLeaderboardWindow();
        else
            WindowManager.instance.AddWindowToQueue(WindowUtility.pointsWindow, WindowPriority.Normal);
    }

    public void OpenLeaderboardWindow()
    {
        // Removing before adding keeps one handler, and OnLeaderboardGetData removes itself, so
        // each open gets exactly one result.
        LeaderboardGetDataEvent -= OnLeaderboardGetData;
        LeaderboardGetDataEvent += OnLeaderboardGetData;

        // The wait window stays up until OnLeaderboardGetData closes it.
        WindowManager.instance.AddWindowToQueue(WindowUtility.waitToLoadWindow, WindowPriority.OverOtherWindows);
        StartCoroutine(GetAllRatingsOfCurrentRoom());
    }

    void OnLeaderboardGetData(bool success)
    {
        LeaderboardGetDataEvent -= OnLeaderboardGetData;

        // The wait window is closed only if it is still active.
        if (WindowManager.instance.windowsInstances[WindowUtility.waitToLoadWindow].gameObject.activeSelf)
            WaitToLoadWindow.instance.CloseWindow(false);

        if (success)
            WindowManager.instance.AddWindowToQueue(WindowUtility.leaderboardWindow, WindowPriority.OverOtherWindows);
    }

    public void IdentifyCurrentUserToSomeRoom()
    {
        Debug.Log("BALANCE RATING SID: " + GetGameRatingData.gameRatingData.BalanceMaterialSid + " COUNT: " + Stock.instance.GetMaterialCount(GetGameRatingData.gameRatingData.BalanceMaterialSid));

        // Sends the begin request with the player's current balance material count and level.
        Dictionary<string, string> requestInstance = new Dictionary<string, string>()
        {
            {"ctr", "rating"},
            {"act", "begin"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.userData.platformId},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()},
            {"materialCount", Stock.instance.GetMaterialCount(GetGameRatingData.gameRatingData.BalanceMaterialSid).ToString()},
            {"level", User.instance.userLevel.ToString() }
        };

        Debug.Log("SEND IdentifyCurrentUserToSomeRoom");
        foreach (KeyValuePair<string, string> kvp in requestInstance)
        {
            Debug.Log("ITEM: " + kvp.Key + "\t\tVALUE: " + kvp.Value);
        }

        WebRequestResult webRequestObj = WebRequestPost.StartSocketWebRequest(requestInstance, WebRequestPost.RouteType.Default);
        StartCoroutine(IdentifyCurrentUserToSomeRoomFromServerWebRequest(webRequestObj));
    }

    private IEnumerator IdentifyCurrentUserToSomeRoomFromServerWebRequest(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The sender is passed as null because the handler only reads the result object.
        IdentifyCurrentUserToSomeRoomFromServerWebRequest_RequestComplete(null, res);
    }

    void IdentifyCurrentUserToSomeRoomFromServerWebRequest_RequestComplete(object sender, WebRequestResult e)
    {
        string s = e.resultString;
        Debug.Log(s);
        if (s != string.Empty && !WorldManager.instance.IsFriendWorld)
        {
            try
            {
                LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(e.resultString);

                if (jsonData.Keys.Contains("data"))
                {
                    jsonData = jsonData["data"];

                    // A begin reply carries its room under data.result, with players, roomID and
                    // tier.
                    if (jsonData.Keys.Contains("result"))
                    {
                        playersCount = jsonData["result"]["players"].Keys.Count;
                        currentRoomId = jsonData["result"]["roomID"].ToString();
                        currentRoomLevel = int.Parse(jsonData["result"]["tier"].ToString());

                        if (OnGetRoom != null)
                        {
                            Debug.Log("ONGET ROOOOM");
                            OnGetRoom.Invoke();
                        }
                    }
                }
            }
            catch
            {
                Debug.LogError(("request result of IdentifyCurrentUserToSomeRoom null"));
            }
        }
        // A reply without a room id marks the lookup failed, releasing the wait loop in
        // GetAllRatingsOfCurrentRoom.
        if (string.IsNullOrEmpty(currentRoomId))
            isRoomLookupFailed = true;
    }

    /// <summary>
    /// With no room id, this polls every 0.1 s until findroom supplies one or the lookup fails,
    /// in which case failure is reported to the leaderboard handler.
    /// </summary>
    IEnumerator GetAllRatingsOfCurrentRoom()
    {
        if (string.IsNullOrEmpty(currentRoomId))
        {
            // Cleared before the lookup so an earlier failure does not end this wait at once.
            isRoomLookupFailed = false;
            GetRoomByFkFromServer();
            while (string.IsNullOrEmpty(currentRoomId) && !isRoomLookupFailed)
            {
                yield return new WaitForSeconds(0.1f);
            }
            if (string.IsNullOrEmpty(currentRoomId))
            {
                LeaderboardGetDataEvent(false);
                yield break;
            }
        }

        var request = new Dictionary<string, string>()
        {
        {"ctr", "rating"},
        {"act", "roomdata"},
        {"uID", User.instance.userID},
        {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()},
        {"roomID", currentRoomId}
        };

        Debug.Log("SEND GetAllRatingsOfCurrentRoom");
        foreach (KeyValuePair<string, string> kvp in request)
        {
            Debug.Log("ITEM: " + kvp.Key + "\t\tVALUE: " + kvp.Value);
        }

        var webRequestObj = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.Default);

        while (!webRequestObj.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }

        var s = webRequestObj.resultString;
        Debug.Log(s);
        // Success stays true for an empty reply or a friend world; the old playersScore is then
        // kept.
        bool success = true;
        if (s != string.Empty && !WorldManager.instance.IsFriendWorld)
        {
            try
            {
                var jsonData = LitJson.JsonMapper.ToObject(webRequestObj.resultString);

                if (jsonData.Keys.Contains("data"))
                {
                    jsonData = jsonData["data"];
                    playersScore = new List<PlayersScoreData>();
                    // Each key of the players map becomes FK, and its points are parsed as the
                    // player's score.
                    foreach (string key in jsonData["players"].Keys)
                    {
                        PlayersScoreData data = new PlayersScoreData();
                        data.Name = jsonData["players"][key]["name"].ToString();
                        data.Photo = jsonData["players"][key]["photo"].ToString();
                        data.Score = int.Parse(jsonData["players"][key]["points"].ToString());
                        data.FK = key;
                        playersScore.Add(data);
                    }
                }
            }
            catch
            {
                Debug.LogError(("request result data GetAllRatingsOfCurrentRoom null"));
                // Any parse error, such as a missing name or non-numeric points, reports failure
                // to the leaderboard handler.
                success = false;
            }
        }
        LeaderboardGetDataEvent(success);

    }

    public void GetRoomByFkFromServer()
    {
        if (string.IsNullOrEmpty(SocialNetworking.instance.userData.platformId))
        {
            FacebookManager.instance.DisconnectFB();
            WindowManager.instance.ClearQueue();
            WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High);
        }
        // Sends the findroom request for this rating, keyed by the player's platform id.
        Dictionary<string, string> requestInstance = new Dictionary<string, string>()
        {
            {"ctr", "rating"},
            {"act", "findroom"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.userData.platformId},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()}
        };

        Debug.Log("SEND GetRoomByFkFromServer");
        foreach (KeyValuePair<string, string> kvp in requestInstance)
        {
            Debug.Log("ITEM: " + kvp.Key + " VALUE: " + kvp.Value);
        }

        WebRequestResult webRequestObj = WebRequestPost.StartSocketWebRequest(requestInstance, WebRequestPost.RouteType.Default);
        StartCoroutine(GetRoomByFkFromServerWebRequest(webRequestObj));
    }

    private IEnumerator GetRoomByFkFromServerWebRequest(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GetRoomByFkFromServerWebRequest_RequestComplete(null, res);
    }

    void GetRoomByFkFromServerWebRequest_RequestComplete(object sender, WebRequestResult e)
    {
        // Marks that a begin request was sent, so the lookup is not reported as failed while its
        // reply is pending.
        bool isCreatingRoom = false;
        string s = e.resultString;
        Debug.Log(s);
        if (s != string.Empty && !WorldManager.instance.IsFriendWorld)
        {
            try
            {
                LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(e.resultString);

                if (jsonData.Keys.Contains("data"))
                {
                    jsonData = jsonData["data"];

                    // A findroom reply has three shapes: full room data under data.data, only a
                    // roomID, or neither.
                    if (jsonData.Keys.Contains("data"))
                    {
                        playersCount = jsonData["data"]["players"].Keys.Count;
                        currentRoomId = jsonData["data"]["roomID"].ToString();
                        currentRoomLevel = int.Parse(jsonData["data"]["tier"].ToString());

                        if (OnGetRoom != null)
                        {
                            Debug.Log("ONGET ROOOOM");
                            OnGetRoom.Invoke();
                        }
                    }
                    else if (jsonData.Keys.Contains("roomID"))
                    {
                        // Once the rating has ended, the returned room id is stored and the end
                        // state re-checked; before the end, the player is sent to join a room
                        // instead.
                        if (isRatingEnd)
                        {
                            currentRoomId = jsonData["roomID"].ToString();
                            Debug.Log("CURR ROOM ID: " + currentRoomId + " IS RATING END: " + isRatingEnd);
                            CheckEndRating();

                            if (OnGetRoom != null)
                            {
                                Debug.Log("ONGET ROOOOM");
                                OnGetRoom.Invoke();
                            }
                        }
                        else
                        {
                            Debug.Log("CREATE NEW ROOM");
                            isCreatingRoom = true;
                            IdentifyCurrentUserToSomeRoom();
                        }
                    }
                }

                // Button visibility is re-evaluated with whatever room and end state this reply
                // left.
                SetButtonActive(CheckAccessToRating());
            }
            catch
            {
                Debug.LogError(("request result data GetRoomByFkFromServer null"));
                SetButtonActive(false);
            }
        }
        else
        {
            // An empty reply or a friend world hides the button.
            SetButtonActive(false);
        }
        if (!isCreatingRoom && string.IsNullOrEmpty(currentRoomId))
            isRoomLookupFailed = true;
    }

    public void RatingStockPushWebRequest(int count)
    {
        Dictionary<string, string> requestInstance = new Dictionary<string, string>()
        {
            {"ctr", "rating"},
            {"act", "kick"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.userData.platformId},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()},
            {"count", count.ToString()}
        };

        Debug.Log("SEND RatingStockPushWebRequest");
        foreach (KeyValuePair<string, string> kvp in requestInstance)
        {
            Debug.Log("ITEM: " + kvp.Key + " VALUE: " + kvp.Value);
        }

        // The reply is not awaited: OnStockPush fires as soon as the kick request is sent.
        var webRequestObj = WebRequestPost.StartSocketWebRequest(requestInstance, WebRequestPost.RouteType.Default);
        if (OnStockPush != null)
        {
            OnStockPush.Invoke();
        }
    }

    public object GetSaveData()
    {
        // Returns the same dictionary instance that LoadSave built.
        return gameRatingSave;
    }

    private void OnEnable()
    {
        // A login after enabling then triggers a room lookup.
        if (!FacebookManager.IsLoggedToFB)
            SocialNetworking.FBLoginCompleteAction += GetRoomByFkFromServer;
    }

    private void OnDisable()
    {
        LeaderboardGetDataEvent -= OnLeaderboardGetData;
        Timer.OnTick -= Timer_OnTick;
        User.UserLvlUp -= User_UserLvlUp;
        SocialNetworking.FBLoginCompleteAction -= GetRoomByFkFromServer;
    }

    /// <summary>
    /// Static, so it is shared by every instance; handlers are added only by OpenLeaderboardWindow.
    /// </summary>
    private static event Action<bool> LeaderboardGetDataEvent;

    [Serializable]
    public class PlayersScoreData
    {
        public string Name;
        public string Photo;
        public int Score;
        /// <summary>
        /// Key of the player in the roomdata players map.
        /// </summary>
        public string FK;
    }
}
