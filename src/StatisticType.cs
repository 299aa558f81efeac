/// <summary>
/// Statistic categories, from none at 0 through unityads at 7.
/// </summary>
public enum StatisticType
{
    none,
    total,
    actions,
    objects,
    fb,
    session,
    crafts,
    unityads
}
