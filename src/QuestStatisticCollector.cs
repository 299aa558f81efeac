/*
 * Reports each completed quest to the server while collection is on. Initialize subscribes a new
 * handler to QuestManager.OnQuestComplete on every call, so calling it twice sends each quest
 * twice. StopCollect only sets the flag the handler checks and leaves the subscription in place.
 * Each event becomes a request carrying the user ID, the quest ID and the mission data as JSON.
 * The reply is parsed as JSON, and the raw answer is logged when parsing or reading its "error"
 * key throws.
 */
using System.Collections.Generic;
using CustomLogger;
using LitJson;

public class QuestStatisticCollector : IStatisticCollector
{
    private const string controller = "sync";
    private const string action = "quest";
    private bool needCollect;

    public void Initialize()
    {
        PrepareObserveQuests();
    }

    private void PrepareObserveQuests()
    {
        QuestManager.OnQuestComplete +=
            (sender, args) => { OnQuestComplete(args); };
        StartCollect();
    }

    private void OnQuestComplete(QuestEventArgs questArgs)
    {
        // Events that arrive while collection is stopped are dropped, not queued.
        if (!needCollect) return;
        var requestData = GenerateRequest(questArgs);
        SendData(requestData);
    }

    private static Dictionary<string, string> GenerateRequest(QuestEventArgs questArgs)
    {
        var requestData = new Dictionary<string, string>
        {
            {"ctr", controller},
            {"act", action},
            {"uID", User.instance.userID},
            {"qID", questArgs.QuestID.ToString()},
            {"qData", JsonMapper.ToJson(questArgs.missionData)}
        };
        return requestData;
    }

    private void SendData(Dictionary<string, string> requestData)
    {
        WebRequestPost.StartSocketWebRequest(requestData, WebRequestPost.RouteType.Default, SendWaitAnswer);
    }

    private void SendWaitAnswer(object obj)
    {
        // The cast sits outside the try, so only JSON parsing failures are caught and logged.
        var url = (WebRequestPost.WebRequestCallBackResult) obj;
        var answer = url.ResultString;
        ParseAnswerData(answer);
    }

    private void ParseAnswerData(string answer)
    {
        try
        {
            var jsons = JsonMapper.ToObject(answer);
            var error = jsons["error"].ToString() != "0";
        }
        catch
        {
            DebugLogger.Error(this, "Error\n" + answer);
        }
    }

    public void StartCollect()
    {
        needCollect = true;
    }

    public void StopCollect()
    {
        needCollect = false;
    }
}
