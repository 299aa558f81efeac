/// <summary>
/// Kinds of ad action, numbered 0 to 2: default, speed-up, reward.
/// </summary>
public enum AdsActionType
{
    Default,
    SpeedUp,
    Reward
}
