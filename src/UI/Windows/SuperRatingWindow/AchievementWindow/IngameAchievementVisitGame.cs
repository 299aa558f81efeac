using SaveManagerNamespace;

namespace UI.Windows.SuperRatingWindow.AchievementWindow
{
    /// <summary>
    /// Counts consecutive daily visits: another day adds one, a gap resets the score to 1.
    /// </summary>
    public class IngameAchievementVisitGame : IGameAchievement
    {
        private const int SecondsInOneDay = 86400;
        
        public void Initialization()
        {
            int nowTime = UnixTime.instance.GetNowTime();
            var now = UnixTime.instance.DateTimeFromUnixTime(nowTime);
            int lastVisit = (int) PrefsManager.GetObj(PrefsTypes.LastVisitGame);
            var last = UnixTime.instance.DateTimeFromUnixTime(lastVisit);
            if (lastVisit == 0)
            {
                PrefsManager.SetObj(PrefsTypes.LastVisitGame, nowTime);
            }
            // Calendar-day difference between the two dates, across month and year changes too.
            int lifetimeInDaysGame = (now.Date - last.Date).Days;

            if (now.Month - last.Month != 0 || now.Year - last.Year != 0)
            {
                // Across a month or year boundary, a visit within 86400 seconds of the last one
                // counts as the next day. A longer gap keeps the calendar day difference.
                if (nowTime - lastVisit <= SecondsInOneDay)
                {
                    lifetimeInDaysGame = 1;
                }
            }
            
            switch (lifetimeInDaysGame)
            {
                case 0:
                    return;
                case 1:
                    IngameAchievementManager.SetIngameAchievementProgress("user", "login", isIncrement: true, count: lifetimeInDaysGame);
                    PrefsManager.SetObj(PrefsTypes.LastVisitGame, nowTime);
                    break;
                default:
                    // A gap of two or more days sets the score to the default count of 1, starting
                    // the streak over.
                    IngameAchievementManager.SetIngameAchievementProgress("user", "login", isIncrement: false);
                    PrefsManager.SetObj(PrefsTypes.LastVisitGame, nowTime);
                    break;
            }
        }
        
        public void SetAchievementProgress(string controller, string action, int count){}
    }
}
