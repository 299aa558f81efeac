using System.Linq;
using CalendarX;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class RewardsTests
{
    static int Now => (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // The calendar window of the SuperRating window: its eight day cells.
    static CalendarXWindowItem[] OpenCalendar()
    {
        var controller = GoalsSupport.Make<CalendarXWindowController>();
        var view = GoalsSupport.Field<CalendarXWindowView>(controller, "windowView");
        var cells = Enumerable.Range(0, CalendarXManager.GetCalendarSave.Days.Length)
            .Select(i => GoalsSupport.Make<CalendarXWindowItem>("Day" + i)).ToArray();
        GoalsSupport.SetField(view, "calendarItems", cells.Select(c => c.gameObject).ToArray());
        controller.OpenWindow(0, null);
        return cells;
    }

    static UIButton TakeButton(CalendarXWindowItem cell) => GoalsSupport.Field<UIButton>(cell, "takeButton");

    // Job 33: daily login calendar
    [Fact]
    public void CalendarGivesTodaysGiftOnce()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save());
        CalendarXManager.Initialization();
        var cells = OpenCalendar();

        GoalsSupport.Tap(TakeButton(cells[0]));
        GoalsSupport.Tap(TakeButton(cells[0]));

        Assert.Equal(550, Stock.instance.GetMaterialCount(2));
        Assert.True(CalendarXManager.GetCalendarSave.Days[0].taked);
        Assert.False(TakeButton(cells[0]).gameObject.activeSelf);
    }

    [Fact]
    public void CalendarCountsDaysFromItsStartAndStartsAgainAfterItsLastDay()
    {
        string days = "[" + string.Join(",", Enumerable.Range(0, 8).Select(i =>
            "{\"Index\":" + i + ",\"open\":false,\"taked\":false,\"rewardSid\":[2],\"rewardCount\":[10]}")) + "]";
        string Calendar(int age) => ",\"CalendarX\":{\"StartTime\":" + (Now - age) + ",\"Days\":" + days + "}";

        GoalsSupport.StartIsland(GoalsSupport.Save(more: Calendar(3 * 86400 + 60)));
        CalendarXManager.Initialization();
        var cells = OpenCalendar();
        Assert.True(TakeButton(cells[3]).enabled);
        Assert.False(TakeButton(cells[2]).gameObject.activeSelf);
        Assert.False(TakeButton(cells[4]).gameObject.activeSelf);

        GoalsSupport.StartIsland(GoalsSupport.Save(more: Calendar(8 * 86400)));
        CalendarXManager.Initialization();
        Assert.Equal(UnixTime.instance.GetTodayTime(), CalendarXManager.GetCalendarSave.StartTime);
        Assert.Equal(50, CalendarXManager.GetCalendarSave.Days[0].rewardCount[0]);
    }

    // The retention window as its prefab holds it: its day cells made from the item prefab.
    static void RetentionWindowPrefab()
    {
        var window = GoalsSupport.Make<RetentionWindow>(WindowUtility.retentionWindow);
        GoalsSupport.SetField(window, "retentionItemPrefab", GoalsSupport.Make<RetentionItem>().gameObject);
        var prefabs = Object.FindObjectOfType<WindowManager>().windowsPrefabs;
        window.transform.SetParent(prefabs[0].transform.parent);
        prefabs.RemoveAll(p => p.name == WindowUtility.retentionWindow);
        prefabs.Add(window.gameObject);
    }

    static string NoGems(int retention) => GoalsSupport.Save(stock: "{\"2\":500}", more: ",\"retention\":" + retention);

    // Job 36: return rewards track
    [Fact]
    public void RetentionStepIsTakenWhenItsWaitIsOverAndTheNextOneStartsCounting()
    {
        GoalsSupport.StartIsland(RetentionWindowPrefab, NoGems(0), "RetentionManager");
        PrefsManager.SetObj(PrefsTypes.RetentionTime, Now - 3610);
        GoalsSupport.UnitsLoaded();
        var retention = RetentionManager.instance;
        Assert.True(retention.GetTimeForNextRetentionItem < 0);

        var window = WindowManager.instance.GetWindow(WindowUtility.retentionWindow);
        window.OpenWindow(1, null);
        window.GetComponentsInChildren<RetentionItem>()[0].GetReward();
        GoalsSupport.Wait(3);

        Assert.Equal(550, Stock.instance.GetMaterialCount(2));
        Assert.Equal(1, retention.GetSaveData());
        Assert.InRange(retention.GetTimeForNextRetentionItem, 7195, 7198);
    }

    [Fact]
    public void RetentionWaitCountsFromTheLastStepAndTheTrackHidesOnceTheMainRewardIsOwned()
    {
        GoalsSupport.StartIsland(NoGems(1), "RetentionManager");
        PrefsManager.SetObj(PrefsTypes.RetentionTime, Now - 100);
        GoalsSupport.UnitsLoaded();
        Assert.InRange(RetentionManager.instance.GetTimeForNextRetentionItem, 7098, 7100);
        var button = GoalsSupport.Field<GameObject>(RetentionManager.instance, "retentionButton");
        Assert.True(button.activeSelf);

        GoalsSupport.StartIsland(NoGems(2), "RetentionManager");
        PrefsManager.SetObj(PrefsTypes.RetentionTime, Now - 100);
        GoalsSupport.UnitsLoaded();
        Assert.InRange(RetentionManager.instance.GetTimeForNextRetentionItem, 86298, 86300);

        GoalsSupport.StartIsland(GoalsSupport.Save(more: ",\"retention\":1"), "RetentionManager");
        GoalsSupport.UnitsLoaded();
        button = GoalsSupport.Field<GameObject>(RetentionManager.instance, "retentionButton");
        Assert.False(button.activeSelf);
    }

    // Job 37: admin gifts
    [Fact]
    public void AdminGiftFromTheServerSaveGoesToStockAndShowsItsWindow()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(level: 3), "SocialNetworking", "SaveManager", "SyncManager", "FacebookManager");
        var push = WebRequestPost.StartSocketWebRequest(new System.Collections.Generic.Dictionary<string, string>
        {
            { "ctr", "sync" }, { "act", "push" }, { "uID", SystemInfo.deviceUniqueIdentifier },
            { "data", "{\"user\":{\"adminGift\":[{\"2\":100},{\"3\":5}]}}" },
        });
        TestGame.RunUntil(() => push.finish);

        SocialNetworking.instance.LoadUserGiftsWebRequest();
        TestGame.RunUntil(() => GoalsSupport.Queued(WindowUtility.adminGiftWindow) != null, 300);

        Assert.Equal(600, Stock.instance.GetMaterialCount(2));
        Assert.Equal(25, Stock.instance.GetMaterialCount(3));
        var gift = (System.Collections.Generic.Dictionary<int, int>)GoalsSupport.Queued(WindowUtility.adminGiftWindow)["gift"];
        Assert.Equal(100, gift[2]);
    }

    // The old calendar window as its prefab holds it: a cell, a label and two marks for each of 31 days, a sprite background.
    static void CalendarWindowPrefab()
    {
        var window = GoalsSupport.Make<CalendarWindowView>(WindowUtility.calendarWindow);
        GameObject[] Days(string name) => Enumerable.Range(1, 31).Select(d => new GameObject(name + d)).ToArray();
        GoalsSupport.SetField(window, "dayItems", Days("Day"));
        GoalsSupport.SetField(window, "openedMarks", Days("Opened"));
        GoalsSupport.SetField(window, "todayMarks", Days("Today"));
        GoalsSupport.SetField(window, "dayLabels", Days("Label").Select(d => d.AddComponent<UILabel>()).ToArray());
        window.Background.AddComponent<UISprite>();
        var prefabs = Object.FindObjectOfType<WindowManager>().windowsPrefabs;
        window.transform.SetParent(prefabs[0].transform.parent);
        prefabs.RemoveAll(p => p.name == WindowUtility.calendarWindow);
        prefabs.Add(window.gameObject);
    }

    // Job 34: monthly gift calendar (old)
    [Fact]
    public void MonthlyCalendarOpensAtLevelSixGivesTodayFreeAndSellsOtherDays()
    {
        GoalsSupport.StartIsland(CalendarWindowPrefab, GoalsSupport.Save(level: 6), "CalendarWindowController", "EverydayBonusManager", "StatisticsCollector");
        GoalsSupport.Wait(0.2f);
        CalendarWindowController.instance.CheckCalendar(6);
        GoalsSupport.Wait(2.2f);
        Assert.NotNull(GoalsSupport.Queued(WindowUtility.calendarWindow));

        var view = WindowManager.instance.GetWindow<CalendarWindowView>(WindowUtility.calendarWindow);
        var now = UnixTime.instance.DateTimeFromUnixTime();
        var items = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(now.Month).Items;
        int Gift(int day, int sid) => items[day].ContainsKey(sid) ? items[day][sid] : 0;
        int other = now.Day == 1 ? 2 : 1;
        view.OnDayClick(view.itemTransform[now.Day - 1].gameObject);
        view.OnDayClick(view.itemTransform[now.Day - 1].gameObject);
        view.OnDayClick(view.itemTransform[other - 1].gameObject);

        Assert.Equal(500 + Gift(now.Day, 2) + Gift(other, 2), Stock.instance.GetMaterialCount(2));
        Assert.Equal(20 - 1 + Gift(now.Day, 3) + Gift(other, 3), Stock.instance.GetMaterialCount(3));
        Assert.Equal(2, CalendarWindowController.GetCalendarDataToSave()[now.Month].Count);
        Assert.Equal(UnixTime.instance.GetTommorowTime(), (int)PrefsManager.GetObj(PrefsTypes.TimeForCalendarShine));
    }
}
