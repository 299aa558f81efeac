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
}
