/*
 * Sends a periodic "online" ping for this device to the server. StartSaveStatistics builds the
 * request once and starts a countdown coroutine that lowers _timeLeft by one each second. When the
 * countdown runs out, the request is sent and its result is polled every 0.1 seconds. Completion
 * picks the next countdown and restarts it, so the cycle repeats for as long as the component
 * runs. Pausing records the time, and the first server time sync after resume subtracts the paused
 * span from the countdown.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineStatistics : MonoBehaviour
{
    private const int DefaultTime = 300;

    private bool _isStarted;
    private int _lastPauseTime;
    private Dictionary<string, string> _requestOnline;

    private int _timeLeft = DefaultTime;

    public void StartSaveStatistics()
    {
        // Stops a second call from rebuilding the request and starting a parallel countdown.
        if (_isStarted) return;
        StartCheckOnline();
    }

    private void StartCheckOnline()
    {
        _isStarted = true;
        _requestOnline = new Dictionary<string, string>
        {
            {"ctr", "user"},
            {"act", "online"},
            {"uID", SystemInfo.deviceUniqueIdentifier},
            {"platform", StatisticsCollector.GetPlatform()}
        };
        StartCoroutine(SendOnlineWebRequestCoro());
    }

    private System.Collections.IEnumerator SendOnlineWebRequestCoro()
    {
        while (_timeLeft > 0)
        {
            yield return new WaitForSeconds(1);
            _timeLeft--;
        }
        OnlineUserWebRequest();
        // The completion handler overwrites this value with 60 or 300 once the request finishes.
        _timeLeft = DefaultTime;
    }

    private void OnlineUserWebRequest()
    {
        var webRequest = WebRequestPost.StartSocketWebRequest(_requestOnline, WebRequestPost.RouteType.Default, null);
        StartCoroutine(WaitWebRequestCoro(webRequest));
    }

    private System.Collections.IEnumerator WaitWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
            yield return new WaitForSeconds(0.1f);

        WebRequestPost_RequestComplete(null, res);
    }

    private void WebRequestPost_RequestComplete(object sender, WebRequestResult e)
    {
        // An "ERROR" result retries after 60 seconds; any other result waits the full 300.
        _timeLeft = e.resultString == "ERROR" ? 60 : DefaultTime;
        StartCoroutine(SendOnlineWebRequestCoro());
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            _lastPauseTime = UnixTime.instance.GetNowTime();
            // Dropping the handler here and adding it on resume makes LoadDifference run once, on
            // the first sync after resume, because it unsubscribes itself.
            UnixTime.OnServerTimeSync -= LoadDifference;
        }
        else
            UnixTime.OnServerTimeSync += LoadDifference;
    }

    private void LoadDifference()
    {
        var nowTime = UnixTime.instance.GetNowTime();
        var dif = nowTime - _lastPauseTime;
        if (dif > 0)
        {
            // Example: 250 seconds left and paused for 100 gives 150; paused for 400 clamps to 1,
            // so the ping goes out on the next tick.
            _timeLeft = Mathf.Max(1, _timeLeft - dif);
        }
        else
        {
            // A zero or negative span means the clock has not moved past the pause, so the pause
            // time is taken again.
            _lastPauseTime = UnixTime.instance.GetNowTime();
        }

        UnixTime.OnServerTimeSync -= LoadDifference;
    }
}
