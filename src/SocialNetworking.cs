/*
 * Keeps one persistent object that builds the player's save (profile, friends, stock, worlds,
 * quests, extra save types and prefs) into JSON, pushes it to the game server and then pulls the
 * server record back to read the photo link and any admin gifts. Every request goes through
 * WebRequestPost.StartSocketWebRequest, and a coroutine polls its finish flag every 0.1 seconds
 * before handing the result to a completion method. Start schedules StartSyncUserData, which
 * either starts Facebook initialization or pushes the save. A ban check runs before each push and
 * can lock the player behind a cheater window. Facebook profile JSON is parsed into UserData, and
 * photo links are base64-encoded for the server.
 */
using System;
using StateMachine;
using SaveManagerNamespace;
    using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LitJson;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Core.GameServices;
using CustomLogger;
using UserSaveExtensions;

public class SocialNetworking : MonoBehaviour {
    public delegate void NextRequest();

    public Dictionary<string, FacebookFriendData> neighbors;
    public string platformId;
    /// <summary>
    /// Shared by the tutorial quest requests and overwritten by each of them; the other requests
    /// build their own local dictionary.
    /// </summary>
    public Dictionary<string, string> request;
    public UserData userData;
    private static SocialNetworking _instance;
    /// <summary>
    /// Static, so it outlives scene loads and tells a later copy of this object that one is already
    /// kept.
    /// </summary>
    public static bool isInitialized = false;
    public static Action FBLoginCompleteAction;
    public static SocialNetworking instance{
        get { return _instance; }
    }
    #region Market Links
    public const string PLAY_MARKET = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
    public const string APP_STORE = "https://itunes.apple.com/us/app/golden-frontier/idYOUR_APP_STORE_ID";
    public const string AMAZON_STORE = "https://www.amazon.com/Drasarex-Golden-Frontier/dp/YOUR_AMAZON_ASIN";
    #endregion

    /// <summary>
    /// Only the first copy claims the instance; a copy awakened after that leaves it alone and is
    /// destroyed in Start.
    /// </summary>
    void Awake() {
        if (!isInitialized) {
            _instance = this;
        }
    }

    void Start() {
        // The duplicate check must come first so a copy that is about to be destroyed still runs
        // the rest of Start but never becomes the instance.
        DestroyIfIsAlreadyInstantiated ();

        // The device identifier becomes the uID that the save push and the gift pull send.
        userData = new UserData {
            uId = SystemInfo.deviceUniqueIdentifier
        };
        FacebookManager.instance.needFB = false;
        // Invoked by method name, so StartSyncUserData must keep that name.
        Invoke("StartSyncUserData", 2f);
    }
    
    void DestroyIfIsAlreadyInstantiated () {
        if (!isInitialized) {
            // DontDestroyOnLoad works only on root objects, so the object is detached from its
            // parent before being marked.
            transform.parent = null;
            DontDestroyOnLoad (gameObject);
            isInitialized = true;
        } else {
            Destroy (gameObject);
        }
    }

    const float START_SYNC_USER_DATA_TIME = 2f;

    #region GetSyncInfoFromServerWebRequest

    /// <summary>
    /// Stopping and starting by name means repeated calls leave only one waiter running; the table
    /// argument is not passed on.
    /// </summary>
    public void GetSyncInfoFromServerWebRequest(Hashtable h) {
        StopCoroutine ("GetFKCoroutine");
        StartCoroutine ("GetFKCoroutine");
    }

    IEnumerator GetFKCoroutine() {
        // Waits frame by frame until ParseUserData has filled platformId.
        while (string.IsNullOrEmpty (userData.platformId)) {
            yield return null;
        }
        GetSyncInfoFromServerWebRequestAfterGettingFK (null);
    }

    private void GetSyncInfoFromServerWebRequestAfterGettingFK(Hashtable h) {
            // The wait window stays up until the link response arrives and the completion method
            // closes it.
            WindowManager.instance.AddWindowToQueue(WindowUtility.waitToLoadWindow, WindowPriority.OverOtherWindows);
            var request = new Dictionary<string, string> {
                {"ctr", "user"},
                {"act", "link"},
                {"uID", User.instance.userID},
                {"fk", userData.platformId}
            };            
            WebRequestResult res = WebRequestPost.StartSocketWebRequest (request);
            StartCoroutine (GetSyncInfoFromServerRequestCoro (res, h));
    }

