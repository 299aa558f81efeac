/*
 * Moves the player between islands through scene loads. LoadTerritory saves, clears bundles and
 * stores the target in static fields, then loads the LoadLevel scene; ContinueLoadTerritory later
 * loads the stored scene and raises LoadNewTerritory. A friend visit fetches the friend's data,
 * fills FriendData, queues the travel window and then starts the same territory load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manager, which load all islands, foreign and main.
/// </summary>
public class TravelManager : MonoBehaviour
{
    private AsyncOperation ao = null;
    public static event Action LoadNewTerritory;
    public static Action<string> OnTerritoryLoad;

    /// <summary>
    /// Static so the target survives the LoadLevel scene change until ContinueLoadTerritory reads
    /// it.
    /// </summary>
    public static string LoadSid = string.Empty;
    public static TravelType LoadType = TravelType.ToOwnIsland;

    private static TravelManager _instance;

    /// <summary>
    /// Found in the scene on first access and cached; it stays null if no TravelManager exists.
    /// </summary>
    public static TravelManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TravelManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// True from LoadTerritory until ContinueLoadTerritory starts the final scene load.
    /// </summary>
    public bool IsLoadingGoing { get; private set; }

    public void ReloadScene()
    {
        // Cancels any pending LoadTerritoryCorr so that it cannot switch scenes after this reload.
        StopAllCoroutines();
        
        SaveManager.instance.SaveGame();

        if (WorldManager.instance.IsFriendWorld)
        {
            FriendData.instance.ClearFriendData();
        }

        AssetBundleLoader.instance.ClearLoadedBundlesList();
        string lastScene = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.LastSceneName).ToString();
		SceneManager.LoadScene(lastScene);
    }

    /// <summary>
    /// The world change is marked on App before the coroutine starts, so other code sees it during
    /// the delays.
    /// </summary>
    public void LoadTerritory(string sid, TravelType type = TravelType.ToOwnIsland)
    {
        Debug.Log("LOAD territory:\n" + sid);
        IsLoadingGoing = true;
        App.instance.needChangeWorld = true;
        App.instance.SetChangeWorldName(sid, type);
        StartCoroutine(LoadTerritoryCorr(sid, type));
    }

    private IEnumerator LoadTerritoryCorr(string sid, TravelType type)
    {
        yield return new WaitForSeconds(0.1f);
        // Copying to a local means an unsubscribe between the null check and the call cannot leave
        // the call pointing at nothing.
        Action<string> handler = OnTerritoryLoad;
        if (handler != null)
            handler(sid);
        yield return new WaitForSeconds(0.65f);

        // Saving happens after the listeners have had 0.65 seconds, so their changes are included.
        SaveManager.instance.SaveGame();
        yield return null;

        AssetBundleLoader.instance.ClearLoadedBundlesList();

        Debug.Log("LOAD SCENE\n=======================");
        LoadSid = sid;
        LoadType = type;
        SceneManager.LoadScene("LoadLevel");
    }

    /// <summary>
    /// SceneManager.LoadScene finishes on the next frame, so the flag and the LoadNewTerritory
    /// event change before the new scene is active.
    /// </summary>
    public void ContinueLoadTerritory()
    {
        SceneManager.LoadScene(LoadSid);
        IsLoadingGoing = false;
        OnLoadNewTerritory();
    }

    private static void OnLoadNewTerritory()
    {
        Action handler = LoadNewTerritory;
        if (handler != null)
            handler();
        
        PushNotifications.PushManager.SaveDataFromPrefs();
    }

    /////////////////////////////////////////////////////////////////////////////////
    ///Load Own Own Friend Data WebRequest

    public void LoadFriendDataWebRequest(string id, string fk = "", string photoLink = "", string player = "Player")
    {
        FriendData.instance.userId = id;
        FriendData.instance.fbId = fk;
        FriendData.instance.photoLink = photoLink;
        FriendData.instance.name = player;

        // When fk is "1" no request is sent; the friend fields are overwritten and the completion
        // handler reads the world data locally.
        if (fk != "1")
        {
            Dictionary<string, string> formData = new Dictionary<string, string>();

            formData.Add("ctr", "sync");
            formData.Add("act", "pop");
            formData.Add("uID", id);
            formData.Add("fk", fk);

            WebRequestResult result = WebRequestPost.StartSocketWebRequest(formData);
            StartCoroutine(LoadFriendDataWebRequestCoro(result));
        }
        else
        {
            FriendData.instance.userId = "1";
            FriendData.instance.name = Lang.GetTitle(139);
            FriendData.instance.fbId = "1";
            LoadFriendDataPost_RequestComplete(null, null);
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until finish is set, with no time limit.
    /// </summary>
    private IEnumerator LoadFriendDataWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }

        LoadFriendDataPost_RequestComplete(null, res);
    }

    private void LoadFriendDataPost_RequestComplete(object sender, WebRequestResult e)
    {
        string sid = "277";
        string json;
        if (e != null)
        {
            // A response shorter than 1000 characters is treated as no friend data: it is logged
            // and no travel starts.
            if (e.resultString.Length < 1000)
            {
                FriendsManager.OnReadFrienData();
                Debug.LogError("FriendDataIsEmpty resultString = " + e.resultString);
                return;
            }

            json = e.resultString;
        }
        else
        {
            json = WorldManager.ReadNewWorld(sid);
        }

        FriendsManager.OnReadFrienData();

        // The friend dictionary is copied so FriendData does not share the manager's live map.
        FriendData.instance.SetFriendData(json,
            new Dictionary<string, InGameFriendData>(FriendsManager.instance.inGameFacebookFriends));

        var data = new Hashtable
        {
            {"islandId", sid},
            {"goToFriend", true}
        };

        WindowManager.instance.AddWindowToQueue(WindowUtility.travelLoadWindow, WindowPriority.Normal, data);
        instance.LoadTerritory(sid, TravelType.ToFriendIsland);

        if (WaitToLoadWindow.instance != null)
        {
            if (WaitToLoadWindow.instance.gameObject.activeSelf)
            {
                WaitToLoadWindow.instance.CloseWindow(false);
            }
        }
    }
}
