/*
 * Keeps a JSON object of action overrides cached in PlayerPrefs, refreshes it from the server, and
 * merges it into JSON that callers pass in. TryLoadActions first drops the cache when the app
 * version has changed. It then reads the cached JSON and posts a request carrying the newer of the
 * stored and the given update times. The response callback merges the returned data into the
 * cache, saves it and sets IsReady, which is also set when the reply cannot be handled.
 * GetActualActions copies cached fields onto matching keys of the caller's JSON.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public static class ActionsFromServer
{
    /// <summary>
    /// Maps an action key to an object of fields; WriteActions fills it and GetActualActions reads
    /// it.
    /// </summary>
    private static JsonData actionsJsonFromPrefs;
    /// <summary>
    /// Set by the response callback on success and on failure; it is never cleared here, so loading
    /// runs at most once per session after a reply.
    /// </summary>
    private static bool isReady;
    public static bool IsReady { get { return isReady; } }
    private static MainThread.Function requestActionsCallback;


    public static void TryLoadActions(int lastUpdateTime, string updateID)
    {
        if (isReady == true) return;

        actionsJsonFromPrefs = new JsonData();

        string updateVersionPref = PlayerPrefs.GetString("ActionsUpdateVersion", "0");

        // A new app version discards the cached actions and zeroes the stored time, so the request
        // below uses the caller's time.
        if (updateVersionPref != Application.version)
        {
            PlayerPrefs.SetString("ActionsFromPrefs", string.Empty);

            PlayerPrefs.SetString("ActionsUpdateVersion", Application.version);
            PlayerPrefs.SetInt("ActionsUpdateTime", 0);
        }

        int lastUpdateTimePref = 0;
        int tempTime = PlayerPrefs.GetInt("ActionsUpdateTime", 0);

        // Sends the larger of the two times; for example, a stored 1700 and a caller's 1500 send
        // 1700.
        if (tempTime > lastUpdateTime)
        {
            lastUpdateTimePref = tempTime;
        }
        else
        {
            lastUpdateTimePref = lastUpdateTime;
        }

        actionsJsonFromPrefs = JsonMapper.ToObject(PlayerPrefs.GetString("ActionsFromPrefs", string.Empty));

         GetActionsFromServer(lastUpdateTimePref, updateID);
    }

    private static void GetActionsFromServer(int lastUpdateTime, string updateID)
    {
        Dictionary<string, string> arg = new Dictionary<string, string>
        {
            {"ctr", "user" },
            {"act", "actions" },
            {"uID", SystemInfo.deviceUniqueIdentifier },
            {"list", "1" },
            {"upd", updateID },
            {"lastChange", lastUpdateTime.ToString() }
        };

        // The reply is handled in WebRequestPost_RequestActions; the returned result is not used
        // here.
        WebRequestResult result = WebRequestPost.StartSocketWebRequest(arg, WebRequestPost.RouteType.Default, WebRequestPost_RequestActions);
    }

    static void WebRequestPost_RequestActions(object sender)
    {
        try
        {
            WebRequestPost.WebRequestCallBackResult result = ((WebRequestPost.WebRequestCallBackResult)sender);
            JsonData responseJson = JsonMapper.ToObject(result.ResultString);

            int lastUpdateTimePref = int.Parse(responseJson["data"]["__time"].ToString());

            WriteActions(responseJson["data"]["data"]);

            // The stored time is written only after the merge, so a failed merge keeps the old
            // time.
            PlayerPrefs.SetInt("ActionsUpdateTime", lastUpdateTimePref);
            isReady = true;

        }
        catch
        {
            // Any exception, such as a missing "__time" field, still marks the loader ready so
            // waiting code can go on.
            isReady = true;
            return;
        }

    }

    /// <summary>
    /// Merges per field: a key already cached gets only the returned fields overwritten. For
    /// example, cache {"a":{"x":1,"y":2}} merged with {"a":{"y":5}} becomes {"a":{"x":1,"y":5}},
    /// and new keys are added whole.
    /// </summary>
    static void WriteActions(JsonData json)
    {
        foreach (string key in json.Keys)
        {
            if (actionsJsonFromPrefs.Keys.Contains(key))
            {
                foreach (string tempKey in json[key].Keys)
                {
                    actionsJsonFromPrefs[key][tempKey] = json[key][tempKey];
                }
            }
            else
                actionsJsonFromPrefs[key] = json[key];
        }

        PlayerPrefs.SetString("ActionsFromPrefs", JsonMapper.ToJson(actionsJsonFromPrefs));
        PlayerPrefs.SetString("ActionsUpdateVersion", Application.version);
    }

    /// <summary>
    /// Only keys already present in actionJson are updated, field by field; cached keys it lacks
    /// are ignored.
    /// </summary>
    public static void GetActualActions(JsonData actionJson)
    {
        // Does nothing before TryLoadActions has run or when the cache is not a JSON object.
        if (actionsJsonFromPrefs == null)
            return;

        if (!actionsJsonFromPrefs.IsObject)
            return;

        foreach (string key in actionsJsonFromPrefs.Keys)
        {
            if (actionJson.Keys.Contains(key))
            {
                foreach (string tempKey in actionsJsonFromPrefs[key].Keys)
                {
                    actionJson[key][tempKey] = actionsJsonFromPrefs[key][tempKey];
                }
            }
        }
    }

}
