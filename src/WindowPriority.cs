/// <summary>
/// Window queue priorities 0 to 4; Count, 5, is the number of levels.
/// </summary>
public enum WindowPriority
{
    EndOfQueue = 0,
    Low = 1,
    Normal = 2,
    High = 3,
    OverOtherWindows = 4,
    Count = 5
}
