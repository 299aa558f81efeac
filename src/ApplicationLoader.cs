/*
 * Starts the game: logs the version and device id, hooks the no-internet window, picks a language
 * and, when no user save is stored locally, asks a SyncManager for the last server save. Start
 * makes sure a scene name is stored, then LoadAsync waits for the server time and the asset
 * bundles before LoadScene loads that scene in the background. ConnectToServices starts game
 * services and Facebook and only then lets the loaded scene activate. Dynamic and deep links are
 * sent to the server as Base64 through WebRequestPost.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using LitJson;
using System;
using System.IO;
using System.Net;
using SaveManagerNamespace;
using CustomLogger;

public class ApplicationLoader : MonoBehaviour {

	/// <summary>
	/// Set by LoadScene and read by ConnectToServices, so ConnectToServices must run after the
	/// scene load has started.
	/// </summary>
	private AsyncOperation ao;

    [SerializeField]
    private GameObject noInternetWindow;

    [SerializeField]
    private LoaderWait loaderWindow;

    // Use this for initialization
    void Awake()
    {
        Debug.Log("Application version: \n" + Application.version);
        Debug.Log("device:\n" + SystemInfo.deviceUniqueIdentifier);

        // This subscription lasts until OnDestroy, which replaces the whole static delegate.
        NetworkManager.OnNoInternetFound += OpenNoInternetInPregame;

        Lang.PickLanguage();

        // The server save is fetched only when the locally stored user stats string is empty.
        if (!CheckDefaultSave())
        {
            TryLoadServerSave();
        }
    }

    void Start() {

        var lastSceneName = PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
        // Writes the fallback only when the stored name is exactly empty; LoadScene repeats the
        // check with the same fallback.
        if (lastSceneName == string.Empty)
        {
            PrefsManager.SetObj(PrefsTypes.LastSceneName, "150");
        }

        Shortcut.Init();

        StartCoroutine(LoadAsync());
    }

    void TestApiv6()
    {
        // Probe request: the bind delegate accepts only IPv6 remote endpoints and throws for any
        // other address family.
        HttpWebRequest socket = (HttpWebRequest)WebRequest.Create("http://google.com");
        socket.ServicePoint.BindIPEndPointDelegate = delegate (ServicePoint servicePount, System.Net.IPEndPoint remoteEndPoint, int retryCount)
        {
            if ((System.Net.Sockets.AddressFamily.InterNetworkV6 == remoteEndPoint.AddressFamily))
            {
                //only v6 NIC is bound to client socket
                return (new System.Net.IPEndPoint(System.Net.IPAddress.IPv6Any, 0));
            }
            else
            {
                throw (new System.InvalidOperationException("no IPv6 address"));
            }
        };

        socket.BeginGetResponse(GetResponseCallback, socket);
    }

    /// <summary>
    /// Writes PostData as UTF-8 into the request body and logs failures.
    /// </summary>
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
                var dataBytes = System.Text.Encoding.UTF8.GetBytes(workerObject.PostData.ToString());

                dataStream.Write(dataBytes, 0, dataBytes.Length);

                CustomLogger.DebugLogger.Log(null, "EndEndGetRequestStream");
            }
        }
        catch (Exception e)
        {
            DebugLogger.Log(null, "Exception:" + e.Message, CustomLogger.LogColor.cyan);
        }

        // The response is requested even when writing the body failed.
        socket.BeginGetResponse(GetResponseCallback, workerObject);
    }

    /// <summary>
    /// Reads the whole response body as one string and logs it; any exception is logged and
    /// swallowed.
    /// </summary>
    private static void GetResponseCallback(IAsyncResult result)
    {
        // Retrieve the state object and the client socket
        // from the asynchronous state object.
        var workerObj = (WebRequestObject)result.AsyncState;
        var socket = workerObj.workSocket;

        // Read data from the remote device.
        try
        {
            using (HttpWebResponse response = (HttpWebResponse)socket.EndGetResponse(result))
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var tStreamReader = new StreamReader(stream))
                    {
                        DebugLogger.Log(null, "StartStreamRead", LogColor.cyan);

                        string json = tStreamReader.ReadToEnd();
                        DebugLogger.Log(null, json, LogColor.cyan);
                    }
                }
            }
        }
        catch (Exception e)
        {
            DebugLogger.Log(null, "Exception: " + e, LogColor.cyan);
        }
    }

    /// <summary>
    /// Each loop yields one frame per check, so loading stalls here until both the server time and
    /// the bundles are ready.
    /// </summary>
    IEnumerator LoadAsync() {
        while (!UnixTime.instance.IsTimeGet)
            yield return null;

        DynamicLinkStatistics.GetLink(OnGetDynamicLink);
        DeepLink.GetDeepLink(PostDeepLink);

        loaderWindow.StartShowBundlesLoad();

        while (!AssetBundleLoader.instance.IsBundlesLoaded)
            yield return null;
		
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        var lastSceneName = PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
        if(string.IsNullOrEmpty(lastSceneName))
        {
            Debug.LogWarning("Change last scene to default");
            lastSceneName = "150"; 
        }

        ao = SceneManager.LoadSceneAsync(lastSceneName);
        // Activation stays blocked so the scene does not switch before ConnectToServices has run.
        ao.allowSceneActivation = false;
        ConnectToServices();
        // ConnectToServices has already allowed activation at this point, so the progress window
        // follows a load that can finish on its own.
        loaderWindow.StartShowProgress(ao);
        yield return null;
    }

    void ConnectToServices()
    {
        var connect = (Core.GameServices.ConnectionState)PrefsManager.GetObj(PrefsTypes.NeedConnectGameServices);
        // Stored states Default, Connected and NeedConnect trigger a connection attempt; any other
        // stored state skips game services.
        switch (connect)
        {
            case Core.GameServices.ConnectionState.Default:
            case Core.GameServices.ConnectionState.Connected:
            case Core.GameServices.ConnectionState.NeedConnect:
                Core.GameServices.GameServicesConnection.TryConnectToGameService(null, false);
                break;
        }

        var isNeedFbConnect = (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb);

        if (isNeedFbConnect == 1)
        {
            Debug.Log("FB Init\n");
            Facebook.Unity.FB.Init();
        }

        // Releases the scene loaded in LoadScene once the service calls have been issued.
        ao.allowSceneActivation = true;


    }

    void OnGetDynamicLink(string link) {

        var linkBytes = System.Text.Encoding.UTF8.GetBytes(link);
        var linkBase = System.Convert.ToBase64String(linkBytes);
        // Makes the Base64 URL-safe, e.g. "ab+/" becomes "ab-_"; '=' padding is kept.
        linkBase = linkBase.Replace("+", "-").Replace("/", "_");

        var dataDic = new System.Collections.Generic.Dictionary<string, string>{
            {"ctr","user"},
            {"act","campaign"}, 
            {"uID",SystemInfo.deviceUniqueIdentifier},
            {"link",linkBase}
        };

        var wr = WebRequestPost.StartSocketWebRequest(dataDic);
    }

    void PostDeepLink(string deeplink)
    {
        var linkBytes = System.Text.Encoding.UTF8.GetBytes(deeplink);
        // Unlike OnGetDynamicLink, the '+' and '/' characters are left as they are.
        var linkBase = System.Convert.ToBase64String(linkBytes);

        var dataDic = new System.Collections.Generic.Dictionary<string, string>{
            {"ctr","user"},
            {"act","campaign"},
            {"uID",SystemInfo.deviceUniqueIdentifier},
            {"link",linkBase}
        };

        var wr = WebRequestPost.StartSocketWebRequest(dataDic);
    }

    /// <summary>
    /// Returns "150" when no user stats are stored, otherwise the "lastLevel" field of the stored
    /// JSON.
    /// </summary>
    string ReadLevel() {

        var userStats = PrefsManager.GetObj(PrefsTypes.User).ToString();

        if (userStats == string.Empty)
            return "150";

		JsonData row = JsonMapper.ToObject(userStats);
		return row["lastLevel"].ToString();
	}

    void OpenNoInternetInPregame() {
        
        NGUITools.SetActive(noInternetWindow, true);

    }

    void OnDestroy()
    {
        // Assigning an empty lambda removes every subscriber, not only this one, and leaves the
        // delegate non-null.
        NetworkManager.OnNoInternetFound = () => { };
    }

    bool CheckDefaultSave () {
        var userStats = PrefsManager.GetObj(PrefsTypes.User).ToString();

        if (userStats == string.Empty)
            return false;

        return true;
    }

    void TryLoadServerSave () {
        Debug.Log("TRY LOAD save from server\n");
        // The new GameObject is not kept in a field; the SyncManager component handles the load on
        // its own.
        var syncManObj = new GameObject();
        var SyncManInst = syncManObj.AddComponent<SyncManager>();

        SyncManInst.LoadLastSuccessSaveWithoutChoice();
    }
}
