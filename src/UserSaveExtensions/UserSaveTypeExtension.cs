/*
 * Maps each UserSaveType to its key in the local JSON save and to its server name and path, and
 * marks which types sync with the server. Types not listed fall back to the enum member's own name
 * through string interpolation. GetServerPath builds on GetServerSaveName, except for Stock and
 * Quests, which get fixed paths.
 */
using SaveManagerNamespace;
using System;

namespace UserSaveExtensions
{
  public static class UserSaveTypeExtension
  {
    /// <summary>
    /// These strings must match the keys already in stored user saves; SceneGameData indexes
    /// userJsonFile with them. Most are camelCase, but ShowFbWind gives "showFBWind" and
    /// CurrentOrderData keeps its capital letters.
    /// </summary>
    public static String GetSaveName(this UserSaveType saveType)
    {
      string result;
      switch (saveType)
      {
        case UserSaveType.Shop:
          result = "shop";
          break;
        case UserSaveType.Stock:
          result = "stock";
          break;
        case UserSaveType.Actions:
          result = "newActions";
          break;
        case UserSaveType.Bigsale:
          result = "bigsale";
          break;
        case UserSaveType.Energy:
          result = "energy";
          break;
        case UserSaveType.IsTutorial:
          result = "isTutorial";
          break;
        case UserSaveType.CalendarGifts:
          result = "calendarGifts";
          break;
        case UserSaveType.CollectedReward:
          result = "collectedReward";
          break;
        case UserSaveType.OpenedChapter:
          result = "openedChapter";
          break;
        case UserSaveType.ShowRateWind:
          result = "showRateWind";
          break;
        case UserSaveType.ShowFbWind:
          result = "showFBWind";
          break;
        case UserSaveType.NewUpdateQuests:
          result = "newUpdateQuests";
          break;
        case UserSaveType.ShipHold:
          result = "shipHold";
          break;
        case UserSaveType.HoldLevel:
          result = "holdLevel";
          break;
        case UserSaveType.OpenZones:
          result = "openZones";
          break;
        case UserSaveType.Levels:
          result = "levels";
          break;
        case UserSaveType.Quests:
          result = "quests";
          break;
        case UserSaveType.HeroView:
          result = "heroView";
          break;
        case UserSaveType.Advertising:
          result = "advertising";
          break;
        case UserSaveType.CurrentOrderData:
          result = "CurrentOrderData";
          break;
        case UserSaveType.Retention:
          result = "retention";
          break;
        case UserSaveType.Leaderboards:
          result = "leaderboards";
          break;
        case UserSaveType.Achievements:
          result = "achievements";
          break;
        case UserSaveType.GameEventSave:
          result = "gameEventSave";
          break;
        case UserSaveType.Fair:
          result = "fair";
          break;
        default:
          // Gives the member name unchanged, capitals included, rather than a camelCase key.
          result = $"{saveType}";
          break;
      }
      return result;
    }

    /// <summary>
    /// Server names differ from the local keys for Levels ("level") and OpenZones ("worlds"). Every
    /// other type except ShipHold and HeroView falls back to its member name, so Shop gives "Shop"
    /// here but "shop" locally.
    /// </summary>
    public static string GetServerSaveName(this UserSaveType saveType)
    {
      switch (saveType)
      {
        case UserSaveType.Levels:
          return "level";
        case UserSaveType.OpenZones:
          return "worlds";
        case UserSaveType.ShipHold:
          return "shipHold";
        case UserSaveType.HeroView:
          return "heroView";
        default:
          return $"{saveType}";
      }
    }

    public static bool NeedSyncWithServer(this UserSaveType saveType)
    {
      // Only Stock and Quests return false.
      bool result = true;
      switch (saveType)
      {
        case UserSaveType.Stock:
          result = false;
          break;
        case UserSaveType.Quests:
          result = false;
          break;
      }
      return result;
    }

    public static String GetServerPath(this UserSaveType saveType)
    {
      // For example, Levels gives "data/json/user/level" and Shop gives "data/json/user/Shop"; the
      // switch below replaces the path for Stock and Quests.
      string result = "data/json/user/" + saveType.GetServerSaveName();
      switch (saveType)
      {
        case UserSaveType.Stock:
          result = "data/json/stock";
          break;
        case UserSaveType.Quests:
          result = "data/json/quest";
          break;
      }
      return result;
    }
  }
}
