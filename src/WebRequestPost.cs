using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using CustomLogger;

/// <summary>
/// Result obj
/// </summary>
public class WebRequestResult
{
    /// <summary>
    /// Position of this result in wrResultList.
    /// </summary>
    public int id;
    public string resultString;
    //Флаг показывающий закончен ли запрос
    public bool finish;

    /// <summary>
    /// finish becomes true on both success and failure; on failure resultString is "ERROR".
    /// </summary>
    public WebRequestResult()
    {
    }
}

public class WebRequestObject
{
    public MainThread.Function Callback;
    public HttpWebRequest workSocket;
    public int id;

    private StringBuilder postData;

    /// <summary>
    /// The builder is created on first access.
    /// </summary>
    public StringBuilder PostData
    {
        get
        {
            if (postData is StringBuilder)
                return postData;

            postData = new StringBuilder();
            return postData;
        }
    }
}


public static class WebRequestPost
{
    public enum RouteType
    {
        Default,
        Statistics
    }

    public class WebRequestCallBackResult
    {
        public int Id;
        public string ResultString;

        public WebRequestCallBackResult()
        { }

        public override string ToString()
        {
            return ResultString;
        }
    }

    /// <summary>
    /// WebRequestCompleteAction - action when DataString changed into ResultString..
    /// </summary>
    public static Action<string> WebRequestCompleteAction;
    /// <summary>
    /// Every request goes to this one URL whatever the route type; the GAME_SERVER_URL setting points it elsewhere.
    /// </summary>
    private static readonly string URL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://game-server.example";
    //ожидание после каждой неудачной попытки 
    public const float WaitDelay = 0.1f;

    //Список всех подключений к серверу(обрботанных и нет)
    private static readonly List<WebRequestResult> wrResultList;
    //Имя игрового объекта - флоу(управляющего корутинами) постоянно крутящегося в игре и не удаляющегося при смене сцены
    private const string MainThreadGameObjectName = "MainThread";
    //Часть в уникального ид запроса - т-к индексация в Rs.. глючит - то постоянно накапливаю
    private static int curMaxID;
    ///Актуальный максимальный ид запроса(который будет изменн при закрытии запроса или постоянным количество запросов к серверу)
    private static int curID;

	/// <summary>
    /// static constructor
    /// </summary>
    static WebRequestPost()
    {
		// Runs on first use of this class. It creates a GameObject, so that first use must happen
		// on Unity's main thread.
		wrResultList = new List<WebRequestResult>();
        var go = new GameObject(MainThreadGameObjectName);
        var mth = go.AddComponent<MainThread>();
        mth.Init();
    }

	/// <summary>
    /// request to internet
    /// </summary>
    /// <param name="dataDic"></param>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
	public static WebRequestResult StartSocketWebRequest(Dictionary<string, string> dataDic, RouteType type = RouteType.Default, MainThread.Function callback = null)
    {
        //Create new socket
        HttpWebRequest socket = (HttpWebRequest)WebRequest.Create(URL);
        // The result is listed before anything can throw, so id stays its index in wrResultList
        // and a reply never arrives before its entry.
        var obj = new WebRequestObject()
        {
            workSocket = socket,
            id = wrResultList.Count,
            Callback = callback
        };
        var result = new WebRequestResult() { id = obj.id };
        wrResultList.Add(result);

        curMaxID++;
        // Both counters start at 0, so the first request has id 0 and is sent with index=1.
        curID++;

        // The body is "data=" followed by the JSON of dataDic, not URL-encoded.
        var postData = "data=" + DataPacker(dataDic);
        obj.PostData.Append(postData);

        // All values joined in the dictionary's enumeration order, without keys. Reordering the
        // entries changes the signature.
        var prevResult = ResultPacker(dataDic);
        // Seconds from the local clock. The same value feeds both the hash and pid, so the two
        // always agree.
        var tUnitx = (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;

        var TextCrc = NetworkManager.instance.crcStringProp;

        // Signature = MD5 of crcString + joined values + seconds. Example: crc "K", values
        // "user","session", t=1000 gives md5("Kusersession1000").
        var cryptStr = TextCrc + prevResult + tUnitx;
        cryptStr = Md5Sum(cryptStr);

        obj.PostData.Append("&crc=" + cryptStr);
        obj.PostData.Append("&pid=" + tUnitx);
        obj.PostData.Append("&index=" + curID);

        socket.Method = "POST";
        socket.ContentType = "application/x-www-form-urlencoded";

        // Logs the whole body when any value contains "costs".
        if (prevResult.Contains("costs"))
        {
            Debug.Log(obj.PostData);
        }



        // ctr and act are read with the indexer, so unless type is Statistics a dictionary without
        // them throws before sending.
        if ((type != RouteType.Statistics) && (dataDic["ctr"] != "sync") && (dataDic["act"] != "push"))
        {
            var str = (obj.PostData.ToString());
        }

        // Returns at once; finish stays false until a callback fills the result.
        socket.BeginGetRequestStream(GetRequestStreamCallback, obj);

        return result;
    }

    public static string DecodeBaseString(string baseString)
    {
        var baseBytes = Convert.FromBase64String(baseString);
        var resultString = Encoding.UTF8.GetString(baseBytes);
        return resultString;
    }

    public static string EncodeBaseString(string baseString)
    {
        var stringBytes = Encoding.UTF8.GetBytes(baseString);
        var resultString = Convert.ToBase64String(stringBytes);
        return resultString;
    }

    private static string DataPacker(Dictionary<string, string> dataDic)
    {
        var resultDataString = JsonConvert.SerializeObject(dataDic);
        return resultDataString;
    }

    private static string ResultPacker(Dictionary<string, string> dataDic)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var key in dataDic.Keys)
        {
            sb.Append(dataDic[key]);
        }

