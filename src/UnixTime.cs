using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Game time in Unix seconds. The game server's time is asked for once at start and on every
/// resume, and kept as an offset to the device clock, so a changed device clock does not move
/// the game's time.
/// </summary>
public class UnixTime : MonoBehaviour
{
    public const int TwelveHour = 12 * 60 * 60;

    private static UnixTime _instance;
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Raised after every answer of the server, when GetNowTime may have jumped.
    /// </summary>
    public static event Action OnServerTimeSync;

    /// <summary>
    /// Server time minus device time, in seconds; 0 until the first answer.
    /// </summary>
    private int serverTimeOffset;
    private BanType banType = BanType.NO_BAN;
    private bool isRequestGoing;

    public static UnixTime instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UnixTime>();
            }
            return _instance;
        }
    }

    public bool IsTimeGet { get; private set; }

    private void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        CheckServerTimeWebRequest();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            CheckServerTimeWebRequest();
        }
    }

    /// <summary>
    /// Waits until the first server time has arrived.
    /// </summary>
    public static IEnumerator WaitTimeGet()
    {
        while (instance == null || !instance.IsTimeGet)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sends user/time; returns false only when no request could be sent. The answer comes later
    /// and raises OnServerTimeSync.
    /// </summary>
    public bool CheckServerTimeWebRequest()
    {
        if (isRequestGoing)
            return true;

        Dictionary<string, string> request = new Dictionary<string, string>
        {
            {"ctr", "user"},
            {"act", "time"},
            {"uID", SystemInfo.deviceUniqueIdentifier}
        };

        WebRequestResult res;
        try
        {
            res = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.Default, null);
        }
        catch (Exception e)
        {
            Debug.LogError("Server time request failed: " + e.Message);
            return false;
        }

        isRequestGoing = true;
        StartCoroutine(CheckServerTimeWebRequestCoro(res));
        return true;
    }

    private IEnumerator CheckServerTimeWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }

        isRequestGoing = false;
        ServerTime_RequestComplete(res);
    }

    /// <summary>
    /// The answer is {"data":{"__time":seconds}}, with "ban" beside "__time" for a banned user.
    /// </summary>
    private void ServerTime_RequestComplete(WebRequestResult e)
    {
        if (e.resultString == "ERROR")
        {
            Debug.LogError("Server time is not received");
            if (NetworkManager.OnNoInternetFound != null)
                NetworkManager.OnNoInternetFound();
            return;
        }

        try
        {
            JsonData data = JsonMapper.ToObject(e.resultString)["data"];
            int serverTime = int.Parse(data["__time"].ToString());
            serverTimeOffset = serverTime - GetDeviceTime();

            if (data.Keys.Contains("ban") && data["ban"] != null)
            {
                banType = (BanType)int.Parse(data["ban"].ToString());
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Server time answer is not readable: " + ex.Message + "\n" + e.resultString);
            return;
        }

        IsTimeGet = true;

        if (OnServerTimeSync != null)
            OnServerTimeSync();
    }

    private static int GetDeviceTime()
    {
        return (int)(DateTime.UtcNow - Epoch).TotalSeconds;
    }

    public int GetNowTime()
    {
        return GetDeviceTime() + serverTimeOffset;
    }

    /// <summary>
    /// Now shifted by the device's UTC offset, to compare with seconds counted from a local date.
    /// </summary>
    public int GetNowTimeLocal()
    {
        int nowTime = GetNowTime();
        TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTimeFromUnixTime(nowTime));
        return nowTime + (int)utcOffset.TotalSeconds;
    }

    /// <summary>
    /// Local midnight that began the current day.
    /// </summary>
    public int GetTodayTime()
    {
        DateTime today = DateTimeFromUnixTime().Date;
        return UnixTimeFromDateTime(today);
    }

    public int GetTommorowTime()
    {
        DateTime tomorrow = DateTimeFromUnixTime().Date.AddDays(1);
        return UnixTimeFromDateTime(tomorrow);
    }

    public int GetYestardayTime()
    {
        DateTime yesterday = DateTimeFromUnixTime().Date.AddDays(-1);
        return UnixTimeFromDateTime(yesterday);
    }

    /// <summary>
    /// Local date and time of the given seconds.
    /// </summary>
    public DateTime DateTimeFromUnixTime(int time)
    {
        return Epoch.AddSeconds(time).ToLocalTime();
    }

    public DateTime DateTimeFromUnixTime()
    {
        return DateTimeFromUnixTime(GetNowTime());
    }

    private static int UnixTimeFromDateTime(DateTime localTime)
    {
        DateTime utc = DateTime.SpecifyKind(localTime, DateTimeKind.Local).ToUniversalTime();
        return (int)(utc - Epoch).TotalSeconds;
    }

    public BanType GetBanType()
    {
        return banType;
    }

    public void SetNoBan()
    {
        banType = BanType.NO_BAN;
    }
}
