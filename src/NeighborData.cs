/// <summary>
/// Read-only pair of a friend's id and in-game data, stored in the friends panel's list.
/// </summary>
public class NeighborData
{
	private string id;

	private InGameFriendData data;

	public NeighborData(string id, InGameFriendData data)
	{
		this.id = id;
		this.data = data;
	}

	public string Id
	{
		get
		{
			return id;
		}
	}

	public InGameFriendData Data
	{
		get
		{
			return data;
		}
	}
}
