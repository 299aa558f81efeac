namespace UserSaveExtensions
{
  /// <summary>
  /// One slot of the user save each; SaveManager writes every member under its GetSaveName key.
  /// </summary>
  public enum UserSaveType
  {
    Shop,
    Stock,
    Actions,
    Bigsale,
    Energy,
    IsTutorial,
    CalendarGifts,
    CollectedReward,
    OpenedChapter,
    ShowRateWind,
    ShowFbWind,
    NewUpdateQuests,
    ShipHold,
    HoldLevel,
    OpenZones,
    Levels,
    Quests,
    HeroView,
    Advertising,
    CurrentOrderData,
    Retention,
    Leaderboards,
    Achievements,
    GameEventSave,
    MiniGameSave,
    GameRatingSave,
    Fair,
    CalendarX,
    IngameAchievement
  }
}
