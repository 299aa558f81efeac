using System.Collections.Generic;
using LitJson;

/// <summary>
/// Holds the friend whose island is being visited, kept as one lazily created shared instance.
/// </summary>
public class FriendData
{
	private FriendData ()
	{
	}

	private static FriendData _instance;


	public static FriendData instance {
		get {
			return _instance ?? (_instance = new FriendData ());
		}
	}

	public string fbId;

	public string userId;

	public string photoLink;

	public string name;

	private JsonData friendData;

	public void SetFriendData (string friendData, Dictionary<string, InGameFriendData> neighbors)
	{
		// Only the parsed JSON is stored; the neighbors argument is not used here.
		this.friendData = JsonMapper.ToObject (friendData);

	}



	public JsonData GetFriendData ()
	{
		return friendData;
	}

	public void ClearFriendData ()
	{
		fbId = null;
		userId = null;
		friendData = null;
		name = null;
	}

	/// <summary>
	/// Check if friend has fb id or user id.
	/// This means that we entered another user`s island
	/// </summary>
	/// <returns></returns>
	public bool IsFriendIsland ()
	{
		return fbId != null || userId != null;
	}
}
