/// <summary>
/// Account ban states, from NO_BAN at 0 through SAVE_REPAIR at 4.
/// </summary>
public enum BanType
{
    NO_BAN = 0,
    TIME_REWIND_BAN = 1,
    PAYMENTS_CRACK_BAN = 2,
    REPAIR_BAN = 3,
    SAVE_REPAIR = 4
}
