using System.Linq;
using System.Reflection;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

/// <summary>What the island and preloader scenes hold that the jobs read (the top panel, statistics).</summary>
public class SceneTests
{
    // Job 73: the preloader's statistics track the loaded bundles and the first run once, and a reload of the island adds none.
    [Fact]
    public void TheStartIsTrackedOnce()
    {
        AppsFlyer.TrackedEvents.Clear();
        EconomySupport.StartIsland();
        SystemSupport.ReloadIsland();
        Assert.Single(AppsFlyer.TrackedEvents, e => e.Key == "af_bundles_downloaded");
        Assert.Single(AppsFlyer.TrackedEvents, e => e.Key == "af_first_app_run");
    }

    // Job 73: the next start on a new day without a connection keeps the last day's unsent statistics.
    [Fact]
    public void AnEarlierDaysUnsentStatisticsAreKept()
    {
        EconomySupport.StartIsland();
        string kept = System.Environment.GetEnvironmentVariable("INTERNET_CHECK_HOST");
        try
        {
            System.Environment.SetEnvironmentVariable("INTERNET_CHECK_HOST", "no-such-host.invalid");
            PrefsManager.SetObj(PrefsTypes.StatisticsLog, "1577836800");
            PrefsManager.SetObj(PrefsTypes.CurStatLog, "{\"crafts\":{\"24\":{\"1\":3,\"count\":3}}}");
            // The next start's collector.
            Object.Destroy(Object.FindObjectOfType<StatisticsCollector>()?.gameObject);
            typeof(StatisticsCollector).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.NotNull(StatisticsCollector.instance);
            EconomySupport.Wait(1);

            StatisticsCollector.AddToCraftsStatistic(25, 2);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("INTERNET_CHECK_HOST", kept);
        }
        var crafts = (System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString()))["crafts"];
        Assert.Equal(new[] { "24", "25" }, crafts.Keys.OrderBy(k => k));
    }

    // A level-up brings the top panel's sales scroll up to date: an item for each running sale.
    [Fact]
    public void ALevelUpFillsTheSalesScroll()
    {
        EconomySupport.StartIsland();
        SystemSupport.CloseWindows();
        Stock.instance.Add(Stock.EXP, 65);
        EconomySupport.Wait(0.1f);
        var scroll = TopPanelBridge.UIPanel.GetSalesPresenter().SaleScrollItems;
        Assert.NotEmpty(scroll);
        Assert.All(scroll, item => Assert.NotNull(item));
    }

    // Jobs 48 and 58: the treasure island's top panel shows the running sales in its scroll, with no error at the start or on an update.
    [Fact]
    public void TheTreasureIslandsTopPanelShowsTheSales()
    {
        var errors = EconomySupport.Errors();
        SystemSupport.StartIsland(2, save => SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.LastSceneName, "692"));
        SystemSupport.WaitFor(() => ActionsFromServer.IsReady);
        EngineLoop.Step();
        Assert.Equal("692", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var scroll = TopPanelBridge.UIPanel.GetSalesPresenter().SaleScrollItems;
        Assert.NotEmpty(scroll);
        Assert.All(scroll, item => Assert.NotNull(item));
        Stock.instance.Add(Stock.EXP, 65);
        EconomySupport.Wait(0.1f);
        Assert.DoesNotContain(errors, e => e.Contains("Exception"));
    }
}
