/// <summary>
/// Windows and panels a panel button can open, numbered 1 to 19 with no 0 member, so a default
/// value matches none of them.
/// </summary>
public enum OpenWindowFromPanel
{
    OpenShop = 1,
    OpenCloseSettingsWindow = 2,
    OpenStock = 3,
    OpenMap = 4,
    OpenCalendar = 5,
    OpenCollectionWindow = 6,
    OpenBankCoins = 7,
    OpenBankGems = 8,
    OpenWorkerPurchase = 9,
    OpenCookiesPurchase = 10,
    OpenEnergyPurchase = 11,
    SwitchFriendPanel = 12,
    OpenQuest = 13,
    OpenRetention = 14,
    OpenEventShop = 15,
    OpenEventWindow = 16,
    OpenMiniGameWindow = 17,
    OpenGameRatingWindow = 18,
    OpenPrestigeWindow = 19
}
