/*
 * Builds the player's friend list and the saved guest-action state for each friend. On Start it
 * adds a fixed offline friend. When FacebookManager reports that friends were read, it posts their
 * uids to the server, polls the reply in a coroutine, and adds each friend that came back with a
 * level to both dictionaries. LoadGameData restores fIdAndGiftData from prefs and, in a friend's
 * world, sets the stock's free guest actions. SaveFriendData writes that count back and stores the
 * dictionary again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SaveManagerNamespace;
using UnityEngine;
using LitJson;

public class FriendsManager : MonoBehaviour,IStartManager
{
	/// <summary>
	/// The events start with an empty handler, so they can be raised without subscribers and
	/// without a null check.
	/// </summary>
	public event Action ReadFriendsFromServerFinished = () => {};
	public event Action ReadFriendServerData = () => {};
	/// <summary>
	/// Keyed by friend id. SaveFriendData serializes the whole dictionary to prefs, and
	/// ReadFriendGuestActionData rebuilds it from that JSON.
	/// </summary>
	public Dictionary<string, FriendGiftData> fIdAndGiftData = new Dictionary<string, FriendGiftData>();
	
	private static FriendsManager _instance;
    /// <summary>
    /// Daily allowance. New friends get it, and CheckFreeGifts restores it once a friend's refresh
    /// time has passed.
    /// </summary>
    private const int freeGuestActionsADay = 5;
    private JsonData data = null;
    /// <summary>
    /// Captured at load from FriendData, so that SaveFriendData knows which entry should receive
    /// the stock's remaining count.
    /// </summary>
    private string currentFriendId;

    /// <summary>
    /// Looks up the scene's component lazily on first access; it stays null if the scene has none.
    /// </summary>
    public static FriendsManager instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<FriendsManager> ();

			}
			return _instance;
		}
	}

	public Dictionary<string, InGameFriendData> inGameFacebookFriends = new Dictionary<string, InGameFriendData> ();
    
    /// <summary>
    /// Restores the saved guest-action state first, then records which friend's world is being
    /// visited.
    /// </summary>
    public void LoadGameData()
    {
        ReadFriendGuestActionData();
        ReadCurrentVisitedFriend();
	}

	void Awake ()
	{
		// OnDestroy removes this subscription again.
		FacebookManager.FriendsReadComplete += ReadAppFriends;
	}

	void Start ()
	{
		AddOfflineFriend ();
	}

	private void AddOfflineFriend ()
	{
		const string uid = "1";
		string aka = Lang.GetTitle (139);

		inGameFacebookFriends.Add (uid, new InGameFriendData (aka, uid, 50, "http://game.example/resources/images/avatars/av.png"));
		AddFriend (uid, aka);
	}

	private void ReadAppFriends ()
	{
		// Collects each known friend's uid; the array is sent as JSON in the fIDs field.
		string[] fIds = new string[FacebookManager.instance.facebookFriends.Count];
		int i = 0;
		foreach (KeyValuePair<string, FacebookFriendData> friend in FacebookManager.instance.facebookFriends) {
			fIds[i] = friend.Value.uid;
			i++;
		}

		Dictionary<string, string> q_data = new Dictionary<string, string> ();
		q_data.Add ("uID", User.instance.userID);
		q_data.Add ("ctr", "user");
		q_data.Add ("act", "getfriends");
		q_data.Add ("fIDs", JsonConvert.SerializeObject (fIds));
			
		// Starts the request without blocking; the coroutine checks its finish flag every 0.1 s
		// and then handles the reply inside the coroutine.
		WebRequestResult result = WebRequestPost.StartSocketWebRequest (q_data, WebRequestPost.RouteType.Default);
		StartCoroutine(LoadFriendsLevelsWebRequestCoro(result));
	}

	private IEnumerator LoadFriendsLevelsWebRequestCoro(WebRequestResult res)
	{
		while (!res.finish)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		LoadFriendsLevelsPost_RequestComplete(null, res);
	}

	private void LoadFriendsLevelsPost_RequestComplete (object sender, WebRequestResult e)
	{
		Dictionary<string, int> friendLevels = new Dictionary<string, int>();
		try
		{
			// The reply is expected under data.result, keyed by friend id, with a level in each
			// entry. A malformed entry is skipped by the inner catch. If the whole reply fails to
			// parse, friendLevels stays empty, no friend is added, and the finished event still
			// fires.
			JsonData friendsResult = JsonMapper.ToObject(e.resultString)["data"]["result"];
			foreach (string friendId in friendsResult.Keys)
			{
				try
				{
					if (friendsResult[friendId] != null)
					{
						friendLevels.Add(friendId, int.Parse(friendsResult[friendId]["level"].ToString()));
					}
				}
				catch
				{
					continue;
				}
			}
		}
		catch
		{
			Debug.LogError("FriendsLeve is empty");
		}

		foreach (KeyValuePair<string, FacebookFriendData> friend in FacebookManager.instance.facebookFriends)
		{
			// Only friends the server returned a level for are added, and ids already present are
			// left unchanged.
			if (friendLevels.ContainsKey(friend.Value.uid))
			{
				if (!inGameFacebookFriends.ContainsKey(friend.Value.uid))
				{
					inGameFacebookFriends.Add(friend.Value.uid,
						new InGameFriendData(friend.Value.aka, friend.Value.uid,
							friendLevels.ContainsKey(friend.Value.uid) ? friendLevels[friend.Value.uid] : 0, friend.Value.photoLink));
					AddFriend(friend.Value.uid, friend.Value.aka);
				}	
			}
		}
		ReadFriendsFromServerFinished ();
	}
	
	
    /// <summary>
    /// Reads friends and invites from the user JSON file. Friend entries replace any existing data.
    /// Invites are added only if their id is new, with defaults for missing fields; for example, an
    /// invite without a level gets level 0.
    /// </summary>
    public void OldReadAppFriends()
	{
		JsonData friendsData = SceneGameData.instance.userJsonFile["friends"];
		foreach (string id in friendsData.Keys)
		{
			InGameFriendData dataFriend =
				new InGameFriendData(friendsData[id]["aka"].ToString(), friendsData[id]["fk"].ToString(),
					int.Parse(friendsData[id]["level"].ToString()), friendsData[id]["photo"].ToString());

			if (!inGameFacebookFriends.ContainsKey(id))
			{
				inGameFacebookFriends.Add(id, dataFriend);
			}
			else
			{
				inGameFacebookFriends[id] = dataFriend;
			}
			AddFriend(id, friendsData[id]["aka"].ToString());
		}

		JsonData friendsInvitationData = SceneGameData.instance.userJsonFile["invites"];
		foreach (string id in friendsInvitationData.Keys)
		{
			JsonData friend = friendsInvitationData[id];
			string name = friend.Keys.Contains("aka") == true ? friend["aka"].ToString() : "Name Surname";
			string uid = friend.Keys.Contains("fk") == true ? friend["fk"].ToString() : string.Empty;
			int level = friend.Keys.Contains("level") == true ? int.Parse(friend["level"].ToString()) : 0;
			string link = friend.Keys.Contains("photo") == true ? friend["photo"].ToString() : string.Empty;
			if (!inGameFacebookFriends.ContainsKey(id))
			{
				inGameFacebookFriends.Add(id, new InGameFriendData(name, uid, level, link));
			}
			AddFriend(id, name);
		}
		ReadFriendsFromServerFinished();
	}

	private void ReadFriendGuestActionData()
	{
        // The prefs hold the JSON written by SaveFriendData: for each id, friendName, freeGifts,
        // refreshTime, and an actionDic that maps enum names to timestamps.
        string strFriendsData = PrefsManager.GetObj(PrefsTypes.friends).ToString();
        data = JsonMapper.ToObject(strFriendsData);
        ICollection<string> ids = data.Keys;
        foreach (string id in ids)
        {
            string friendName = data[id]["friendName"].ToString();
            int freeGifts = int.Parse(data[id]["freeGifts"].ToString());
            int refreshTime = int.Parse(data[id]["refreshTime"].ToString());

            JsonData dicData = data[id]["actionDic"];
            
            // Keys are parsed back to friendActions through getEnumAction, and values are parsed
            // to int timestamps.
            Dictionary<FriendGiftData.friendActions, int> dic = dicData.Keys.ToDictionary(FriendGiftData.getEnumAction, 
                act => int.Parse((dicData[act].ToString()))
                );
            fIdAndGiftData.Add(id,new FriendGiftData(id, friendName, freeGifts, refreshTime, dic));
            
        }

        // The allowance is applied to the stock only while a friend's world is being visited.
        if (WorldManager.instance.IsFriendWorld)
        {
            CheckFreeGifts();    
        }      
	}

    private void ReadCurrentVisitedFriend()
    {
        currentFriendId = FriendData.instance.fbId; 
    }

    /// <summary>
    /// Uses the visited friend's fbId as the key. If that friend's refreshTime is earlier than now,
    /// the count resets to 5 and the next refresh is set to tomorrow. Otherwise the remaining count
    /// is kept. The result goes into Stock and the top panel is refreshed.
    /// </summary>
    private void CheckFreeGifts()
    {
        int freeGifts;
        int currentTime = fIdAndGiftData[FriendData.instance.fbId].refreshTime;
        if (currentTime < UnixTime.instance.GetNowTime())
        {
            freeGifts = freeGuestActionsADay;
            fIdAndGiftData[FriendData.instance.fbId].freeGifts = freeGuestActionsADay;
            fIdAndGiftData[FriendData.instance.fbId].refreshTime = UnixTime.instance.GetTommorowTime();

        }
        else
        {
            freeGifts = fIdAndGiftData[FriendData.instance.fbId].freeGifts;
        }
        Stock.instance.freeGuestAction = freeGifts;
        TopPanelBridge.UIPanel.Refresh();
    }
    /// <param name="fId">facebookID</param>
    /// <param name="fName">facebookName</param>
    public void AddFriend(string fId, string fName)
    {
        if (!this.fIdAndGiftData.ContainsKey(fId))
        {
            // A new friend starts with the full allowance and yesterday's refresh time, so the
            // first CheckFreeGifts resets the count and moves the refresh to tomorrow. An existing
            // id keeps its data.
            this.fIdAndGiftData.Add(fId, new FriendGiftData(fId, fName, freeGuestActionsADay, UnixTime.instance.GetYestardayTime(), new Dictionary<FriendGiftData.friendActions,int>{}));
        }
    }

    public void SaveFriendData()
    {
        if (this.fIdAndGiftData == null)
        {
            return;
        }

        // Copies the stock's remaining free guest actions into the visited friend's entry before
        // serializing, so the spent count persists.
        if (WorldManager.instance.IsFriendWorld && !string.IsNullOrEmpty(currentFriendId))
        {
            fIdAndGiftData[currentFriendId].freeGifts = Stock.instance.freeGuestAction;  
        }

        string jsonStr = JsonConvert.SerializeObject(this.fIdAndGiftData);
        PrefsManager.SetObj(PrefsTypes.friends, jsonStr);
    }

    
    public static Dictionary<string, InGameFriendData> GetFriendsData()
    {
        return instance.inGameFacebookFriends;
    }

    public static int GetFriendsCount()
    {
        return instance.inGameFacebookFriends.Count;
    }

	/// <summary>
	/// Lets other code raise ReadFriendServerData on this manager's subscribers.
	/// </summary>
	public static void OnReadFrienData () {
		if(instance.ReadFriendServerData != null){
			instance.ReadFriendServerData ();
		}
	}

	void OnDestroy()
	{
		FacebookManager.FriendsReadComplete -= ReadAppFriends;
	}
}
