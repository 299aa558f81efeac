/// <summary>
/// Leaderboards, Experience 0 to Orders 4, passed to IService.SetLeaderboardProgress.
/// </summary>
public enum LeaderboardType
{
    Experience = 0,
    Gold = 1,
    Fields = 2,
    Animals = 3,
    Orders = 4
}
