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
        Assert.True(WorldManager.instance.IsTutorial);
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
}
