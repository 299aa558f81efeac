/*
 * Tracks the player's prestige score, which has two parts. The base part sums each sid's prestige
 * value times its unit count across all worlds. The additional part is the stock count of
 * ADDITIONAL_PRESTIGE. Initialisation waits for UnitPool.OnAllUnitsLoad, computes both parts,
 * saves their total to prefs, subscribes to unit add/remove and stock updates, and requests the
 * rating from the server. Every change saves MyPrestige and raises OnPrestigeUpdate. The server
 * reply rebuilds the top-list and friends-list dictionaries and raises OnPrestigeResponse with the
 * success flag as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using LitJson;
using SaveManagerNamespace;
using UI.Windows.SuperRatingWindow.PrestigeWindow;
using UnityEngine;

public class PrestigeManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until init runs, which is why OnAddUnit returns early when it is missing.
    /// </summary>
    private PrestigeDataModel model;
    private int prestige;
    /// <summary>
    /// Mirrors the stock count of Stock.ADDITIONAL_PRESTIGE and is refreshed by OnStockUpdate.
    /// </summary>
    private int additionalPrestige;

    private static PrestigeManager _instance;
    private int _myRank;
    /// <summary>
    /// Both stay null until a response with "top" or "friends" arrives. Each such response replaces
    /// the whole dictionary, with keys 0..n-1 in response order.
    /// </summary>
    private Dictionary<int, PrestigePlayerData> _prestigeData;
    private Dictionary<int, PrestigePlayerData> _prestigeFriendData;

    /// <summary>
    /// Starts at 1 and is not written anywhere in this class.
    /// </summary>
    public int MyFriendRank = 1;

    public event EventHandler OnPrestigeResponse;
    public event EventHandler OnPrestigeUpdate;

    public static PrestigeManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PrestigeManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// For example, a base prestige of 120 plus 30 additional gives 150.
    /// </summary>
    public int MyPrestige
    {
        get { return prestige + additionalPrestige; }
    }

    public int MyRank
    {
        get { return _myRank; }
    }

    /// <summary>
    /// These go through instance, so they return null before the first server response has filled
    /// the dictionaries.
    /// </summary>
    public static Dictionary<int, PrestigePlayerData> PrestigeData
    {
        get { return instance._prestigeData; }
    }

    public static Dictionary<int, PrestigePlayerData> PrestigeFriendData
    {
        get { return instance._prestigeFriendData; }
    }
    private void Start()
    {
        // init unsubscribes itself on its first run, so initialisation happens once per
        // OnAllUnitsLoad subscription.
        UnitPool.OnAllUnitsLoad += init;
    }

    private void init()
    {
        UnitPool.OnAllUnitsLoad -= init;
        // The model must be loaded before CalculateMyPrestige, and Save comes only after both
        // parts are set, so the stored total is complete.
        model = GameData.GetModel<PrestigeDataModel>();
        prestige = CalculateMyPrestige();
        additionalPrestige = Stock.instance.GetMaterialCount(Stock.ADDITIONAL_PRESTIGE);
        Save();
        Debug.Log("My Prestige: " + prestige + " + " + additionalPrestige + " = " + MyPrestige + "\n");
        // Handlers are attached only after the full recount. Units that already exist are counted
        // by CalculateMyPrestige, not by OnAddUnit.
        UnitsManager.instance.OnAddUnit += OnAddUnit;
        UnitsManager.instance.OnRemoveUnit += OnRemoveUnit;
        Stock.OnStockUpdate += OnStockUpdate;
        if (OnPrestigeUpdate != null)
        {
            OnPrestigeUpdate(this, EventArgs.Empty);
        }

        AskPrestigeRating();
    }

    /// <summary>
    /// For example, a prestige list {10:5, 20:3} with unit counts {10:4, 30:2} gives 5*4 = 20. Sid
    /// 20 has no units and sid 30 has no prestige value, so neither adds anything.
    /// </summary>
    private int CalculateMyPrestige()
    {
        Dictionary<int, int> countUnits = WorldManager.instance.GetCountUnitsInAllWorlds();
        int prestigeSum = 0;
        Dictionary<int, int> prestigeList = model.GetList();
        foreach (var sid in prestigeList.Keys)
        {
            if (countUnits.Keys.Contains(sid))
            {
                prestigeSum += prestigeList[sid] * countUnits[sid];
            }
        }
        return prestigeSum;
    }

    /// <summary>
    /// Stores the total, base plus additional, and not the base alone.
    /// </summary>
    private void Save()
    {
        PrefsManager.SetObj(PrefsTypes.Prestige, MyPrestige);
    }

    private void OnAddUnit(int sid)
    {
        if (model == null) return;

        prestige += model.PrestigeOf(sid);
        Save();
        if (OnPrestigeUpdate != null)
        {
            OnPrestigeUpdate(this, EventArgs.Empty);
        }
    }

    private void OnRemoveUnit(int sid)
    {
        // This handler is attached only in init after model is assigned, so model is set whenever
        // it runs.
        prestige -= model.PrestigeOf(sid);
        Save();
        if (OnPrestigeUpdate != null)
        {
            OnPrestigeUpdate(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Called on every stock update, but it reacts only to changes in the additional-prestige
    /// material.
    /// </summary>
    private void OnStockUpdate()
    {
        int additional = Stock.instance.GetMaterialCount(Stock.ADDITIONAL_PRESTIGE);
        // Saves and raises the event only on a real change.
        if (additional != additionalPrestige)
        {
            additionalPrestige = additional;
            Save();
            if (OnPrestigeUpdate != null)
            {
                OnPrestigeUpdate(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Removing a handler that was never added has no effect on a C# event, so this also runs
    /// without effect if init never ran.
    /// </summary>
    private void OnDisable()
    {
        UnitsManager.instance.OnAddUnit -= OnAddUnit;
        UnitsManager.instance.OnRemoveUnit -= OnRemoveUnit;
        Stock.OnStockUpdate -= OnStockUpdate;
    }

    private static string GetPlayerFk()
    {
        // Returns an empty string when the player is not logged into Facebook.
        return FacebookManager.IsLoggedToFB ? SocialNetworking.instance.userData.platformId : string.Empty;
    }

    public static PrestigePlayerData GetCorrectPlayerData()
    {
        // Reads _instance directly rather than the lazy instance property, so the singleton must
        // already have been resolved.
        PrestigePlayerData data = new PrestigePlayerData()
        {
            Name = Lang.localeDictionary["flash:1544189621043"],
            Fk = GetPlayerFk(),
            Id = User.instance.userID,
            Rating = _instance.MyPrestige,
            Level = User.instance.userLevel,
            PhotoLink =
                FacebookManager.IsLoggedToFB ? SocialNetworking.instance.userData.photoLink : String.Empty,
            Rank = _instance.MyRank
        };
        return data;
    }

    public static bool IsCorrectPlayerFk(string fk)
    {
        // When the player is not logged in, only an empty fk matches.
        return fk == GetPlayerFk();
    }

    public static Dictionary<int, PrestigePlayerData> GetData(PrestigeTab id)
    {
        // Any tab other than CommonTop returns the friends data.
        return id == PrestigeTab.CommonTop ? instance._prestigeData : _instance._prestigeFriendData;
    }

    public void AskPrestigeRating()
    {
        var request = new Dictionary<string, string>
        {
            {"ctr", "sync"},
            {"act", "prestige"},
            {"uID", User.instance.userID},
        };
        Debug.Log("Ask prestige rating");
        StartCoroutine(SendRequest(request, OnPrestigeRatingResponse));
    }

    /// <summary>
    /// Polls every 0.1 s for as long as the request takes, then passes this manager as sender
    /// together with the result.
    /// </summary>
    private IEnumerator SendRequest(Dictionary<string, string> request, Action<object, WebRequestResult> onRequestComplete)
    {
        WebRequestResult res = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.Default);
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }
        onRequestComplete(this, res);
    }

    private void OnPrestigeRatingResponse(object sender, WebRequestResult e)
    {
        string result = e.resultString;
        Debug.Log("Response of Prestige:\n" + result);
        App.WriteFile("Prestige_response", result);
        // An empty reply is only logged and written to file. OnPrestigeResponse is not raised in
        // that case.
        if (result != string.Empty)
        {
            try
            {
                bool success = false;
                JsonData parsedData = JsonMapper.ToObject(e.resultString);
                if (parsedData.Keys.Contains("data"))
                {
                    parsedData = parsedData["data"];
                    if (parsedData.Keys.Contains("error"))
                    {
                        // success stays false when "data" or "error" is absent. It becomes true
                        // only when error parses to 0.
                        success = int.Parse(parsedData["error"].ToString()) == 0;
                    }
                    Debug.Log("Prestige\nSuccess:" + success);

                    // "position" is read without a key check. If it is missing, the catch below
                    // handles the exception and no response event is raised.
                    _myRank = int.Parse(parsedData["position"].ToString());
                    Debug.Log("My rank = " + _myRank);

                    if (parsedData.Keys.Contains("top"))
                    {
                        int topCount = 0;
                        // The dictionary is replaced before the loop runs. An exception partway
                        // through leaves it holding only the entries added so far.
                        _prestigeData = new Dictionary<int, PrestigePlayerData>();
                        foreach (string key in parsedData["top"].Keys)
                        {
                            var data = new PrestigePlayerData()
                            {
                                Fk = parsedData["top"][key]["fk"].ToString(),
                                Level = int.Parse(parsedData["top"][key]["level"].ToString()),
                                Rating = int.Parse(parsedData["top"][key]["Prestige"].ToString()),
                                Name = parsedData["top"][key]["aka"].ToString(),
                                PhotoLink = parsedData["top"][key]["photo"].ToString(),
                                Rank = topCount + 1,
                                Id = parsedData["top"][key]["_id"].ToString(),
                            };
                            // The key is zero-based while Rank is one-based. The third entry, for
                            // example, gets key 2 and Rank 3.
                            _prestigeData.Add(topCount, data);
                            topCount++;
                        }
                        Debug.Log("Prestige. Top count: " + topCount + "\n");
                    }


                    if (parsedData.Keys.Contains("friends"))
                    {
                        int friendsCount = 0;
                        _prestigeFriendData = new Dictionary<int, PrestigePlayerData>();
                        foreach (string key in parsedData["friends"].Keys)
                        {
                            var data = new PrestigePlayerData()
                            {
                                Fk = parsedData["friends"][key]["fk"].ToString(),
                                Level = int.Parse(parsedData["friends"][key]["level"].ToString()),
                                Rating = int.Parse(parsedData["friends"][key]["Prestige"].ToString()),
                                Name = parsedData["friends"][key]["aka"].ToString(),
                                PhotoLink = parsedData["friends"][key]["photo"].ToString(),
                                Rank = friendsCount + 1,
                                Id = parsedData["friends"][key]["_id"].ToString(),
                            };
                            _prestigeFriendData.Add(friendsCount, data);
                            friendsCount++;
                        }
                        Debug.Log("Prestige. Friends count: " + friendsCount + "\n");
                    }
                }

                if (OnPrestigeResponse != null)
                {
                    // The boxed success flag is passed as sender instead of this, so subscribers
                    // read the result by casting sender to bool.
                    OnPrestigeResponse(success, EventArgs.Empty);
                }
            }
            catch (Exception err)
            {
                // Any parse failure is logged here, and OnPrestigeResponse is then not raised.
                Debug.LogError("Prestige data parse error\n" + err);
                
            }
        }
    }
}

/// <summary>
/// A plain row that serves the top list, the friends list and the local player built by
/// GetCorrectPlayerData.
/// </summary>
public class PrestigePlayerData
{
    public string Fk;
    public string Name;
    public string Id;
    public int Rank;
    public int Rating;
    public int Level;
    public string PhotoLink;
}
