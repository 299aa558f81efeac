using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs that the shipped data (src/Resources) holds up, from the program's start on it.</summary>
public class DataTests
{
    static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

    [Fact] // job 2
    public void TheShippedChickensLastCollectPaysItsTreasureAndRemovesIt()
    {
        // The shipped world's chicken has no feed left: its next collect is its last.
        EconomySupport.StartIsland();
        var chicken = EconomySupport.Unit<Animal>();
        int gems = Count(Stock.GEMS);

        chicken.Action("Feed");
        EconomySupport.Wait(61);
        chicken.Action("Gather");
        Assert.Equal(gems + 1, Count(Stock.GEMS));
        Assert.Null(UnitsManager.instance.FindBySid(62, false, false));
    }

    [Fact] // job 3
    public void AFruitTreesLastHarvestPaysItsTreasureAndRemovesIt()
    {
        EconomySupport.StartIsland(units: units => units["4"]["capacity"] = 1);
        var tree = EconomySupport.Unit<FoodPlant>();
        int gems = Count(Stock.GEMS);

        tree.Action("Feed");
        EconomySupport.Wait(121);
        tree.Action("Gather");
        Assert.Equal(gems + 1, Count(Stock.GEMS));
        Assert.Null(UnitsManager.instance.FindBySid(63, false, false));
    }

    [Fact] // job 5
    public void ARemovedRockComesBackOnTheShippedIsland()
    {
        EconomySupport.StartIsland();
        var rock = EconomySupport.Unit<Resource>();
        rock.MouseDown();
        while (!rock.Collect()) { }
        EconomySupport.Wait(3);

        // The spawner's ten-cell margin leaves the 20 x 20 map one cell, (10, 10).
        var rocks = UnitsManager.instance.FindAllBySid(64);
        Assert.Single(rocks);
        Assert.NotSame(rock, rocks[0]);
    }

    [Fact] // job 14
    public void ExperienceReachesTheLastLevelWithTheTradingPostsOrders()
    {
        EconomySupport.StartIsland();
        var post = EconomySupport.Unit<Trade>();

        // Each gain raises one level: the trading post adds an order a level (src/Trade.cs).
        for (int level = 2; level <= 10; level++)
            Stock.instance.Add(Stock.EXP, GameData.GetModel<GameDataModel.LevelsDataModels>().GetLevel(level).Experience - Count(Stock.EXP));
        Assert.Equal(10, User.instance.userLevel);
        Assert.Equal(9, GoalsSupport.Field<OrdersModel>(post, "Model").OrderItemsVOs.Count);
        Stock.instance.Add(20, 1);
    }

    [Fact] // job 15
    public void TheEnergySectionsDataListsThePack()
    {
        EconomySupport.StartIsland();
        // SectionEnergy lists the visible energy items of view "energy".
        var energy = GameData.GetModel<GameDataModel.EnergyDataModel>().GetAllEnergyData();
        Assert.Contains(68, energy.Keys.Where(sid => energy[sid].View == "energy" && energy[sid].Visible));
    }

    [Fact] // job 28
    public void AFirstStartRunsTheTutorialToItsEndAndTheNextStartIsPastIt()
    {
        TestGame.Reset();
        TestGame.StartIsland();
        GoalsSupport.UnitsLoaded();
        Assert.True(UserController.instance.isTutorial);
        // The player picks a hero where the scene asks for one; the tutorial's cut scene follows.
        SystemSupport.WaitFor(() => QuestManager.instance.IsComplete(3) || WindowManager.instance.IsWindowOpen(WindowUtility.choosePersonageWindow));
        if (!QuestManager.instance.IsComplete(3))
            SystemSupport.Press(SystemSupport.Opened<ChoosePersonageWindow>(WindowUtility.choosePersonageWindow), "MaleButton");
        SystemSupport.WaitFor(() => QuestManager.instance.IsComplete(3));
        Assert.Equal(WorldState.MAIN_WORLD, WorldManager.instance.worldState);
        Assert.False((bool)SystemSupport.SavedUser()["isTutorial"]);

        // Quitting saves; the next start loads the island past the tutorial, with no cut scene.
        SaveManager.instance.SaveGame();
        TestGame.StartIsland();
        EconomySupport.Wait(5);
        Assert.Equal(WorldState.MAIN_WORLD, WorldManager.instance.worldState);
        Assert.Null(CutSceneNew.CurrentScene);
    }

    [Fact] // the unit kinds that island 692 holds
    public void EachUnitKindStandsOnTheIslandAndReactsToAClick()
    {
        StartOn("692");
        EconomySupport.Wait(3);
        Unit Of(int sid) => UnitsManager.instance.FindBySid(sid, false, false);
        Assert.All(new[] { 72, 73, 77, 81, 82, 69, 98, 765, 766, 999 }, sid => Assert.NotNull(Of(sid)));
        int coins = Count(Stock.COINS), gems = Count(Stock.GEMS);

        // The goat's first cycle is over (saved long ago), the chest is full, and the spawner flies lanterns.
        Of(72).Clicked();
        Of(98).Clicked();
        Object.FindObjectOfType<Lantern>().Clicked();
        Assert.Equal(coins + 20, Count(Stock.COINS));
        Assert.Equal(gems + 1, Count(Stock.GEMS));

        // The others ask for their window on the click or, for those that pass it on, when the camera has panned to them.
        Assert.Equal("ShipWindow", Requested(Of(765).Clicked));
        // The daily quests' sender asks for no window while no stage runs (too few missions fit this player's level).
        Assert.Null(Requested(Of(999).Clicked));
        Assert.Equal("PromotionWindow", Requested(Of(766).OpenWindow));
        Assert.Equal("ConstructWindow", Requested(Of(73).OpenWindow));
        Assert.Equal("ConstructWindow", Requested(Of(77).OpenWindow));
        Assert.Equal("SimpleWindow", Requested(Of(69).OpenWindow));
        // A cinema passes the click on; it offers a video only when an ad is ready, and the ads stand-in has none.
        bool passed = false;
        Of(81).ClickEvent += (sender, e) => passed = true;
        Of(81).Clicked();
        Assert.True(passed);
        Assert.Null(Requested(Of(82).OpenWindow));
    }

    // The program's start for a player past the tutorial whose last island was the given one, to its units' load.
    static void StartOn(string island, System.Action<LitJson.JsonData> edit = null)
    {
        TestGame.Reset();
        var save = LitJson.JsonMapper.ToObject(((TextAsset)Resources.Load("DefaultSaveData/Save", typeof(TextAsset))).text);
        save["isTutorial"] = false;
        save["heroView"] = 11;
        edit?.Invoke(save);
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.User, save.ToJson());
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.LastSceneName, island);
        TestGame.StartIsland();
        GoalsSupport.UnitsLoaded();
    }

    // The window that the call asks the window manager for (it logs each request, held by the scene or not).
    static string Requested(System.Action call)
    {
        string name = null;
        System.Action<LogType, string> onLog = (type, text) =>
        {
            var m = System.Text.RegularExpressions.Regex.Match(text, @"\[WindowManager\]\s+(\w+) \w+");
            if (m.Success && name == null)
                name = m.Groups[1].Value;
        };
        Debug.Logged += onLog;
        try
        {
            call();
        }
        finally
        {
            Debug.Logged -= onLog;
        }
        return name;
    }
}
