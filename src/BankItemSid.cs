/// <summary>
/// Item sids for bank packs: coin packs take 278 to 283 and diamond packs 284 to 289,
/// consecutively.
/// </summary>
public enum BankItemSid
{
    HandfulOfCoins = 278,
    ChaliceOfCoins = 279,
    PurseOfCoins = 280,
    BagOfCoins = 281,
    SackOfCoins = 282,
    PotOfCoins = 283,
    HandfulOfDiamonds = 284,
    ChaliceOfDiamonds = 285,
    PurseOfDiamonds = 286,
    BagOfDiamonds = 287,
    SackOfDiamonds = 288,
    PotOfDiamonds = 289
}
