/// <summary>
/// Teach phase flag: TEACH is 0, so it is the default.
/// </summary>
public enum TeachPhase
{
    TEACH,
    NOT_TEACH
}
