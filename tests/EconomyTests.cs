using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The island economy (JOBS.md §2 A): units on the started island, the stock, the timers.</summary>
public class EconomyTests
{
    static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

    [Fact] // job 1
    public void PlantGrowAndHarvestAField()
    {
        EconomySupport.StartIsland(save => save["stock"]["3"] = 5);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var field = EconomySupport.Unit<FieldTile>();
        int coins = Count(Stock.COINS), wheat = Count(20);

        // A tap picks the empty field and the end of the camera's pan opens its window (the engine
        // stand-in's physics hits nothing yet, so the test makes that call).
        RaycastThrow.Instance.pickedUnit = field.gameObject;
        field.OpenWindow();
        var window = SystemSupport.Opened<ProductFieldWindow>(WindowUtility.productFieldWindow);
        var seeds = window.prodItems.Single(row => row.sid == 60);
        Assert.Equal("Wheat seeds", seeds.titleLabel.text);
        Assert.Equal("5", seeds.priceLabel.text);
        // A short press on the seeds' row gives the planting hand, which passes over the field.
        seeds.SendMessage("OnPress", true);
        seeds.SendMessage("OnPress", false);
        Assert.False(window.gameObject.activeSelf);
        Hand.instance.SendMessage("OnTriggerEnter", field.GetComponent<Collider>());
        Assert.Equal(Unit.UnitState.Product, field.unitState);
        Assert.Equal(coins - 5, Count(Stock.COINS));

        // The growing field's window buys fertiliser (ten for five gems) and hands it over.
        field.Clicked();
        var speed = SystemSupport.Opened<SpeedWindowField>(WindowUtility.speedWindowField);
        SystemSupport.Press(speed, "buyButton");
        Assert.Equal(10, Count(Stock.MANURE));
        Assert.Equal(0, Count(Stock.GEMS));
        SystemSupport.Press(speed, "fertilizeButton");
        Hand.instance.SendMessage("OnTriggerEnter", field.GetComponent<Collider>());
        Assert.Equal(Unit.UnitState.NeedCollect, field.unitState);
        Assert.Equal(9, Count(Stock.MANURE));

        // The ripe field gives the harvest hand, which the player presses and drags over it.
        field.Clicked();
        Hand.instance.MouseDown();
        Hand.instance.SendMessage("OnTriggerEnter", field.GetComponent<Collider>());
        Hand.instance.MouseUp();
        Assert.Equal(wheat + 2, Count(20));
        Assert.Equal(Unit.UnitState.None, field.unitState);
        Assert.Empty(errors);
    }

    [Fact] // job 2
    public void FeedAnAnimalSpeedItUpAndCollectItsProduce()
    {
        // A chicken with three feeds left (the shipped world gives it none), and no wheat.
        EconomySupport.StartIsland(save => { save["stock"]["3"] = 1; save["stock"]["20"] = 0; }, units => units["3"]["capacity"] = 3);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var chicken = EconomySupport.Unit<Animal>();
        int eggs = Count(21);

        // A tap on the hungry chicken gives the feeding hand, which passes over it: with no wheat, the wheat pack is
        // offered (five for two gems); with one gem its buy button opens the bank and takes nothing.
        void Feed()
        {
            chicken.Clicked();
            Hand.instance.SendMessage("OnTriggerEnter", chicken.GetComponent<Collider>());
            Hand.instance.MouseUp();
        }
        Feed();
        var pack = SystemSupport.Opened<PurchaseWindow>(WindowUtility.purchaseWindow).grid.GetComponentInChildren<PurchaseItem>();
        Assert.Equal(("2", "+5"), (pack.priceLabel.text, pack.countLabel.text));
        SystemSupport.Press(pack, "buyButton");
        SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow);
        Assert.Equal((1, 0), (Count(Stock.GEMS), Count(20)));
        SystemSupport.CloseWindows();
        Stock.instance.Add(Stock.GEMS, 2);
        Feed();
        var purchase = SystemSupport.Opened<PurchaseWindow>(WindowUtility.purchaseWindow);
        SystemSupport.Press(purchase.grid.GetComponentInChildren<PurchaseItem>(), "buyButton");
        Assert.Equal((1, 5), (Count(Stock.GEMS), Count(20)));
        SystemSupport.Press(purchase, "CloseButton");
        Feed();
        Assert.Equal(Unit.UnitState.Product, chicken.unitState);
        Assert.Equal(4, Count(20));

        // The eating chicken's window (after the camera's pan) speeds it up for a gem.
        RaycastThrow.Instance.pickedUnit = chicken.gameObject;
        chicken.OpenWindow();
        var window = SystemSupport.Opened<SpeedWindowAnimal>(WindowUtility.speedWindowAnimal);
        Assert.Equal("1", window.speedPrice.text);
        SystemSupport.Press(window, "clickButton");
        EconomySupport.Wait(1);
        Assert.Equal(0, Count(Stock.GEMS));
        Assert.Equal(Unit.UnitState.NeedCollect, chicken.unitState);
        Assert.False(window.gameObject.activeSelf);

