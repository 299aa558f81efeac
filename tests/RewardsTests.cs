/*
 * Drives reward features through started games and checks stock counts and saved state: the login
 * calendar, the return track, gifts set by the server admin, and the monthly calendar that follows
 * a level-up. Most tests edit the save through the edit callback before the start, let the start
 * settle, then press buttons and compare stock counts by material number. Times written into saves
 * are back-dated from the current Unix time, so a wait is either already over or still running.
 */
using System.Linq;
using CalendarX;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class RewardsTests
{
    /// <summary>
    /// Current Unix seconds; a saved time is set to Now minus an age so the test chooses how long
    /// ago it was.
    /// </summary>
    static int Now => (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // The calendar section of the SuperRating window, from the top panel's calendar entry: its day cells.
    static CalendarXWindowItem[] OpenCalendar()
    {
        GoalsSupport.Settle();
        SystemSupport.PressPanel("openCalendar");
        return SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superRatingWindow).GetComponentsInChildren<CalendarXWindowItem>();
    }

    static UIButton TakeButton(CalendarXWindowItem cell) => GoalsSupport.Field<UIButton>(cell, "takeButton");

    // Job 33: daily login calendar
    [Fact]
    public void CalendarGivesTodaysGiftOnce()
    {
        SystemSupport.StartIsland();
        var cells = OpenCalendar();

        // The second tap on the same cell must pay nothing more: one gift, the day marked taken
        // and its button hidden.
        GoalsSupport.Tap(TakeButton(cells[0]));
        GoalsSupport.Tap(TakeButton(cells[0]));

        Assert.Equal(550, Stock.instance.GetMaterialCount(2));
        Assert.True(CalendarXManager.GetCalendarSave.Days[0].taked);
        Assert.False(TakeButton(cells[0]).gameObject.activeSelf);
    }

    [Fact]
    public void CalendarCountsDaysFromItsStartAndStartsAgainAfterItsLastDay()
    {
        // Eight day entries, each paying 10 of material 2, none opened or taken.
        string days = "[" + string.Join(",", Enumerable.Range(0, 8).Select(i =>
            "{\"Index\":" + i + ",\"open\":false,\"taked\":false,\"rewardSid\":[2],\"rewardCount\":[10]}")) + "]";
        JsonData Calendar(int age) => JsonMapper.ToObject("{\"StartTime\":" + (Now - age) + ",\"Days\":" + days + "}");

        // Started 3 days and 60 seconds ago, so day index 3 is today: its button is on, while the
        // buttons of days 2 and 4 are hidden.
        SystemSupport.StartIsland(edit: save => save["CalendarX"] = Calendar(3 * 86400 + 60));
        var cells = OpenCalendar();
        Assert.True(TakeButton(cells[3]).enabled);
        Assert.False(TakeButton(cells[2]).gameObject.activeSelf);
        Assert.False(TakeButton(cells[4]).gameObject.activeSelf);

        // Started 8 days ago, past the last of the eight days, so the calendar starts again from
        // today and its first day pays 50 instead of the saved 10.
        SystemSupport.StartIsland(edit: save => save["CalendarX"] = Calendar(8 * 86400));
        Assert.Equal(UnixTime.instance.GetTodayTime(), CalendarXManager.GetCalendarSave.StartTime);
        Assert.Equal(50, CalendarXManager.GetCalendarSave.Days[0].rewardCount[0]);
    }

    // A player at the given step of the track, the last one taken 'ago' seconds back.
    static void StartRetention(int step, int ago)
    {
        // The edit runs on the save before the game starts, so the game loads this step and this
        // time.
        SystemSupport.StartIsland(edit: save =>
        {
            save["retention"] = step;
            PrefsManager.SetObj(PrefsTypes.RetentionTime, Now - ago);
        });
        GoalsSupport.Settle();
    }

    static RetentionWindow OpenRetention()
    {
        SystemSupport.PressPanel("openRetention");
        return SystemSupport.Opened<RetentionWindow>(WindowUtility.retentionWindow);
    }

    // Job 36: return rewards track (its main reward, flowers 65, is something a new player lacks)
    [Fact]
    public void RetentionStepIsTakenWhenItsWaitIsOverAndTheNextOneStartsCounting()
    {
        // Step 0 was taken just over an hour ago, so its wait is already over and reads negative.
        StartRetention(0, 3610);
        var retention = RetentionManager.instance;
        Assert.True(retention.GetTimeForNextRetentionItem < 0);

        var window = OpenRetention();
        // Step 1 of the track: its first step's button, and no main reward yet.
        Assert.False(window.transform.Find("retentionButton").gameObject.activeSelf);
        SystemSupport.Press(window.GetComponentsInChildren<RetentionItem>()[0], "Button");
        EconomySupport.Wait(3);

        Assert.Equal(550, Stock.instance.GetMaterialCount(2));
        Assert.Equal(1, retention.GetSaveData());
        // Taking step 1 restarts the count at about 7200 seconds, less the 3 seconds waited.
        Assert.InRange(retention.GetTimeForNextRetentionItem, 7195, 7198);
    }

    [Fact]
    public void TheTracksMainRewardComesAfterItsLastStepsWaitAndThenTheTrackHides()
    {
        // At step 2, with a day and 10 seconds gone, the last step's wait is over and the main
        // reward button shows.
        StartRetention(2, 86400 + 10);
        Assert.True(GoalsSupport.Field<GameObject>(RetentionManager.instance, "retentionButton").activeSelf);

        SystemSupport.Press(OpenRetention(), "retentionButton");

        Assert.Equal(1, Stock.instance.GetMaterialCount(65));
        Assert.False(GoalsSupport.Field<GameObject>(RetentionManager.instance, "retentionButton").activeSelf);
    }

    [Fact]
    public void RetentionWaitCountsFromTheLastStepAndTheTrackHidesOnceTheMainRewardIsOwned()
    {
        StartRetention(1, 100);
        // Step 1 was taken 100 seconds ago: 7200 − 100 = 7100 seconds left, with 10 seconds of
        // slack for the start.
        Assert.InRange(RetentionManager.instance.GetTimeForNextRetentionItem, 7090, 7100);
        Assert.True(GoalsSupport.Field<GameObject>(RetentionManager.instance, "retentionButton").activeSelf);

        StartRetention(2, 100);
        // Step 2 waits a day: 86400 − 100 = 86300 seconds.
        Assert.InRange(RetentionManager.instance.GetTimeForNextRetentionItem, 86290, 86300);

        // Owning one of material 65 hides the track even at step 1.
        SystemSupport.StartIsland(edit: save => { save["retention"] = 1; save["stock"]["65"] = 1; });
        GoalsSupport.UnitsLoaded();
        Assert.False(GoalsSupport.Field<GameObject>(RetentionManager.instance, "retentionButton").activeSelf);
    }

    // Job 37: admin gifts: a gift set on the server before the start is given on the start-up pop, once.
    [Fact]
    public void AdminGiftSetBeforeTheStartIsGivenOnce()
    {
        // The edit runs before the start, so the gift of 100 of material 2 and 5 of material 3 is
        // already on the server when the game checks.
        SystemSupport.StartIsland(level: 3, edit: save => SystemSupport.Admin("act", "setgift", "uID", SystemInfo.deviceUniqueIdentifier, "gift", "{\"2\":100,\"3\":5}"));
        // Material 3 reaching 25 (20 + 5) shows the gift was paid, and material 2 then stands at
        // 500 + 100.
        SystemSupport.WaitFor(() => Stock.instance.GetMaterialCount(3) == 25);
        Assert.Equal(600, Stock.instance.GetMaterialCount(2));
        WindowManager.instance.ClearQueue(); // the player closes the windows the start showed
        var window = SystemSupport.Opened<AdminGiftWindow>(WindowUtility.adminGiftWindow);
        Assert.Equal(2, window.grid.transform.childCount);
        SystemSupport.Press(window, "TakeButton"); // the gift, already in the stock, flies out of the window
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.adminGiftWindow));
        Assert.Contains(Object.FindObjectsOfType<BonusItemResource>(), b => b.sid == 2);

        // A second start must find the gift already given: counts unchanged and no gift window
        // queued.
        TestGame.Reset(nextStart: true);
        TestGame.StartIsland();
        // Reads the private static adminGiftChecked flag through reflection so the counts are
        // compared only after the check has run.
        SystemSupport.WaitFor(() => (bool)typeof(SocialNetworking).GetField("adminGiftChecked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        WindowManager.instance.ClearQueue();
        EconomySupport.Wait(2f);
        Assert.Equal(25, Stock.instance.GetMaterialCount(3));
        Assert.Equal(600, Stock.instance.GetMaterialCount(2));
        Assert.False(WindowManager.instance.IsWindowInQueue(WindowUtility.adminGiftWindow));
    }

    // Job 34: monthly gift calendar (old)
    [Fact]
    public void MonthlyCalendarOpensAtLevelSixGivesTodayFreeAndSellsOtherDays()
    {
        SystemSupport.StartIsland(level: 5);
        GoalsSupport.Settle();
        Stock.instance.Add(1, 300); // the experience of level 6
        Assert.Equal(6, User.instance.userLevel);
        int coins = Stock.instance.GetMaterialCount(2), gems = Stock.instance.GetMaterialCount(3);
        var levelUp = SystemSupport.Opened<LevelUpWindow>(WindowUtility.levelUpWindow);
        EconomySupport.Wait(2); // its buttons take hold once its intro has played
        SystemSupport.Press(levelUp, "closeBttn"); // the calendar waits behind it

        var view = SystemSupport.Opened<CalendarWindowView>(WindowUtility.calendarWindow);
        var now = UnixTime.instance.DateTimeFromUnixTime();
        var items = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(now.Month).Items;
        // Count of a material in a day's gift, or 0 when the day gives none of it.
        int Gift(int day, int sid) => items[day].ContainsKey(sid) ? items[day][sid] : 0;
        // A day other than today: day 1, or day 2 when today is the 1st.
        int other = now.Day == 1 ? 2 : 1;
        // Today is pressed twice but pays once; the other day then costs one gem, as the gems
        // check shows.
        SystemSupport.Press(view, "Days/Day" + now.Day);
        SystemSupport.Press(view, "Days/Day" + now.Day);
        SystemSupport.Press(view, "Days/Day" + other);

        Assert.Equal(coins + Gift(now.Day, 2) + Gift(other, 2), Stock.instance.GetMaterialCount(2));
        Assert.Equal(gems - 1 + Gift(now.Day, 3) + Gift(other, 3), Stock.instance.GetMaterialCount(3));
        Assert.Equal(2, CalendarWindowController.GetCalendarDataToSave()[now.Month].Count);
        Assert.Equal(UnixTime.instance.GetTommorowTime(), (int)PrefsManager.GetObj(PrefsTypes.TimeForCalendarShine));

        // Without gems another day is neither opened nor given.
        Stock.instance.Take(3, Stock.instance.GetMaterialCount(3));
        coins = Stock.instance.GetMaterialCount(2);
        // A day not yet opened: day 3, or day 4 when today is the 3rd, and either way it differs
        // from the other day, which is 1 or 2.
        SystemSupport.Press(view, "Days/Day" + (now.Day == 3 ? 4 : 3));
        Assert.Equal(coins, Stock.instance.GetMaterialCount(2));
        Assert.Equal(2, CalendarWindowController.GetCalendarDataToSave()[now.Month].Count);
    }
}
