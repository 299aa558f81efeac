/// <summary>
/// Kinds of player achievement, valued 0 through 19; IService takes one to read or advance that
/// achievement's progress.
/// </summary>
public enum AchievementType
{
    Orders = 0,
    ProductPickaxes = 1,
    Fields = 2,
    Decor = 3,
    Gold = 4,
    PlayGameOne = 5,
    PlayGameTwo = 6,
    PlayGameThree = 7,
    Calendar = 8,
    FeedWorkers = 9,
    OpenWorld = 10,
    FeedPlants = 11,
    Resource = 12,
    Collection = 13,
    Owls = 14,
    GuestAction = 15,
    SpeedUp = 16,
    HutLevel = 17,
    CleanAllResource = 18,
    Experience = 19
}