        return sb.ToString();
    }

    private static void HandlerCallback(WebRequestObject wObj, string result)
    {
        var callback = wObj.Callback;
        var callbackResult = new WebRequestCallBackResult() { Id = wObj.id, ResultString = result };

        // With no callback the outcome is only visible through the returned WebRequestResult.
        if (callback is MainThread.Function)
            MainThread.Call(callback, callbackResult);
    }

    /// <summary>
    /// Call back when we get stream
    /// </summary>
    /// <param name="asynchronousResult"></param>
    private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
    {
        var workerObject = (WebRequestObject)asynchronousResult.AsyncState;

        // get socket from result
        HttpWebRequest socket = workerObject.workSocket;


        // read data
        try
        {
            using (var dataStream = socket.EndGetRequestStream(asynchronousResult))
            {
                var dataBytes = Encoding.UTF8.GetBytes(workerObject.PostData.ToString());

                dataStream.Write(dataBytes, 0, dataBytes.Length);
            }
        }
        catch (Exception)
        {
            // The stored result gets "ERROR" but the callback gets "Error"; callers compare
            // against different strings.
            var id = workerObject.id;

            var wrResult = wrResultList[id];
            wrResult.finish = true;
            wrResult.resultString = "ERROR";

            HandlerCallback(workerObject, "Error");
            return;
        }

        socket.BeginGetResponse(GetResponseCallback, workerObject);
    }

    private static void GetResponseCallback(IAsyncResult result)
    {
        // Retrieve the state object and the client socket
        // from the asynchronous state object.
        var workerObj = (WebRequestObject)result.AsyncState;
        var socket = workerObj.workSocket;
        var id = workerObj.id;

        // Read data from the remote device.
        try
        {
            using (HttpWebResponse response = (HttpWebResponse)socket.EndGetResponse(result))
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var tStreamReader = new StreamReader(stream))
                    {
                        string json = tStreamReader.ReadToEnd();

                        // Guards the index before writing into the result list.
                        if (id < wrResultList.Count)
                        {
                            WebRequestResult wr = wrResultList[id];
                            wr.finish = true;
                            wr.resultString = json;
                        }

                        HandlerCallback(workerObj, json);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("exception:" + e);
            Debug.Log("WebRequestError");

            var wrResult = wrResultList[id];

            wrResult.finish = true;
            wrResult.resultString = "ERROR";

            HandlerCallback(workerObj, "Error");

        }
    }

    /// <summary>
    /// Returns the digest as lowercase hex, two characters per byte.
    /// </summary>
    private static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // encrypt bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the encrypted bytes back to a string (base 16)
        string hashString = "";

        // ToString(t, 16) gives "a" for 10; padding makes it "0a".
        hashString = hashBytes.Aggregate(hashString, (current, t) => current + Convert.ToString(t, 16).PadLeft(2, '0'));
        return hashString.PadLeft(32, '0');
    }
}