    IEnumerator GetSyncInfoFromServerRequestCoro (WebRequestResult res, Hashtable h) {
        while (!res.finish) {
            yield return new WaitForSeconds (0.1f);
        }
        GetSyncInfoFromServerPost_RequestComplete (null, res, h);
    }
  
    private void GetSyncInfoFromServerPost_RequestComplete(object sender, WebRequestResult e , Hashtable h) {
        var response = e.resultString;
        Debug.Log( response);
        // A non-empty link response in the player's own world goes to the sync window; an empty
        // one, or any response in a friend's world, goes straight to the save push.
        if (response != string.Empty) {
            if( !WorldManager.instance.IsFriendWorld) {
                SyncManager.instance.OpenSyncWindow (response);
            } else {
                SyncUserDataWithTimeTravelerCheck();
            }
        } else {
            SyncUserDataWithTimeTravelerCheck();
        }         
        FacebookStateMachine.Instance.SetState( FacebookState.FBMeComplete);
        // The wait window is looked up by key, so it must already be registered with the window
        // manager.
        if( WindowManager.instance.windowsInstances [WindowUtility.waitToLoadWindow].gameObject.activeSelf) {
            WaitToLoadWindow.instance.CloseWindow (false);
        }
    }

    #endregion


    #region SendTutorialQuestsWebRequest
    public void SendTutorialQuestsWebRequest() {
        var dictionary = new Dictionary<string, object> {
            {"quests", QuestManager.instance.PushUserQuests()}
        };
        // The quest payload is stored now, but it is sent only later by
        // SendTutorialQuestsWebRequest2, and only if the server record has no fk.
        SendTutorialQuestsPushStr = Newtonsoft.Json.JsonConvert.SerializeObject(dictionary);

        request = new Dictionary<string, string> {
            {"ctr", "sync"},
            {"act", "pop"},
            {"uID", User.instance.userID},
            {"field", "fk"},
        };

            WebRequestResult res = WebRequestPost.StartSocketWebRequest (request);
            StartCoroutine (SendTutorialQuestsWebRequestCoro (res));
    }

    IEnumerator SendTutorialQuestsWebRequestCoro (WebRequestResult res) {
        while (!res.finish) {
            yield return new WaitForSeconds (0.1f);
        }
        SendTutorialQuestsPost_RequestComplete (null, res);
    }

    string SendTutorialQuestsPushStr = string.Empty;

    void SendTutorialQuestsPost_RequestComplete(System.Object sender, WebRequestResult e) {
        string saveData = e.resultString;
        if (saveData != string.Empty) {
            // The fk value is read at data.json.fk; a non-empty value means the server already has
            // a record, so nothing is pushed.
            JsonData questsData = JsonMapper.ToObject (saveData)["data"]["json"];
            if (questsData.Keys.Contains ("fk") && questsData["fk"] != null && 
                questsData["fk"].ToString() != string.Empty) {
                //found data 4 this udid
                return;
              }
        } else {
            // An empty response is treated as being offline and also stops without pushing.
            Debug.LogError("No internet connection ");
            return;
        }
        //not found
        SendTutorialQuestsWebRequest2();
    }

    /// <summary>
    /// Sends SendTutorialQuestsPushStr as it stands, so SendTutorialQuestsWebRequest must have run
    /// before it.
    /// </summary>
    public void SendTutorialQuestsWebRequest2() {
          request = new Dictionary<string, string> {
                {"ctr", "sync"},
                {"act", "push"},
                {"uID", User.instance.userID},
                {"data", SendTutorialQuestsPushStr},
            };
        
            WebRequestResult res = WebRequestPost.StartSocketWebRequest (request);
            StartCoroutine (SendTutorialQuestsWebRequestCoro2 (res));
    }

    IEnumerator SendTutorialQuestsWebRequestCoro2 (WebRequestResult res) {
        while (!res.finish) {
            yield return new WaitForSeconds (0.1f);
        }
        SendTutorialQuestsPost_RequestComplete2 (null, res);
    }

    void SendTutorialQuestsPost_RequestComplete2(System.Object sender, WebRequestResult e) {
        string saveData = e.resultString;
    }

    #endregion

