namespace IAPSystem
{
    /// <summary>
    /// An in-app item whose "extra" amount is added while the bonus level is on.
    /// </summary>
    public interface IIapBonus
    {
        bool IsBonusLvlNow();
    }
}
