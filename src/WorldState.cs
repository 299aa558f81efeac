/// <summary>
/// World the game is showing; value 3 is unused.
/// </summary>
public enum WorldState
{
    MAIN_WORLD      = 0,
    FRIEND_WORLD    = 1,
    TUTORIAL        = 2,
    TREASURE_WORLD  = 4,
    EXPEDITION_WORLD = 5
}
