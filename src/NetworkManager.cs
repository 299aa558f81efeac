using UnityEngine;
using System;
using System.Collections.Generic;
using CustomLogger;

/// <summary>
/// Class to manage network status
/// </summary>
public class NetworkManager : MonoBehaviour
{
    //for singletone instance
    private static NetworkManager _instance;

    /// <summary>
    /// Set in the inspector. WebRequestPost puts this string in front of every request signature.
    /// </summary>
    [SerializeField]
    private string crcString;


    /// <summary>
    ///  singletone instance of this class
    /// </summary>
    public static NetworkManager instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType<NetworkManager>();

            return _instance;
        }
    }

    /// <summary>
    ///  accessor for crcStringProp
    /// </summary>
    public string crcStringProp {
        get { return crcString; }
    }


    public NeedUpdateFromMarketWindow needUpdateFromMarketWindow;

    public static System.Action OnNoInternetFound;

    /// <summary>
    ///  Is Internet working?
    /// </summary>
    private bool internetConnected;


    /// <summary>
    /// quickcheck - if returns false - in no internet location
    /// </summary>
    /// <returns></returns>
    public static bool checkInternetQuick()
    {
        // Blocking DNS lookup (of the INTERNET_CHECK_HOST setting, if set) on the calling thread. The host entry is discarded; only whether
        // resolution throws matters.
        try
        {
            System.Net.IPHostEntry IPHost = System.Net.Dns.GetHostEntry(Environment.GetEnvironmentVariable("INTERNET_CHECK_HOST") ?? "www.google.com");
            return true;
        }
        catch
        {
            // Any exception counts as no internet and also fires OnNoInternetFound.
            if (OnNoInternetFound != null)
                OnNoInternetFound();

            return false;
        }
    }

    

    public static void LogErrorToServer(Exception e, string className)
    {
        // uID falls back to a single space when there is no User. The message carries the stack
        // trace after a blank line.
        Dictionary<string, string> dataDic = new Dictionary<string, string>   
        {
            {"ctr", "errorlog"},
            {"act", "send"},
            {"uID", User.instance != null ? User.instance.userID : " "},
            {"cl", className},
            {"e", e.GetType().ToString()},
            {"message", e.Message+"\n\n"+e.StackTrace},
            {"os", SystemInfo.operatingSystem + " / Client version: "+Application.version}
        };

        // Sent without a callback, so the server reply is not checked.
        var wr = WebRequestPost.StartSocketWebRequest(dataDic);
        Debug.LogError("LogError to Server!\nin "+className+"\n\n"+e+"\n\n"+e.StackTrace);
    }


    /// <summary>
    /// Static, so the first session report fixes the midnight value and the session id for the rest
    /// of the process.
    /// </summary>
    static int todayDay;
    static int uniqueKey;

    public static void SendGameSessionTime()
    {
        try
        {
            if (todayDay == 0)
                todayDay = UnixTime.instance.GetTodayTime();
            // uniqueKey is the current time at the first send; every later report in this process
            // carries the same id.
            if (uniqueKey == 0)
                uniqueKey = UnixTime.instance.GetNowTime();

            Dictionary<string, string> dataDic = new Dictionary<string, string> {
                { "ctr", "user" },
                { "act", "session" },
                { "uID", User.instance != null ? User.instance.userID : " " },
                { "time", Time.time.ToString() },
                { "id", uniqueKey.ToString() },
                {"midnight", todayDay.ToString()}
            };

            var wr = WebRequestPost.StartSocketWebRequest(dataDic, WebRequestPost.RouteType.Default);
        }
        catch (Exception e)
        {
            // Failures are only logged and never rethrown to the caller.
            Debug.LogError(e.Message);
        }
    }
}
