/*
 * Detects device clock tampering and keeps a saved suspicion count, pPoints. A time check runs on
 * each app resume and whenever CheckServerTimeWebRequest is called. It posts a time request, polls
 * for the result every 0.1 s, and compares the server's Unix time with local UTC plus a stored
 * server-minus-local offset. A point is added when the two differ by more than 300 seconds or, on
 * a failed request, when the clock has gone back. Every check appends the current time and saves
 * "points,time,time..." to prefs. Punish and the unban reply switch SyncManager between the backup
 * save and the main save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class TimeTraveler : MonoBehaviour {
    private static TimeTraveler _instance;
    private List<int> data;
    private int pPoints;

    public string key;

    private string serverTime;
    private int serverTimeDifference;

    private bool isChecked;

    private const int CREATE_BACKUP = 2;
    private const int PUNISH = 5;

    /// <summary>
    /// Finds the scene's TimeTraveler on first access and caches it; the value stays null while
    /// none exists.
    /// </summary>
    public static TimeTraveler instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<TimeTraveler>();
            }

            return _instance;
        }
    }

    public Dictionary<string,string> requestUnban;

    private void Start() {
        isChecked = false;

        data = new List<int>();
        DontDestroyOnLoad(gameObject);

        var t = "";
        // The stored value is read as text; an empty string means nothing was saved yet, so
        // pPoints stays 0 and data stays empty.
        var d = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.TimeTraveler);

        t = d.ToString();

        if (t != string.Empty) {
            ReadTimeData(t);
        }
    }

    public bool IsChecked {
        get {
            return isChecked;
        }
    }

    public int PPoints {
        get { return pPoints; }
    }

    /// <summary>
    /// Unity passes false when the app resumes, so each resume starts a time check with no
    /// follow-up delegate.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (!pauseStatus) {
            CheckServerTimeWebRequest(null);
        }
    }

    /// <summary>
    /// Reads the format SaveTimeData writes: the first item is pPoints and the rest are check times
    /// in order, so "2,1000,1600" gives pPoints 2 and data [1000, 1600]. int.Parse throws on any
    /// non-numeric item.
    /// </summary>
    void ReadTimeData(string tData) {
        string[] dd = tData.Split(',');

        pPoints = int.Parse(dd[0]);
        for (int i = 1; i < dd.Length; i++) {
            data.Add(int.Parse(dd[i]));
        }
    }

    /// <summary>
    /// Rewrites the whole list on every save; pPoints 1 with data [1000, 1600] becomes
    /// "1,1000,1600".
    /// </summary>
    void SaveTimeData() {
        string dd = pPoints.ToString();
        foreach (int time in data) {
            dd += "," + time;
        }

        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.TimeTraveler, dd);
    }

    /// <summary>
    /// Clears the count and asks SyncManager to load the save keyed by the user ID plus "backup".
    /// </summary>
    public void Punish() {
        pPoints = 0;
        SyncManager.instance.LoadAnotherSave(User.instance.userID + "backup");
    }

    public void RepairSave() {
        UnbanUserWebRequest();
    }

    /// <summary>
    /// Without a connection only the no-internet window is queued. Otherwise ctr=user, act=unban
    /// and the user ID are posted, and a coroutine polls for the result.
    /// </summary>
    public void UnbanUserWebRequest() {
        if (!NetworkManager.checkInternetQuick()) {
            WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.Normal, null);
            return;
        }

        requestUnban = new Dictionary<string, string>();
        requestUnban.Add("ctr", "user");
        requestUnban.Add("act", "unban");
        requestUnban.Add("uID", User.instance.userID);

        WebRequestResult res = WebRequestPost.StartSocketWebRequest(requestUnban, WebRequestPost.RouteType.Default, null);
        StartCoroutine(WaitToUnbanWebRequestCoro(res));
    }

    /// <summary>
    /// Checks every 0.1 s and waits as long as the request stays unfinished.
    /// </summary>
    private IEnumerator WaitToUnbanWebRequestCoro(WebRequestResult res) {
        while (!res.finish) {
            yield return new WaitForSeconds(0.1f);
        }

        WebRequestPost_RequestComplete(null, res);
    }

    /// <summary>
    /// Any reply other than the literal "ERROR" counts as success. The ban flag is cleared,
    /// SocialNetworking coroutines and queued windows are dropped, and the user's own save, without
    /// the backup suffix, is loaded.
    /// </summary>
    private void WebRequestPost_RequestComplete(object sender, WebRequestResult e) {
        if (e.resultString != "ERROR") {
            UnixTime.instance.SetNoBan();
            SocialNetworking.instance.StopAllCoroutines();
            WindowManager.instance.ClearQueue();
            SyncManager.instance.LoadAnotherSave(User.instance.userID);
        }
    }

    public IEnumerator CheckServerTime() {
        if (UserController.instance == null) {
            yield break;
        }

        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ctr", "user");
        request.Add("act", "time");
        request.Add("uID", User.instance.userID);

        WWW www = null;

        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            JsonData serverTimeObj = JsonMapper.ToObject(www.text);
            serverTime = serverTimeObj["data"]["__time"].ToString();

            var t = (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference);

            if (t == 0) {
                var diff = int.Parse(serverTime) - (int) GetUnixEpoch(DateTime.UtcNow);
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference, diff);
            }

            serverTimeDifference =
                (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference);

            if (int.Parse(serverTime) > (int) GetUnixEpoch(DateTime.UtcNow) + 300 + serverTimeDifference
                || int.Parse(serverTime) < (int) GetUnixEpoch(DateTime.UtcNow) - 300 + serverTimeDifference) {
                pPoints++;
                var diff = int.Parse(serverTime) - (int) GetUnixEpoch(DateTime.UtcNow);
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference, diff);
                if (pPoints == CREATE_BACKUP || pPoints - 1 == CREATE_BACKUP || pPoints + 1 == CREATE_BACKUP) {
                    CreateBackup();
                }
            }
        } else {
            Debug.LogError(www.error);
            if (data.Count != 0 && UnixTime.instance.GetNowTime() < data[data.Count - 1]) {
                pPoints++;
            }
        }

        data.Add(UnixTime.instance.GetNowTime());
        SaveTimeData();
        isChecked = true;
    }

    /// <summary>
    /// Does nothing when no UserController exists. The optional next delegate runs after the check
    /// completes, whether or not the request succeeded.
    /// </summary>
    public void CheckServerTimeWebRequest(SocialNetworking.NextRequest n) {
        if (UserController.instance == null) {
            return;
        }

        Dictionary<string, string> request = new Dictionary<string, string>() {
            {"ctr", "user"},
            {"act", "time"},
            {"uID", User.instance.userID}
        };

        WebRequestResult res = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.Default, null);
        StartCoroutine(CheckServerTimeWebRequestCoro(res, n));
    }

    private IEnumerator CheckServerTimeWebRequestCoro(WebRequestResult res, SocialNetworking.NextRequest n) {
        while (!res.finish) {
            yield return new WaitForSeconds(0.1f);
        }

        CheckServerTimePost_RequestComplete(null, res, n);
    }

    /// <summary>
    /// Parses data.__time from the reply as server Unix seconds and compares it with local UTC. It
    /// then updates pPoints and the saved offset, and finally records this check.
    /// </summary>
    private void CheckServerTimePost_RequestComplete(object sender, WebRequestResult e, SocialNetworking.NextRequest next) {
        string result = e.resultString;

        if (result != "ERROR") {
            JsonData serverTimeObj = JsonMapper.ToObject(result);
            serverTime = serverTimeObj ["data"]["__time"].ToString ();

            var t = (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference);

            // A stored offset of exactly 0 counts as unset, so a successful check then saves
            // server minus local seconds as the baseline.
            if (t == 0) {
                var diff = int.Parse(serverTime) - (int) GetUnixEpoch(DateTime.UtcNow);
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference, diff);
            }

            serverTimeDifference =
                (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference);

            // The server time must lie within 300 seconds of local UTC plus the saved offset. With
            // offset 100 and local 1000 the accepted range is 800 to 1400: a server time of 1250
            // passes, while 1500 adds a point and resets the offset to 500.
            if (int.Parse(serverTime) > (int) GetUnixEpoch(DateTime.UtcNow) + 300 + serverTimeDifference
                || int.Parse(serverTime) < (int) GetUnixEpoch(DateTime.UtcNow) - 300 + serverTimeDifference) {
                pPoints++;
                var diff = int.Parse(serverTime) - (int) GetUnixEpoch(DateTime.UtcNow);
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.ServerTimeDifference, diff);

                // These comparisons hold for pPoints 1, 2 or 3, so a backup is requested on each
                // of the first three mismatches.
                if (pPoints == CREATE_BACKUP || pPoints - 1 == CREATE_BACKUP || pPoints + 1 == CREATE_BACKUP) {
                    CreateBackup();
                }
            }
        } else {
            Debug.LogError("CheckTimeError");
            // With no server time, a point is added only when the current UnixTime value is
            // earlier than the last recorded check, as a clock set backwards would cause.
            if (data.Count != 0 && UnixTime.instance.GetNowTime() < data[data.Count - 1]) {
                pPoints++;
            }
        }

        // Every outcome appends the current time and saves, so data grows by one entry per check.
        data.Add(UnixTime.instance.GetNowTime());
        SaveTimeData();
        isChecked = true;

        if (next != null) {
            next();
        }
    }

    /// <summary>
    /// Returns the seconds elapsed since the Unix epoch after converting the argument to UTC;
    /// callers truncate the result to int.
    /// </summary>
    private static double GetUnixEpoch(DateTime dateTime) {
        var unixTime = dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return unixTime.TotalSeconds;
    }

    void CreateBackup() {
        Hashtable h = new Hashtable ();
        h ["needBackUp"] = true;
    }
}
