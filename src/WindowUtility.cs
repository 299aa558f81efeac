/// <summary>
/// Holds window names as public static string fields; SharpScroll's StockWindow property, for one,
/// passes stockWindow to WindowManager.GetWindow and casts the result. Most values match their
/// field name with the first letter capitalised, but not all. feedWorkerWindow holds
/// "WorkerFeedWindow", the same string as workerFeedWindow, and the two mapOfTreasures field names
/// spell Window differently from their values. The fields are not readonly, so any code can
/// reassign them at runtime.
/// </summary>
public  class WindowUtility {

	public static string adminGiftWindow = "AdminGiftWindow";
	public static string annuityWindow = "AnnuityWindow";
	public static string annuityHelpWindow = "AnnuityHelpWindow";
	public static string barterWindow = "BarterWindow";
	public static string calendarWindow = "CalendarWindow";
	public static string cheaterWindow = "CheaterWindow";
	public static string chooseLangWindow = "ChooseLangWindow";
	public static string confirmWindow = "ConfirmWindow";
	public static string constructWindow = "ConstructWindow";
	public static string choosePersonageWindow = "ChoosePersonageWindow";
	public static string emptyLoaderWindow = "EmptyLoaderWindow";
	public static string everydayBonusWindow = "EverydayBonusWindow";
	public static string feedWorkerWindow = "WorkerFeedWindow";
	public static string feedManageWindow = "FeedManageWindow";
	public static string friendsBonusWindow = "FriendsBonusWindow";
	public static string gameSyncWindow = "GameSyncWindow";
	public static string getGuestRewardWindow = "GetGuestRewardWindow";
	public static string guestActionRewardWindow = "GuestActionRewardWindow";
	public static string holdWindow = "HoldWindow";
	public static string shipReplaceWindow = "ShipReplaceWindow";
	public static string hutUpgradeWindow = "HutUpgradeWindow";
	public static string levelUpWindow = "LevelUpWindow";
	public static string loginNoticeWindow = "LoginNoticeWindow";
	public static string noInternetWindow = "NoInternetWindow";
	public static string openZoneWindow = "OpenZoneWindow";
	public static string productFieldWindow = "ProductFieldWindow";
	public static string productionWindow = "ProductionWindow";
	public static string promotionWindow = "PromotionWindow";
	public static string purchaseWindow = "PurchaseWindow";
	public static string pushSettingsWindow = "PushSettingsWindow";
	public static string questRewardWindow = "QuestRewardWindow";
	public static string questWindow = "QuestWindow";
	public static string questDialogWindow = "QuestDialogWindow";
	public static string quitWindow = "QuitWindow";
	public static string rateWindow = "RateWindow";
	public static string settingsWindow = "SettingsWindow";
	public static string simpleWindow = "SimpleWindow";
	public static string speedWindow = "SpeedWindow";
	public static string speedWindowField = "SpeedWindowField";
	public static string speedWindowAnimal = "SpeedWindowAnimal";
	public static string speedWindowExtended = "SpeedWindowExtended";
	public static string stockWindow = "StockWindow";
	public static string tipsWindow = "TipsWindow";
	public static string travelLoadWindow = "TravelLoadWindow";
	public static string travelWindow = "TravelWindow";
	public static string tutorialWindow = "TutorialWindow";
	public static string updateNewsWindow = "UpdateNewsWindow";
	public static string waitToLoadWindow = "WaitToLoadWindow";
	public static string warningDeleteWindow = "WarningDeleteWindow";
	public static string watchAddWindow = "WatchAddWindow";
	public static string workerFeedWindow = "WorkerFeedWindow";
	public static string ordersWindow = "OrdersWindow";
	public static string helpWindow = "HelpWindow";
	public static string helpInfoWindow = "HelpInfoWindow";
	public static string retentionWindow = "RetentionWindow";
	public static string singledecorRewardWindow = "SingledecorRewardWindow";
	public static string eventShopWindow = "EventShopWindow";
	public static string bFloorsWindow = "BFloorsWindow";
	public static string hFloorsWindow = "HFloorsWindow";
	public static string eventHelpWindow = "EventHelpWindow";
	public static string mapOfTreasures3RoutesWindwow = "MapOfTreasures3RoutesWindow";
	public static string mapOfTreasures6RoutesWindwow = "MapOfTreasures6RoutesWindow";
	public static string duckShooterMainWindow = "DuckShooterMainWindow";
	public static string duckShooterRewardWindow = "DuckShooterRewardWindow";
	public static string leaderboardWindow = "LeaderboardWindow";
	public static string pointsWindow = "PointsWindow";
	public static string materialsPriceWindow = "MaterialsPriceWindow";
	public static string fairWindow = "FairWindow";
	public static string fairSmileWindow = "FairSmileWindow";
	public static string fairHelpWindow = "FairHelpWindow";
	public static string cavesWindow = "CavesWindow";
	public static string notFindWindow = "NotFindWindow";
	public static string superBankWindow = "SuperBankWindow";
	public static string superRatingWindow = "SuperRatingWindow";
	public static string premiumSaleWindow = "PremiumSaleWindow";
	public static string promoWindow = "PromoWindow";
	public static string bigsaleWindow = "BigsaleWindow";
	public static string buildingSaleWindow = "BuildingSaleWindow";
	public static string miraWindow = "MiraWindow";
	public static string salesSetsWindow = "SalesSetsWindow";
	public static string crossSaleWindow = "CrossSaleWindow";
	public static string questSkipWindow = "QuestSkipWindow";
	public static string dailyQuestWindow = "DailyQuestWindow";
	public static string questWindowChapter = "QuestWindowChapter";
	public static string territoryHelpWindow = "TerritoryHelpWindow";
	public static string treasureFlightWindow = "TreasureFlightWindow";
	public static string valuablesShopWindow = "ValuablesShopWindow";
	public static string worldWindow = "WorldWindow";
	public static string shipWindow = "ShipWindow";
}