    #region SyncUserDataWebRequest
    public void StartSyncUserData() {
        // Without internet the sync is skipped and nothing is retried here.
        bool isInternetReachable = NetworkManager.checkInternetQuick();
        if (!isInternetReachable) {
            return;
        }
        object needFb = PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedConnectFb);
        // The pref is parsed through its text, so any stored object whose string form is an
        // integer works; 1 means Facebook initialization runs instead of a direct push.
        int needFbInt = int.Parse(needFb.ToString());
        bool isNeedFb = needFbInt == 1;
        if (isNeedFb) {
            FacebookManager.instance.FacebookInitialization();
        } else {
            // Once the first gift pull has finished in this run, the delayed start pushes nothing.
            if (!adminGiftChecked) {
                SyncUserDataWebRequest();
            }
        }
    }

    /// <summary>
    /// Static, set after the first pull completes. Later pushes are still sent but no longer start
    /// the pull, so admin gifts are read at most once per run.
    /// </summary>
    static bool adminGiftChecked = false;

    public void SyncUserDataWithTimeTravelerCheck() {
        // Nothing is pushed in a friend's world or when the NeedSyncSave pref is 0.
        if (!CheckForSync()) {
            return;
        }
        // When a TimeTraveler exists and has not checked server time yet, the push waits for that
        // check and runs as its callback.
        bool isNotCheckedYet = TimeTraveler.instance != null && !TimeTraveler.instance.IsChecked;
        if (isNotCheckedYet) {
            //при запуске игры
            TimeTraveler.instance.CheckServerTimeWebRequest(SyncUserDataWebRequest);
        } else {
            //принудителькый синк
            SyncUserDataWebRequest();
        }
    }

    public void SyncUserDataWebRequest() {
        // A banned player sends nothing; CheckBan has already queued the cheater window.
        if (CheckBan()) {
            return;
        }
        if (!WorldManager.instance.IsFriendWorld) {
            // Unit data is merged only in the player's own world, before the worlds are serialized
            // below.
            WorldManager.instance.MergeUnitData();
        }
        Dictionary<string, object> data = new Dictionary<string, object> {
            { "user", PushUserData() },
            { "friendsIDs", FacebookManager.instance.PushFriendsList() },
            { "friends", FacebookManager.instance.facebookFriends },
            { "stock", Stock.instance.GetStock() },
            { "worlds", WorldManager.instance.PushUserWorld() },
            { "quests", QuestManager.instance.PushUserQuests() }
        };
        string saveData = Newtonsoft.Json.JsonConvert.SerializeObject(data);

        // The exact payload is written locally as SEND_SAVE and recorded as the last successful
        // save before the request is sent.
        App.WriteFile("SEND_SAVE", saveData);
        var request = new Dictionary<string, string> {
            { "ctr", "sync" },
            { "act", "push" },
            { "data", saveData },
            { "uID", userData.uId }
        };
        SyncManager.instance.SetLastSuccessSave(saveData);

        WebRequestResult res = WebRequestPost.StartSocketWebRequest (request);
        if (!adminGiftChecked) {
            StartCoroutine (SyncUserDataWebRequestCoro (res));
        }
    }

    IEnumerator SyncUserDataWebRequestCoro (WebRequestResult res) {
        while (!res.finish) {
            yield return new WaitForSeconds (0.1f);
        }
        WebRequestPost_RequestComplete1 (null, res);
    }

    void WebRequestPost_RequestComplete1(System.Object sender, WebRequestResult e) {
        // The server's reply is written as SERVER_SAVE, and the gift pull follows every push whose
        // reply is awaited.
        App.WriteFile("SERVER_SAVE", e.resultString);
        LoadUserGiftsWebRequest();
    }

    bool CheckBan() {
        BanType banType = UnixTime.instance.GetBanType();
        // Any ban clears the queued windows first, so the cheater window is not stuck behind
        // others.
        if (banType != BanType.NO_BAN) {
            WindowManager.instance.ClearQueue();
        }
        var checkPlayerIsCheater = false;
        Hashtable table = null;
        // Each ban kind sets its locale message and a banKey from "1" to "4"; only SAVE_REPAIR
        // asks for a button, and NO_BAN leaves the table null.
        switch (banType) {
            case BanType.TIME_REWIND_BAN:
                table = new Hashtable();
                table.Add("message", Lang.localeDictionary["flash:1482934467543"]);
                table.Add("needButton", false);
                table.Add("banKey", "1");
                checkPlayerIsCheater = true;
                break;

            case BanType.PAYMENTS_CRACK_BAN:
                table = new Hashtable();
                table.Add("message", Lang.localeDictionary["flash:1482934467543"] 
                    + " "+ Lang.localeDictionary["flash:1482937759687"]
                    + " " + Lang.localeDictionary["flash:1482938268327"]);
                table.Add("needButton", false);
                table.Add("banKey", "2");
                checkPlayerIsCheater = true;
                break;

            case BanType.REPAIR_BAN:
                table = new Hashtable();
                table.Add("message", Lang.localeDictionary["flash:1482939073793"]);
                table.Add("needButton", false);
                table.Add("banKey", "3");
                checkPlayerIsCheater = true;
                break;

            case BanType.SAVE_REPAIR:
                table = new Hashtable();
                table.Add("message", Lang.localeDictionary["flash:1482939772151"]);
                table.Add("needButton", true);
                table.Add("banKey", "4");
                checkPlayerIsCheater = true;
                break;

        }
        if (checkPlayerIsCheater) {
            // The window is queued once here, and UpdateBanWindow keeps re-queuing it whenever it
            // is closed.
            WindowManager.instance.AddWindowToQueue(WindowUtility.cheaterWindow, WindowPriority.OverOtherWindows, table);
            StopCoroutine("UpdateBanWindow");
            StartCoroutine(UpdateBanWindow(table));
        }
        return checkPlayerIsCheater;
    }

    private bool CheckForSync() {
        if (WorldManager.instance.IsFriendWorld) {
            return false;
        }

        object needSyncSave = PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedSyncSave);
        // The pref must be stored as a boxed int for this cast to succeed.
        int needSaveVar = (int)needSyncSave;
        bool isNeedSave = needSaveVar != 0;
        return isNeedSave;
    }

    Dictionary<string, object> PushUserData() {
        int bestTime = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.createtime);
        // A stored createtime of 0 is replaced with the current server-based time for this payload
        // only; the pref is not updated.
        if (bestTime == 0) {
            bestTime = UnixTime.instance.GetNowTime();
        }
        Dictionary<string, object> res = new Dictionary<string, object> {
            {"uID", userData.uId},
            {"platform", "Android"},
            {"createtime", bestTime},
            {"pay", (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.vip)}
        };

        DeviceInfo info = new DeviceInfo();
        res.Add("deviceInfo", info.GetDeviceInfo());
        res.Add("friendsCount", FacebookManager.instance.facebookFriends.Count);

        // Logged-in players send their Facebook fields and photo link; others send whatever the
        // game service reports.
        if (FB.IsLoggedIn) {
            res.Add("fk", userData.platformId);
            res.Add("year", userData.year.ToString());
            res.Add("aka", userData.aka);
            res.Add("sex", userData.sex);                

            string photoLink = "https://graph.facebook.com/" + userData.platformId + "/picture?width=75&height=75";
            string encodedLink = EncodingPhotoLink(photoLink);  

			res.Add("photo", encodedLink);
        } else {
            Dictionary<string, object> infoFromGameService = GameServicesConnection.GetUserInfoFormGameService();
            foreach (var pair in infoFromGameService) {
                // Dictionary.Add throws on a repeated key, so game-service fields, save type names
                // and pref names must not match keys already added.
                res.Add(pair.Key, pair.Value);
            }
        }

        res = AddAdditionalUserSaveData (res);
        res = AddAllPrefsData (res);

        return res;
    }

    private Dictionary<string, object> AddAdditionalUserSaveData(Dictionary<string, object> sourceData) {
        Dictionary<string, object> resultData = sourceData;
        Array userTypes = Enum.GetValues(typeof(UserSaveExtensions.UserSaveType));
        // Only save types whose NeedSyncWithServer returns true are added, each keyed by its
        // server save name.
        foreach (var type in userTypes) {
            var userType = (UserSaveExtensions.UserSaveType)type;
            bool isNeedAdd = userType.NeedSyncWithServer();
            if (!isNeedAdd) {
                continue;
            }
            resultData = AddOneUserSaveData(resultData, userType);
        }
        return resultData;
    }

    private Dictionary<string, object> AddOneUserSaveData(Dictionary<string, object> sourceData, UserSaveExtensions.UserSaveType type) {
        Dictionary<string, object> resultData = sourceData;
        string serverKey = type.GetServerSaveName();
        object dataObserver = SaveManager.instance.GetObjectForSave(type);
        resultData.Add(serverKey, dataObserver);
        return resultData;
    }

    private Dictionary<string, object> AddAllPrefsData(Dictionary<string, object> sourceData) {
        Dictionary<string, object> resultData = sourceData;
        List<PrefsTypes> prefsTypes = PrefsData.GetSyncList ();
        // Aggregate threads the same dictionary through every pref in the sync list, keyed by the
        // pref's enum name.
        return prefsTypes.Aggregate (resultData, (current, syncData) => AddOnePrefsData (syncData, current));
    }

    private Dictionary<string, object> AddOnePrefsData(PrefsTypes type, Dictionary<string, object> sourceData) {
        Dictionary<string, object> resultData = sourceData;
        object obj = PrefsManager.GetObj(type);
        resultData.Add (type.ToString (), obj);
        return resultData;
    }
    #endregion


    #region LoadUserGiftsWebRequest
    public void LoadUserGiftsWebRequest() {
        var request = new Dictionary<string, string> {
            {"ctr", "sync"},
            {"act", "pop"},
            {"uID", userData.uId},
        };

        // The reply to this pop carries the stored record that WebRequestPost_RequestComplete2
        // reads.
        WebRequestResult res = WebRequestPost.StartSocketWebRequest (request);
        StartCoroutine (LoadUserSaveFromServerWebRequestCoro (res));
    }

    IEnumerator LoadUserSaveFromServerWebRequestCoro (WebRequestResult res) {
        while (!res.finish) {
            yield return new WaitForSeconds (0.1f);
        }

        WebRequestPost_RequestComplete2 (null, res);
    }

    JsonData userDataGifts;

    void WebRequestPost_RequestComplete2(System.Object sender, WebRequestResult e) {
        JsonData result = JsonMapper.ToObject (e.resultString);
        // The record is unwrapped through data and json when they are present; otherwise the
        // top-level object is used as it is.
        if (result.Keys.Contains ("data")) {
            result = result["data"];
            if (result.Keys.Contains ("json")) {
                result = result["json"];
            }
        }

        userDataGifts = result;

        if (result.Keys.Contains ("user")) {
            if (result["user"].Keys.Contains ("photo")) {
                userData.photoLink = result["user"]["photo"].ToString ();
            }
        }
        // The gift check reads userDataGifts, so the field must be stored first.
        CheckForAdminGift ();

        adminGiftChecked = true;

        App.WriteFile("SERVER_SAVE", e.resultString);
    }

    private void CheckForAdminGift() {
        Dictionary<int, int> giftDictionary = new Dictionary<int, int>();

        // adminGift is an array of objects that map a sid string to a count, for example
        // [{"5":2},{"5":3,"7":1}], which gives 5 → 5 and 7 → 1.
        if (userDataGifts.Keys.Contains ("user") && userDataGifts["user"].Keys.Contains ("adminGift") && userDataGifts["user"]["adminGift"] != null) {
            JsonData giftsReceived = userDataGifts["user"]["adminGift"];
            for (int i = 0; i < giftsReceived.Count; i++) {
                foreach (string key in giftsReceived[i].Keys) {
                    // A sid repeated across gift entries has its counts summed.
                    int sid = int.Parse(key);
                    int count = int.Parse(giftsReceived[i][key].ToString());
                    if (giftDictionary.ContainsKey(sid)) {
                        giftDictionary[sid] += count;
                    } else {
                        giftDictionary.Add(sid, count);
                    }
                }
            }
        }
        if (giftDictionary.Count > 0) {
            StartCoroutine(AddAdminGiftCoro(giftDictionary));
        }
    }

    IEnumerator AddAdminGiftCoro(Dictionary<int, int> giftDictionary) {
        // Gifts are held back until the tutorial ends, checking once a second.
        while (WorldManager.instance.IsTutorial) {
            yield return new WaitForSeconds(1f);
        }
        foreach (var gift in giftDictionary) {
            // On the treasure island, non-currency gifts go to tempSidAndCount instead of the
            // stock; currency always goes to the stock.
            if (!WorldManager.instance.IsTreasureIslandWorld || Stock.IsCurrency(gift.Key)) {
                Stock.instance.Add(gift.Key, gift.Value);
            } else {
                if (Stock.instance.tempSidAndCount.ContainsKey (gift.Key)) {
                    Stock.instance.tempSidAndCount [gift.Key] += gift.Value;
                } else {
                    Stock.instance.tempSidAndCount.Add (gift.Key, gift.Value);
                }
            }
        }
        SaveManager.instance.SaveGame();

        // The gift window waits until the queue is empty, so it does not interrupt other windows.
        while (!WindowManager.instance.IsQueueEmpty()) {
            yield return new WaitForSeconds(0.5f);
        }
        Hashtable table = new Hashtable();
        table.Add("gift", giftDictionary);
        WindowManager.instance.AddWindowToQueue(WindowUtility.adminGiftWindow, WindowPriority.Normal, table);
    }
    #endregion


    public string GetAka() {
        // A null or empty aka is replaced with "user" and kept, so later reads return the same
        // value.
        if (userData.aka == null || userData.aka == string.Empty) {
            userData.aka = "user";
        }
        return userData.aka;
    }



    public string UserId {
        get { return userData.uId; }
        set { userData.uId = value; }
    }

    public void ParseUserData( string userFBInfo) {
        JsonData fbData = JsonMapper.ToObject (userFBInfo);        
        DebugLogger.Log( this, "FacebookData:" + fbData.ToJson(), LogColor.Red, LogPriority.Error);
        // name is read without a key check, while the other fields fall back to empty or 0 when
        // absent.
        userData.aka = fbData ["name"].ToString ();
        userData.platformId = fbData.Keys.Contains ("id") ? fbData ["id"].ToString () : string.Empty;
        // Listeners run once aka and platformId are set, before email, name, sex and year are
        // filled.
        if( FBLoginCompleteAction != null) {
            FBLoginCompleteAction();
        }
        userData.email = fbData.Keys.Contains ("email") ? fbData ["email"].ToString () : string.Empty;
        userData.name = fbData.Keys.Contains("first_name") && fbData.Keys.Contains("last_name") ? fbData ["first_name"] + " " + fbData ["last_name"] : string.Empty;
		userData.sex = fbData.Keys.Contains("gender") ? fbData ["gender"].ToString () : string.Empty;

		// year holds the age computed from the birthday, not the birth year.
		userData.year = fbData.Keys.Contains( "birthday") ? ParseUserAge (fbData ["birthday"].ToString ()) : 0;
    }

    private static int ParseUserAge (string birtday) {
        int age = 0;
        // Every part must be numeric for int.Parse; only a part above 1000 counts as the year, so
        // a birthday without a year yields 0.
        string[] vs = birtday.Split (new string[] { "/" }, StringSplitOptions.None);
        
        foreach (string s in vs) {
            int temp = int.Parse (s);
            if (temp > 1000) {
                age = DateTime.Now.Year - temp;
            }

        }
        return age;
    }

    public IEnumerator UpdateBanWindow(Hashtable table) {
        // Runs every frame until it is stopped or the object is destroyed, re-queuing the cheater
        // window whenever it is closed.
        while (true) {
            if (!WindowManager.instance.IsWindowOpen(WindowUtility.cheaterWindow)) {
                WindowManager.instance.ClearQueue();
                WindowManager.instance.AddWindowToQueue(WindowUtility.cheaterWindow, WindowPriority.OverOtherWindows, table);
            }
            yield return null;
        }		
    }


    public class UserData {
        public JObject jObject;
        public string name;        
        public string uId;
        public string platformId;
        public int year;
        public string sex;
        public string social;
        public string city;
        public string country;
        public string email;
        public string photoLink;
        public string aka;
    }

    public static string EncodingPhotoLink(string link) {
        string resultLink = string.Empty;
        // An empty link stays empty; otherwise its UTF-8 bytes are base64-encoded, and
        // DecodingPhotoLink reverses this.
        if (link != string.Empty) {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(link);
            resultLink = Convert.ToBase64String(bytes);
        }
        return resultLink;
    }

    public static string DecodingPhotoLink(string link) {
        string resultLink = string.Empty;
        if (link != string.Empty) {
            byte[] bytes = Convert.FromBase64String(link);
            resultLink = System.Text.Encoding.UTF8.GetString(bytes);
        }
        return resultLink;
    }

    /// <summary>
    /// Spaces are removed before the length check, so a string with spaces that decodes is accepted
    /// only if the rest has a length divisible by 4.
    /// </summary>
    public static bool IsBase64Encoded(string str) {
        try {
            // If no exception is caught, then it is possibly a base64 encoded string
            byte[] data = Convert.FromBase64String(str);
            // Check that the string was properly padded to the correct length
            return (str.Replace(" ", "").Length % 4 == 0);
        } catch {
            // If exception is caught, then it is not a base64 encoded string
            return false;
        }
    }
}