        chicken.Clicked();
        Hand.instance.MouseDown();
        Hand.instance.SendMessage("OnTriggerEnter", chicken.GetComponent<Collider>());
        Hand.instance.MouseUp();
        // The produce of the level and the level's treasure (t_egg): one egg each.
        Assert.Equal(eggs + 2, Count(21));
        Assert.Equal(2, chicken.capacity);
        Assert.Empty(errors);
    }

    [Fact] // job 3
    public void WaterAFruitTreeSpeedItUpAndHarvestIt()
    {
        EconomySupport.StartIsland(save => save["stock"]["3"] = 1);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var tree = EconomySupport.Unit<FoodPlant>();
        int water = Count(Stock.WATER), apples = Count(22);

        RaycastThrow.Instance.pickedUnit = tree.gameObject;
        tree.Clicked();
        Hand.instance.SendMessage("OnTriggerEnter", tree.GetComponent<Collider>());
        Assert.Equal(Unit.UnitState.Product, tree.unitState);
        Assert.Equal(water - 1, Count(Stock.WATER));

        // The growing tree's window: no ad is ready, so its button stays hidden; the premium speed-up takes a gem.
        tree.OpenWindow();
        var window = SystemSupport.Opened<SpeedWindowExtended>(WindowUtility.speedWindowExtended);
        Assert.False(window.adButton.activeSelf);
        SystemSupport.Press(window, "clickButton");
        EconomySupport.Wait(1);
        Assert.Equal(0, Count(Stock.GEMS));
        Assert.Equal(Unit.UnitState.NeedCollect, tree.unitState);

        tree.Clicked();
        Hand.instance.MouseDown();
        Hand.instance.SendMessage("OnTriggerEnter", tree.GetComponent<Collider>());
        Hand.instance.MouseUp();
        Assert.Equal(apples + 2, Count(22));
        Assert.Equal(4, tree.capacity);
        Assert.Empty(errors);
    }

    [Fact] // job 4
    public void KickAResourceUntilItIsGoneForItsLoot()
    {
        EconomySupport.StartIsland();
        var rock = EconomySupport.Unit<Resource>();
        int energy = Count(Stock.ENERGY), stone = Count(23), coins = Count(Stock.COINS);

        rock.MouseDown();
        Assert.False(rock.Collect());
        Assert.Equal(stone + 1, Count(23));
        Assert.Equal(energy - 1, Count(Stock.ENERGY));
        Assert.Equal(2, rock.capacity);

        Assert.False(rock.Collect());
        // The last kick removes the rock and gives its remove treasure (the spawner puts another in its place).
        Assert.True(rock.Collect());
        Assert.Equal(stone + 3, Count(23));
        Assert.Equal(coins + 5, Count(Stock.COINS));
        Assert.DoesNotContain(rock, UnitsManager.instance.FindAllBySid(64));
    }

    [Fact] // job 5
    public void SpawnerPutsARockBackWhenTheLastIsGone()
    {
        // The spawner of sid 64 keeps one rock on island 150 (no two alike), placed at cell (10, 10):
        // the one cell its ten-cell margin leaves on a 20 x 20 map, so the hut beside it is moved away.
        EconomySupport.StartIsland(units: units => units["7"]["z"] = 14);
        var rock = EconomySupport.Unit<Resource>();
        EconomySupport.Wait(3);
        Assert.Single(UnitsManager.instance.FindAllBySid(64));
        rock.MouseDown();
        while (!rock.Collect()) { }
        EconomySupport.Wait(3);

        var rocks = UnitsManager.instance.FindAllBySid(64);
        Assert.Single(rocks);
        Assert.Equal(new Vector2(10, 10), rocks[0].replace.positionInGrid);
        Assert.NotSame(rock, rocks[0]);
    }

    [Fact] // job 5
    public void ASpawnStillSearchingForACellCountsTowardsItsSpawnersCap()
    {
        // One unit at most of sids 64 and 65: the hut holds the spawner's one cell, (10, 10), so the
        // first spawn goes on searching frame after frame.
        EconomySupport.StartIsland();
        var spawner = new SpawnerBase(new List<int> { 64, 65 }, false, 1, 1, new List<string> { "150" }, null, false, 0, 0);
        for (int i = 0; i < 20; i++)
            SpawnManager.instance.TrySpawnUnit(spawner);

        Assert.Single(GoalsSupport.Field<List<int>>(SpawnManager.instance, "trySpawnSids"), spawner.IsContainsUnit);
    }

    [Fact] // job 6
    public void CraftInABuildingAndCollectTheGoods()
    {
        EconomySupport.StartIsland(save => { save["stock"]["3"] = 1; save["stock"]["20"] = 6; });
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var bakery = EconomySupport.Unit<Building>();
        int bread = Count(24);

        // The bakery's window (after the camera's pan) lists recipe 1; its panel crafts it from three wheat.
        RaycastThrow.Instance.pickedUnit = bakery.gameObject;
        bakery.OpenWindow();
        var window = SystemSupport.Opened<ProductionWindow>(WindowUtility.productionWindow);
        EconomySupport.Wait(0.1f);
        SystemSupport.Press(window.prodItems.Single(row => row.GetFid() == 1), "button");
        Assert.Equal("6/3", window.recipePanel.grid.GetComponentInChildren<RecipeItem>().haveNeedCountLabel.text);
        SystemSupport.Press(window.recipePanel, "craftButton");
        Assert.Equal(3, Count(20));
        Assert.Equal(Unit.UnitState.Product, bakery.unitState);
        // A gem speeds it up and the bread is taken.
        SystemSupport.Press(window, "speedUpButton");
        EconomySupport.Wait(1);
        Assert.Equal(0, Count(Stock.GEMS));
        Assert.Equal(bread + 1, Count(24));
        Assert.Equal(Unit.UnitState.None, bakery.unitState);

        // Crafted again, it waits its 60 s (of game time), and a tap on the bakery collects.
        EngineLoop.RealTime = false;
        SystemSupport.Press(window.prodItems.Single(row => row.GetFid() == 1), "button");
        SystemSupport.Press(window.recipePanel, "craftButton");
        // The wheat row follows the stock that the craft took: the three now missing are offered.
        var wheat = window.recipePanel.grid.GetComponentInChildren<RecipeItem>();
        Assert.Equal(("0/3", true), (wheat.haveNeedCountLabel.text, wheat.buyButton.activeSelf));
        EconomySupport.Wait(30);
        Assert.Equal(Unit.UnitState.Product, bakery.unitState);
        EconomySupport.Wait(31);
        Assert.Equal(Unit.UnitState.NeedCollect, bakery.unitState);
        SystemSupport.Press(window, "CloseButton");
        bakery.Clicked();
        Assert.Equal(bread + 2, Count(24));
        Assert.Equal(0, bakery.formulaId.Count);

        // In its last 30 s a craft speeds up for free; closing the window during that animation takes no gems.
        Stock.instance.Add(20, 3);
        Stock.instance.Add(Stock.GEMS, 2);
        RaycastThrow.Instance.pickedUnit = bakery.gameObject;
        bakery.OpenWindow();
        window = SystemSupport.Opened<ProductionWindow>(WindowUtility.productionWindow);
        SystemSupport.Press(window.prodItems.Single(row => row.GetFid() == 1), "button");
        SystemSupport.Press(window.recipePanel, "craftButton");
        EconomySupport.Wait(31);
        SystemSupport.Press(window, "SpeedUp30SecButton");
        SystemSupport.Press(window, "CloseButton");
        Assert.Equal(2, Count(Stock.GEMS));
        Assert.Equal(bread + 3, Count(24));
        Assert.Empty(errors);
    }

    [Fact] // job 6
    public void AQueueFinishedWhileAwayIsPaidInFullAndItsLastCraftGoesOn()
    {
        // Three breads queued 150 s ago: two were done while away, the third has about 30 s left.
        int queued = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 150;
        EconomySupport.StartIsland(null, units => { units["6"]["formulaId"] = LitJson.JsonMapper.ToObject("[\"1\", \"1\", \"1\"]"); units["6"]["crafted"] = queued; });
        SystemSupport.CloseWindows();
        var bakery = EconomySupport.Unit<Building>();
        int bread = Count(24);
        EngineLoop.RealTime = false;
        EconomySupport.Wait(3);
        EconomySupport.Touch(EconomySupport.OnScreen(bakery));
        Assert.Equal(bread + 2, Count(24));
        Assert.Equal(Unit.UnitState.Product, bakery.unitState);
        EconomySupport.Wait(35);
        EconomySupport.Touch(EconomySupport.OnScreen(bakery));
        Assert.Equal(bread + 3, Count(24));
        Assert.Equal(0, bakery.formulaId.Count);
    }

    [Fact] // job 7
    public void ConstructABuildingStageAndCollectItsReward()
    {
        // The bakery not built yet (level 0): its one stage takes 2 of material 23 and 60 s, and gives 10 experience.
        EconomySupport.StartIsland(save => save["stock"]["23"] = 1, units => units["6"]["level"] = 0);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var bakery = EconomySupport.Unit<Building>();
        int exp = Count(Stock.EXP), gems = Count(Stock.GEMS);

        // A tap picks the bakery, and the end of the camera's pan (ProdwindowShift.finish) opens its window;
        // the engine stand-in's physics hits nothing, so the test makes that call.
        RaycastThrow.Instance.pickedUnit = bakery.gameObject;
        bakery.OpenWindow();
        var window = SystemSupport.Opened<SingleWindow>(WindowUtility.constructWindow);
        // The missing one is bought on the row at its price of three gems; the button starts the stage.
        var row = window.grid.GetComponentInChildren<ConstructionItem>();
        Assert.Equal(("1/2", "3"), (row.haveNeedCountLabel.text, row.buyPriceLabel.text));
        SystemSupport.Press(row, "buyButton");
        Assert.Equal((gems - 3, "2/2"), (Count(Stock.GEMS), row.haveNeedCountLabel.text));
        SystemSupport.Press(window, "upgradeButton");
        Assert.Equal(0, Count(23));
        Assert.Equal(Unit.UnitState.Upgrade, bakery.unitState);
        EngineLoop.RealTime = false;
        EconomySupport.Wait(61);
        Assert.Equal(Unit.UnitState.NeedCollect, bakery.unitState);

        bakery.Clicked();
        Assert.Equal(1, bakery.unitLevel);
        Assert.Equal(exp + 10, Count(Stock.EXP));
        Assert.Equal(Unit.UnitState.None, bakery.unitState);
        Assert.Empty(errors);
    }

    [Fact] // job 8
    public void SpeedUpABuildingsStageWithGemsButNotWithAnAd()
    {
        // The bakery not built yet; its stage is started in its construct window.
        EconomySupport.StartIsland(save => { save["stock"]["3"] = 1; save["stock"]["23"] = 2; }, units => units["6"]["level"] = 0);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var bakery = EconomySupport.Unit<Building>();
        RaycastThrow.Instance.pickedUnit = bakery.gameObject;
        bakery.OpenWindow();
        SystemSupport.Press(SystemSupport.Opened<SingleWindow>(WindowUtility.constructWindow), "upgradeButton");
        Assert.Equal(Unit.UnitState.Upgrade, bakery.unitState);

        // Its window: no ad is ready, so the ad's speed-up gives nothing; a gem ends the stage.
        EconomySupport.Wait(1);
        bakery.OpenWindow();
        var window = SystemSupport.Opened<SpeedWindow>(WindowUtility.speedWindow);
        SystemSupport.Press(window, "adButton");
        Assert.Equal(Unit.UnitState.Upgrade, bakery.unitState);
        Assert.Equal("1", window.speedPrice.text);
        SystemSupport.Press(window, "clickButton");
        Assert.Equal(0, Count(Stock.GEMS));
        Assert.Equal(Unit.UnitState.NeedCollect, bakery.unitState);
        Assert.Empty(errors);
    }

    [Fact] // job 9
    public void BuildTheHutFeedItsWorkerAndImproveItForTheNext()
    {
        // The hut's one construction stage done and waiting to be collected.
        EconomySupport.StartIsland(save => { save["stock"]["6"] = 2; save["stock"]["312"] = 1; },
            units => { units["7"]["level"] = 0; units["7"]["formulaId"] = LitJson.JsonMapper.ToObject("[\"0\"]"); });
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var hut = EconomySupport.Unit<Hut>();
        Assert.Equal(Unit.UnitState.NeedCollect, hut.unitState);
        int exp = Count(Stock.EXP);

        // Built, the hut's first improvement hires its first worker, who is hungry.
        hut.Clicked();
        EconomySupport.Wait(0.5f);
        Assert.True(hut.IsBuilded);
        Assert.Equal(exp + 5, Count(Stock.EXP));
        Assert.Equal(1, hut.Stage);
        var worker = Workers.WorkersController.instance.GetAllWorkers().Single();
        Assert.Equal(Workers.WorkerStatus.Hungry, worker.Status);

        // The hut's window lists the worker with a feed button (one food for ten minutes) and an empty row.
        hut.OpenWindow();
        var window = SystemSupport.Opened<WorkerFeed.WorkerFeedWindow>(WindowUtility.workerFeedWindow);
        SystemSupport.Press(window.GetComponentInChildren<WorkerFeed.WorkerFeedItem>(), "feedButton");
        Assert.Equal(1, Count(Stock.WorkersEnergy));
        Assert.Equal(Workers.WorkerStatus.Ready, worker.Status);
        Assert.InRange(worker.SatietyTimeLeft, 599, 600);

        // The empty row's improvement takes a wineskin and hires the next worker.
        SystemSupport.Press(window.GetComponentInChildren<WorkerFeed.EmptyWorkerItem>(), "upgradeButton");
        SystemSupport.Press(SystemSupport.Opened<HutUpgradeWindow>(WindowUtility.hutUpgradeWindow), "improveButton");
        EconomySupport.Wait(0.5f);
        Assert.Equal(2, hut.Stage);
        Assert.Equal(0, Count(312));
        Assert.Equal(2, Workers.WorkersController.instance.GetAllWorkers().Count);
        Assert.Equal(2, window.GetComponentsInChildren<WorkerFeed.WorkerFeedItem>().Length);
        SystemSupport.Press(window, "CloseButton");

        // The top panel's workers entry offers a worker for gems.
        SystemSupport.PressPanel("openWorkerPurchase");
        var purchase = SystemSupport.Opened<PurchaseWindow>(WindowUtility.purchaseWindow);
        Assert.Equal("5", purchase.grid.GetComponentInChildren<PurchaseItem>().priceLabel.text);
        Assert.Empty(errors);
    }

    [Fact] // job 10
    public void CollectCoinsFromAGoldenTreeAndSpeedUpItsNextCycle()
    {
        EconomySupport.StartIsland(save => save["stock"]["3"] = 2, units => EconomySupport.Put(units, 20, 71, 12, 3));
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var golden = EconomySupport.Unit<Golden>();
        // Saved long ago: the first cycle is over on the next tick.
        EconomySupport.Wait(2);
        Assert.Equal(Unit.UnitState.NeedCollect, golden.unitState);
        int coins = Count(Stock.COINS);

        golden.Clicked();
        Assert.Equal(coins + 10, Count(Stock.COINS));
        Assert.Equal(4, golden.capacity);
        Assert.Equal(Unit.UnitState.Product, golden.unitState);
        Assert.InRange(golden.crafted - UnixTime.instance.GetNowTime(), 3599, 3600);

        // Its window (after the camera's pan): a gem ends the hour's cycle.
        RaycastThrow.Instance.pickedUnit = golden.gameObject;
        golden.OpenWindow();
        var window = SystemSupport.Opened<SpeedWindowExtended>(WindowUtility.speedWindowExtended);
        Assert.Equal("1", window.speedPrice.text);
        SystemSupport.Press(window, "clickButton");
        EconomySupport.Wait(1);
        Assert.Equal(1, Count(Stock.GEMS));
        Assert.Equal(Unit.UnitState.NeedCollect, golden.unitState);
        Assert.Empty(errors);
    }

    [Fact] // job 10
    public void AGoldenTreePaysOnlyAsOftenAsItsCapacity()
    {
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 71, 12, 3); units["20"]["capacity"] = 1; });
        SystemSupport.CloseWindows();
        EconomySupport.Wait(2);
        int coins = Count(Stock.COINS);
        EconomySupport.Unit<Golden>().Clicked();
        Assert.Equal(coins + 10, Count(Stock.COINS));

        // Spent, it stays spent after a restart, and its next cycle pays nothing.
        SaveManager.instance.SaveGame();
        SystemSupport.ReloadIsland();
        EngineLoop.RealTime = false;
        EconomySupport.Wait(3601);
        EconomySupport.Unit<Golden>().Clicked();
        Assert.Equal(coins + 10, Count(Stock.COINS));
    }

    [Fact] // job 11
    public void FeedAnInvaderThroughItsStagesForTreasure()
    {
        EconomySupport.StartIsland(save => { save["stock"]["21"] = 1; save["stock"]["22"] = 0; },
            units => EconomySupport.Put(units, 20, 78, 12, 3));
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var bear = EconomySupport.Unit<Invader>();
        int coins = Count(Stock.COINS), gems = Count(Stock.GEMS);

        // Stage 1 eats an egg from the feeding hand for t_coins.
        bear.Clicked();
        Hand.instance.SendMessage("OnTriggerEnter", bear.GetComponent<Collider>());
        Assert.Equal(1, bear.unitLevel);
        Assert.Equal(0, Count(21));
        Assert.Equal(coins + 10, Count(Stock.COINS));
        // Stage 2 wants an apple, which is missing: the purchase window offers it.
        Hand.instance.MouseUp();
        bear.Clicked();
        Hand.instance.SendMessage("OnTriggerEnter", bear.GetComponent<Collider>());
        Assert.Equal(1, bear.unitLevel);
        Assert.Equal("item_22", (string)GoalsSupport.Queued(WindowUtility.purchaseWindow)["view"]);
        SystemSupport.Press(SystemSupport.Opened<PurchaseWindow>(WindowUtility.purchaseWindow), "CloseButton");

        // With an apple it eats for t_gems and leaves.
        Stock.instance.Add(22, 1);
        bear.Clicked();
        Hand.instance.SendMessage("OnTriggerEnter", bear.GetComponent<Collider>());
        Assert.Equal(0, Count(22));
        Assert.Equal(gems + 1, Count(Stock.GEMS));
        Assert.Null(UnitsManager.instance.FindBySid(78, false, false));
        Assert.Empty(errors);
    }

    [Fact] // job 12
    public void SellGoodsAndPlaceAStoredBuildingFromTheWarehouse()
    {
        EconomySupport.StartIsland(save => save["stock"]["65"] = 1);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        int wheat = Count(20), coins = Count(Stock.COINS);

        SystemSupport.PressPanel("openStock");
        var window = SystemSupport.Opened<StockWindow>(WindowUtility.stockWindow);
        EconomySupport.Wait(0.2f);
        StockItem Row(int sid) => window.GetComponentsInChildren<StockItem>().FirstOrDefault(row => row.ItemData?.ItemSid == sid);
        // The material type's button lists wheat, sold for its cost of one coin apiece, but not the flowers; its empty slots have no counter.
        SystemSupport.Press(window.GetComponentsInChildren<StockChooseItemTypeBtn>().Single(b => b.StockItemType == GameDataType.FoodPlants));
        Assert.Null(Row(65));
        var empty = window.GetComponentsInChildren<StockItem>().First(row => row.ItemData == null);
        Assert.False(empty.PlusBtn.gameObject.activeInHierarchy || empty.MinusBtn.gameObject.activeInHierarchy);
        Assert.Equal("1", Row(20).PriceCountLabel.text);
        // Its counter goes up twice and down once, so two are sold.
        SystemSupport.Press(Row(20), "SoldObject/PlusBtn");
        SystemSupport.Press(Row(20), "SoldObject/PlusBtn");
        SystemSupport.Press(Row(20), "SoldObject/MinusBtn");
        Assert.Equal("2", Row(20).CountSoldLabel.text);
        Assert.Equal("2", Row(20).PriceCountLabel.text);
        SystemSupport.Press(Row(20), "Button");
        Assert.Equal(wheat - 2, Count(20));
        Assert.Equal(coins + 2, Count(Stock.COINS));
        Assert.Equal("x" + (wheat - 2), Row(20).CountInStock.text);

        // The stored flowers are placed on the island from the list of all.
        SystemSupport.Press(window.GetComponentsInChildren<StockChooseItemTypeBtn>().Single(b => b.StockItemType == GameDataType.All));
        Assert.Empty(errors);
        SystemSupport.Press(Row(65), "Button");
        EconomySupport.Wait(0.1f);
        var placed = RaycastThrow.Instance.activeUnitForReplace.GetComponent<Replace>();
        placed.SetToPosition(new Vector2(12, 3));
        placed.CheckPlace();
        ConfirmReplacePanel.Instance.GetComponentsInChildren<ConfirmReplace>(true).Single(b => b.name == "ConfirmButton").MouseUp();
        Assert.Single(UnitsManager.instance.FindAllBySid(65));
        Assert.Equal(0, Count(65));
    }

    [Fact] // job 13
    public void UnloadTheShipHoldIntoTheStockAndLoadItUpToTheBackpacksLimit()
    {
        SystemSupport.StartIsland(edit: save =>
        {
            save["shipHold"]["20"] = 3;
            SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.LastSceneName, "692");
        });
        GoalsSupport.Settle();
        var errors = EconomySupport.Errors();
        Assert.Equal(3, SceneGameData.instance.shipSidAndCount.GetDictionary()[20]);
        Assert.Equal(3, Stock.instance.backPackValue);
        Stock.instance.Add(20, 60);
        int wheat = Count(20);

        // A tap on the tent opens the ship window; the hold lists its wheat.
        EconomySupport.Touch(EconomySupport.OnScreen(UnitsManager.instance.FindBySid(765)));
        var ship = SystemSupport.Opened<ShipWindow>(WindowUtility.shipWindow);
        EconomySupport.Wait(0.1f);
        void Drag(ShipItem row, GameObject onto)
        {
            row.GetComponent<ShipDragDropItem>().StartDragging();
            row.GetComponent<ShipDragDropItem>().StopDragging(onto);
        }
        ShipItem Row(GameObject container) => container.GetComponentsInChildren<ShipItem>().FirstOrDefault(row => row.sid == 20);
        Assert.Equal("3", Row(ship.shipDropContainer).countLabel.text);
        // Dragged onto the stock, the wheat asks how much to move: two of three.
        Drag(Row(ship.shipDropContainer), ship.stockDropContainer);
        var move = SystemSupport.Opened<ShipReplaceWindow>(WindowUtility.shipReplaceWindow);
        SystemSupport.Press(move, "Plus1");
        Assert.Equal("2", move.itemReplaceLabel.text);
        SystemSupport.Press(move, "replaceButton");
        Assert.Equal(wheat + 2, Count(20));
        Assert.Equal(1, SceneGameData.instance.shipSidAndCount.GetDictionary()[20]);
        Assert.Equal(1, Stock.instance.backPackValue);

        // Back from the stock into the hold, no more than the backpack holds.
        EconomySupport.Wait(0.1f);
        Drag(Row(ship.stockDropContainer), ship.shipDropContainer);
        move = SystemSupport.Opened<ShipReplaceWindow>(WindowUtility.shipReplaceWindow);
        for (int i = 0; i < 6; i++)
            SystemSupport.Press(move, "Plus10");
        Assert.Equal((Stock.instance.backPackLimit - 1).ToString(), move.itemReplaceLabel.text);
        SystemSupport.Press(move, "replaceButton");
        Assert.Equal(Stock.instance.backPackLimit, Stock.instance.backPackValue);
        Assert.Equal(wheat + 3 - Stock.instance.backPackLimit, Count(20));
        Assert.Empty(errors);
    }

    [Fact] // job 14
    public void ExperienceRaisesTheLevelWithItsBonusesAndEnergy()
    {
        EconomySupport.StartIsland(save => save["stock"]["4"] = 5);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        int coins = Count(Stock.COINS), gems = Count(Stock.GEMS);
        int raised = 0;
        User.UserLvlUp += level => raised = level;

        // Level 2 needs 20 experience and level 3 60: one gain of 65 passes both.
        Stock.instance.Add(Stock.EXP, 65);
        Assert.Equal(3, User.instance.userLevel);
        Assert.Equal(3, raised);
        Assert.Equal(120, User.instance.needExp);
        Assert.Equal(coins + 10 + 20, Count(Stock.COINS));
        Assert.Equal(gems + 2, Count(Stock.GEMS));
        // Each level's window shows its bonuses; a second later energy is filled to the new limit.
        var window = SystemSupport.Opened<LevelUpWindow>(WindowUtility.levelUpWindow);
        EngineLoop.RealTime = false;
        EconomySupport.Wait(2);
        string[] Bonuses() => GoalsSupport.Field<GameObject>(window, "rewardGrid").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
        Assert.Equal(new[] { "x10", "x1" }, Bonuses());
        Assert.Equal(23, Count(Stock.ENERGY));
        SystemSupport.Press(window, "closeBttn");
        EconomySupport.Wait(2);
        Assert.Equal(new[] { "x20", "x1" }, Bonuses());
        SystemSupport.Press(window, "closeBttn");
        Assert.False(WindowManager.instance.IsWindowInQueue(WindowUtility.levelUpWindow));
        // The top panel's sales scroll logs its own missing row as the level changes.
        Assert.Empty(errors.Where(e => !e.Contains("SalesPresenter")));
    }

    [Fact] // job 15
    public void EnergyComesBackWhileAwayUpToTheLimit()
    {
        // Saved three minutes and five seconds ago with 10 energy: one unit a minute comes back.
        int saved = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 185;
        EconomySupport.StartIsland(save => { save["stock"]["4"] = 10; save["energy"] = saved; });
        Assert.Equal(13, Count(Stock.ENERGY));
        Assert.InRange(EnergyManager.instance.leftTime, 40, 55);

        // Away for hours: filled to the level's limit (21), no further.
        EconomySupport.StartIsland(save => { save["stock"]["4"] = 10; save["energy"] = saved - 3600; });
        Assert.Equal(21, Count(Stock.ENERGY));
        Assert.Equal(0, EnergyManager.instance.leftTime);
    }

    [Fact] // job 15
    public void BuyEnergyInTheBanksEnergySection()
    {
        // Past the level of the start's gem sale, which opens the bank's other section.
        EconomySupport.StartIsland(save => { save["stock"]["3"] = 3; save["levels"] = 6; });
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        SystemSupport.PressPanel("openEnergyPurchase");
        var bank = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow);
        var tabs = bank.GetComponentsInChildren<SuperBank.SuperBankTab>(true);
        Assert.Equal(new[] { "Energy" }, tabs.Where(t => GoalsSupport.Field<GameObject>(t, "activeSkin").activeSelf).Select(t => t.tabId.ToString()));
        var section = bank.GetComponentInChildren<SectionEnergy>();
        // The tab's button shows the section kept from the first open.
        SystemSupport.Press(tabs.Single(t => t.tabId == SuperBank.BankTabsList.Energy));
        Assert.Same(section, bank.GetComponentInChildren<SectionEnergy>());
        int energy = Count(Stock.ENERGY);

        // Energy pack 68: 10 energy for 2 gems; with one gem left nothing is bought.
        Assert.Equal("2", section.items[0].priceLabel.text);
        SystemSupport.Press(section.items[0], "buyButton");
        Assert.Equal(1, Count(Stock.GEMS));
        Assert.Equal(energy + 10, Count(Stock.ENERGY));
        Assert.Empty(errors);
        // Short of gems: nothing is bought (the bank turns to its gem section).
        SystemSupport.Press(section.items[0], "buyButton");
        Assert.Equal(energy + 10, Count(Stock.ENERGY));
        Assert.Equal(1, Count(Stock.GEMS));
        Assert.NotNull(bank.GetComponentInChildren<BankWindow>());
        Assert.Null(bank.GetComponentInChildren<SectionEnergy>());
        // The shop's tab shows the shop.
        SystemSupport.Press(tabs.Single(t => t.tabId == SuperBank.BankTabsList.Shop));
        Assert.NotNull(bank.GetComponentInChildren<ShopWindow>());
        Assert.Null(bank.GetComponentInChildren<BankWindow>());
    }

    [Fact] // job 16
    public void BuyWhatIsMissingOnTheSpot()
    {
        EconomySupport.StartIsland(save => save["stock"]["23"] = 0);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        int gems = Count(Stock.GEMS);

        // An expedition's price in materials (the travel window queues it): two missing stone blocks are
        // bought at their price of three, paid in gems, and handed over.
        int paid = 0;
        MaterialsPriceWindow.MaterialsTakenEvent += sid => paid = sid;
        WindowManager.instance.AddWindowToQueue(WindowUtility.materialsPriceWindow, WindowPriority.OverOtherWindows,
            new Hashtable { { "sid", 420 }, { "materials", new Dictionary<int, int> { { 23, 2 } } } });
        var prices = SystemSupport.Opened<MaterialsPriceWindow>(WindowUtility.materialsPriceWindow);
        SystemSupport.Press(prices, "NextButton");
        Assert.Equal(0, paid);
        SystemSupport.Press(prices.grid.GetComponentInChildren<MaterialsPriceItem>(), "buyButton");
        Assert.Equal(gems - 6, Count(Stock.GEMS));
        SystemSupport.Press(prices, "NextButton");
        Assert.Equal((420, 0), (paid, Count(23)));

        // A price above a thousand asks first.
        bool confirmed = false;
        WindowManager.instance.helper.OpenConfirmWindow(3, 1500, () => confirmed = true);
        SystemSupport.Press(SystemSupport.Opened<ConfirmWindow>(WindowUtility.confirmWindow), "ConfirmButton");
        Assert.True(confirmed);

        // Four gems for a shortfall of six: nothing is given and the bank opens.
        Stock.instance.Take(Stock.GEMS, Count(Stock.GEMS) - 4);
        WindowManager.instance.AddWindowToQueue(WindowUtility.materialsPriceWindow, WindowPriority.OverOtherWindows,
            new Hashtable { { "sid", 420 }, { "materials", new Dictionary<int, int> { { 23, 2 } } } });
        prices = SystemSupport.Opened<MaterialsPriceWindow>(WindowUtility.materialsPriceWindow);
        SystemSupport.Press(prices.grid.GetComponentInChildren<MaterialsPriceItem>(), "buyButton");
        Assert.Equal((4, 0), (Count(Stock.GEMS), Count(23)));
        Assert.True(SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow).gameObject.activeInHierarchy);
        Assert.Empty(errors);
    }

    // The rules the jobs rest on.

    [Fact]
    public void StockTakesAllOrNothingAndKeepsItsCountsEncoded()
    {
        EconomySupport.StartIsland();
        int wheat = Count(20);

        Assert.False(Stock.instance.Take(20, wheat + 1));
        Assert.False(Stock.instance.TakeAll(new Dictionary<int, int> { { 20, 1 }, { 21, 99 } }));
        Assert.Equal(wheat, Count(20));
        Assert.True(Stock.instance.TakeAll(new Dictionary<int, int> { { 20, wheat } }));
        // An emptied material leaves the stock; a currency counts as held even at 0.
        Assert.False(Stock.instance.GetStock().ContainsKey(20));
        Assert.False(Stock.instance.CheckMaterial(20, 0));
        Assert.True(Stock.instance.CheckMaterial(Stock.EXP, 0));

        Stock.instance.SetStockValue(21, -5);
        Assert.Equal(0, Count(21));
        Assert.True(Stock.instance.AddAll(new Dictionary<int, int> { { 21, 4 }, { 22, 2 } }));
        // In memory every count is XORed with the session's key; the save holds plain counts.
        Assert.NotEqual(4, Stock.instance.GetStock(true)[21]);
        Assert.Equal(4, ((Dictionary<int, int>)Stock.instance.GetSaveData())[21]);
    }

    [Fact]
    public void ATreasureIslandKeepsItsGoodsApartButSharesCurrencies()
    {
        EconomySupport.StartIsland();
        int wheat = Count(20), coins = Count(Stock.COINS);

        WorldManager.instance.worldState = WorldState.TREASURE_WORLD;
        Assert.Equal(0, Count(20));
        Stock.instance.Add(20, 3);
        Stock.instance.Add(Stock.COINS, 7);
        Assert.Equal(3, Count(20));
        WorldManager.instance.worldState = WorldState.MAIN_WORLD;
        Assert.Equal(wheat, Count(20));
        Assert.Equal(coins + 7, Count(Stock.COINS));
    }

    [Fact]
    public void TreasuresRollTheirTablesAndAddUp()
    {
        EconomySupport.StartIsland();
        var bonus = new Dictionary<int, int>();

        // The kick table of a rock, then its remove table, into one bonus.
        var kick = Treasures.instance.Generate("resource_rock", false, ref bonus);
        Assert.Single(kick);
        Treasures.instance.Generate("resource_rock", false, ref bonus, Treasures.TreasureType.RESOURCE_REMOVE);
        Treasures.instance.Generate("resource_rock", false, ref bonus);
        Assert.Equal(new Dictionary<int, int> { { 23, 2 }, { Stock.COINS, 5 } }, bonus);

        // A guest on a friend's island gets the guest table.
        bonus.Clear();
        WorldManager.instance.worldState = WorldState.FRIEND_WORLD;
        Treasures.instance.Generate("t_egg", true, ref bonus);
        WorldManager.instance.worldState = WorldState.MAIN_WORLD;
        Assert.Equal(new Dictionary<int, int> { { Stock.COINS, 5 } }, bonus);

        Assert.Throws<KeyNotFoundException>(() => Treasures.instance.Generate("no_such_treasure", false, ref bonus));
    }

    [Fact]
    public void AFieldNeedsEnergyAndItsSeedPrice()
    {
        EconomySupport.StartIsland(save => { save["stock"]["4"] = 0; save["stock"]["2"] = 4; save["stock"]["22"] = 0; });
        var field = EconomySupport.Unit<FieldTile>();

        field.Action("60");
        Assert.Equal(Unit.UnitState.None, field.unitState);
        Stock.instance.Add(Stock.ENERGY, 1);
        // Four coins for a five-coin seed.
        field.Action("60");
        Assert.Equal(Unit.UnitState.None, field.unitState);
        Assert.Equal(4, Count(Stock.COINS));
        Assert.Equal(1, Count(Stock.ENERGY));

        // A seed that also requires an apple (the data is the program's for the whole run), with the coins there but no apple.
        var require = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(60).Require;
        require.Add(22, 1);
        try
        {
            Stock.instance.Add(Stock.COINS, 1);
            field.Action("60");
            Assert.Equal(Unit.UnitState.None, field.unitState);
            Assert.Equal(5, Count(Stock.COINS));
        }
        finally
        {
            require.Remove(22);
        }
    }

    [Fact]
    public void ASavedCropGoesOnGrowingOrIsRipeOnLoad()
    {
        int now = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        EconomySupport.StartIsland(units: units =>
        {
            units["1"]["formulaId"] = LitJson.JsonMapper.ToObject("[\"60\"]");
            units["1"]["crafted"] = now + 30;
            units["2"]["formulaId"] = LitJson.JsonMapper.ToObject("[\"60\"]");
            units["2"]["crafted"] = now - 100;
        });
        var growing = (FieldTile)UnitPool.Instance.GetUnitByReplaceID(1);
        var ripe = (FieldTile)UnitPool.Instance.GetUnitByReplaceID(2);

        // The ripe one on the first tick.
        EconomySupport.Wait(1);
        Assert.Equal(Unit.UnitState.Product, growing.unitState);
        Assert.Equal(Unit.UnitState.NeedCollect, ripe.unitState);
        EconomySupport.Wait(30);
        Assert.Equal(Unit.UnitState.NeedCollect, growing.unitState);
    }

    [Fact]
    public void SkipPricesFollowTheTimeLeft()
    {
        TestGame.Reset();
        TestGame.LoadData();
        var crafting = GameData.GetModel<GameDataModel.CraftingDataModels>();
        // Tiers (minutes, gems): (0, 1), (5, 3), (30, 10).
        Assert.Equal(1, crafting.GetSkipPriceByTime(299));
        Assert.Equal(3, crafting.GetSkipPriceByTime(300));
        Assert.Equal(3, crafting.GetSkipPriceByTime(1799));
        Assert.Equal(10, crafting.GetSkipPriceByTime(7200));
    }

    [Fact]
    public void SavedUnitsReadTheirFormulasInEveryForm()
    {
        UnitData Parse(string formulas) => WorldManager.ParseUnitData(LitJson.JsonMapper.ToObject(
            "{\"sid\": \"61\", \"id\": 1, \"x\": 3, \"z\": 5, \"rotation\": -1, \"level\": 0, \"upgrade\": 0, \"crafted\": 7, \"capacity\": 2, \"formulaId\": " + formulas + "}"));

        Assert.Equal(new List<string> { "60", "61" }, Parse("[\"60\", \"\", \"61\"]").formulaId);
        Assert.Equal(new List<string> { "5" }, Parse("{\"a\": 5, \"b\": \"x\"}").formulaId);
        Assert.Equal(new List<string> { "9" }, Parse("9").formulaId);
        Assert.Empty(Parse("\"x\"").formulaId);
        var data = Parse("[]");
        Assert.Equal((3, 5, -1, 7, 2), (data.x, data.z, data.rotation, data.crafted, data.capacity));
    }
}
