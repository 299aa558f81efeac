namespace UI.Windows.SuperRatingWindow.AchievementWindow
{
    /// <summary>
    /// A tracker that feeds one in-game achievement from game events once it is initialized.
    /// </summary>
    public interface IGameAchievement
    {
        void Initialization();

        void SetAchievementProgress(string controller, string action, int count);
    }
}
