/// <summary>
/// Notification event kinds, stored as a short, from None at 0 to TakeReward at 9.
/// </summary>
public enum NotificationEventType : short
{
    None = 0,
    Test = 1,
    EnergyRestored = 2,
    ProductionComplete = 3,
    AnnuityReward = 4,
    NewEvent = 5,
    NewMiniGame = 6,
    EventMessage = 7,
    ComeBack = 8,
    TakeReward = 9
}
