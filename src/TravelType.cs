/// <summary>
/// Travel destination: the player's own island or a friend's island.
/// </summary>
public enum TravelType
{
    ToOwnIsland,
    ToFriendIsland
}
