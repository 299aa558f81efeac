/// <summary>
/// Categories of action, numbered explicitly; 9 is unused, so Bigsale is 10.
/// </summary>
public enum ActionType
{
    Promo = 0,
    Unique = 1,
    Premium = 2,
    Disposable = 3,
    VIP = 4,
    Unlimited = 5,
    Cross = 6,
    Structure = 7,
    ToReturn = 8,
    Bigsale = 10,
    Sales = 11,
    Bulks = 12
}
