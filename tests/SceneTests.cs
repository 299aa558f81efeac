using System.Linq;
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
