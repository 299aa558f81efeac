namespace SuperBank
{
    /// <summary>
    /// Sections of the bank window; the value also keys the cache of opened sections.
    /// </summary>
    public enum BankTabsList
    {
        Shop,
        Bank,
        Energy,
        Special,
        GoldenDecor,
        CollectionWindow,
        CalendarXWindow,
        PrestigeWindow,
        AchievementWindow
    }
}
