/// <summary>
/// Shop categories numbered 0 to 19; Invisible is 0, so an unset ShopItemType value reads as
/// Invisible. Explicit values keep each number fixed if members are reordered.
/// </summary>
public enum ShopItemType
{
    Invisible		 = 0,
    Materials        = 1,
    FruitPlants      = 2,
    Decor            = 3,
    Production       = 4,
    Characters       = 5,
    Instruments      = 6,
    Important        = 7,
    Golden           = 8,
    Fantasy          = 9,
    Dreams           = 10,
    Zones            = 11,
    Profit           = 12,
    Resources        = 13,
    Building         = 14,
    Animals          = 15,
    Shop             = 16,
    Furniture        = 17,
    Making           = 18,
    Singledecor      = 19
}
