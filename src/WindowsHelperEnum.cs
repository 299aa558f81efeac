/// <summary>
/// Window that a help hint opens besides leading to a unit; Null opens none.
/// </summary>
public enum WindowsHelperEnum
{
    Null,
    ShopWindow,
    Stock,
    BackPack,
    Collection,
    Map,
    Tradeshop,
    Toucans,
    LumiosHelp,
    GuestKickHelp
}
