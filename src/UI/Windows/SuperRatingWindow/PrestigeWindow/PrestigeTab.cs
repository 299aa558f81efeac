namespace UI.Windows.SuperRatingWindow.PrestigeWindow
{
    /// <summary>
    /// Tabs of the prestige window in the order they are created; the value is the tab index.
    /// </summary>
    public enum PrestigeTab
    {
        CommonTop,
        FriendTop
    }
}
