using System;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine.SceneManagement;
using UnityEngine;
using Xunit;

public class TravelEventsTests
{
    // Runs the scene change that the action starts (through the transit scene) until the new island has loaded.
    static TerritoryItem Island(string name) =>
        SystemSupport.Opened<TravelWindow>(WindowUtility.travelWindow).territories.Single(t => t.name == name);

    // Job 47: the map's island flies there under the travel load window (saving, through the transit scene); its home button flies back.
    [Fact]
    public void TravelMapFliesToTheOtherIslandAndBack()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        Stock.instance.Add(20, 7);
        SystemSupport.PressPanel("openMap");
        SystemSupport.Travel(() => Island("420").SendMessage("OnClick"));
        Assert.Equal("420", SceneManager.GetActiveScene().name);
        Assert.Equal("420", WorldManager.instance.currentWorldName);
        Assert.Equal("420", PrefsManager.GetObj(PrefsTypes.LastSceneName));
        Assert.Equal(12, Stock.instance.GetMaterialCount(20));
        // The travel load window goes once the island's units have loaded.
        SystemSupport.WaitFor(() => GameObject.Find("TravelLoadWindow_clone") == null);

        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openMap");
        SystemSupport.Travel(() => Island("150").SendMessage("OnClick"));
        Assert.Equal("150", SceneManager.GetActiveScene().name);
        Assert.Equal("150", PrefsManager.GetObj(PrefsTypes.LastSceneName));
    }

    // Job 48: the treasure flight window (opened by its name) takes the island's charge and flies there; on the treasure island
    // materials go to the island's own stock while currencies stay shared; the map flies home to the home stock, and the island
    // keeps its own.
    [Fact]
    public void TreasureFlightFliesToTheTreasureIslandWithItsOwnStock()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        int coins = Stock.instance.GetMaterialCount(Stock.COINS), wheat = Stock.instance.GetMaterialCount(20);
        WindowManager.instance.AddWindowToQueue(WindowUtility.treasureFlightWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "sid", 692 } });
        var flight = SystemSupport.Opened<TreasureFlightWindow>(WindowUtility.treasureFlightWindow);
        Assert.Equal("500/50", Assert.Single(flight.GetComponentsInChildren<ConstructionItem>()).haveNeedCountLabel.text);

        SystemSupport.Travel(() => SystemSupport.Press(flight, "Fly"));

        Assert.Equal("692", SceneManager.GetActiveScene().name);
        Assert.True(WorldManager.instance.IsTreasureIslandWorld);
        Assert.Equal(coins - 50, Stock.instance.GetMaterialCount(Stock.COINS));
        int onIsland = Stock.instance.GetMaterialCount(20) + 3;
        Stock.instance.Add(20, 3);
        Stock.instance.Add(Stock.COINS, 10);
        Assert.Equal(onIsland, Stock.instance.GetMaterialCount(20));

        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openMap");
        SystemSupport.Travel(() => Island("150").SendMessage("OnClick"));
        Assert.Equal("150", SceneManager.GetActiveScene().name);
        Assert.Equal(wheat, Stock.instance.GetMaterialCount(20));
        Assert.Equal(coins - 40, Stock.instance.GetMaterialCount(Stock.COINS));
        SystemSupport.ReloadIsland("692");
        Assert.Equal(onIsland, Stock.instance.GetMaterialCount(20));
    }

    // Job 49: a click on the cave opens its expedition window; the requirement handed in and a booster used, the expedition
    // starts, and when it is back the cave pays its reward.
    [Fact]
    public void CaveExpeditionTakesItsRequirementsAndPaysItsReward()
    {
        EconomySupport.StartIsland(units: units => EconomySupport.Put(units, 20, 79, 12, 3));
        SystemSupport.CloseWindows();
        Stock.instance.Add(259, 1);
        int wheat = Stock.instance.GetMaterialCount(20);
        var cave = EconomySupport.Unit<CavesUnit>();
        cave.Clicked();
        var window = SystemSupport.Opened<CavesWindow>(WindowUtility.cavesWindow);
        var item = Assert.Single(window.GetComponentsInChildren<Caves.Item>());

        SystemSupport.Press(window, "Booster/Boost");
        SystemSupport.Press(item, "Give");
        SystemSupport.Press(window, "Begin");

        Assert.Equal(wheat - 2, Stock.instance.GetMaterialCount(20));
        Assert.Equal(0, Stock.instance.GetMaterialCount(259));
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.cavesWindow));
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);
        EngineLoop.RealTime = false;
        EconomySupport.Wait(601);
        cave.Clicked();
        EconomySupport.Wait(1);
        Assert.Equal(coins + 50, Stock.instance.GetMaterialCount(Stock.COINS));
    }

    // Job 49: with two caves on the island, only the cave whose window was completed goes on its expedition.
    [Fact]
    public void CaveExpeditionStartsOnlyTheCaveWhoseWindowWasCompleted()
    {
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 79, 12, 3); EconomySupport.Put(units, 21, 79, 12, 6); });
        SystemSupport.CloseWindows();
        var caves = UnityEngine.Object.FindObjectsOfType<CavesUnit>();
        Assert.Equal(2, caves.Length);
        int coins = ExpeditionBack(caves[0]);
        caves[1].Clicked();
        EconomySupport.Wait(1);
        Assert.Equal(coins, Stock.instance.GetMaterialCount(Stock.COINS));
        SystemSupport.CloseWindows();
        caves[0].Clicked();
        EconomySupport.Wait(1);
        Assert.Equal(coins + 50, Stock.instance.GetMaterialCount(Stock.COINS));
    }

    // Job 49: a cave whose last expedition was collected stays used up after a reload.
    [Fact]
    public void UsedUpCaveStaysUsedUpAfterAReload()
    {
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 79, 12, 3); units["20"]["capacity"] = 1; });
        SystemSupport.CloseWindows();
        var cave = EconomySupport.Unit<CavesUnit>();
        int coins = ExpeditionBack(cave);
        cave.Clicked();
        EconomySupport.Wait(1);
        Assert.Equal(coins + 50, Stock.instance.GetMaterialCount(Stock.COINS));

        SaveManager.instance.SaveGame();
        SystemSupport.ReloadIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        EconomySupport.Unit<CavesUnit>().Clicked();
        EconomySupport.Wait(1);
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.cavesWindow));
    }

    // Opens the cave's window, hands in its requirement and begins the expedition, and waits until it is back; gives the coins before.
    static int ExpeditionBack(CavesUnit cave)
    {
        cave.Clicked();
        var window = SystemSupport.Opened<CavesWindow>(WindowUtility.cavesWindow);
        SystemSupport.Press(Assert.Single(window.GetComponentsInChildren<Caves.Item>()), "Give");
        SystemSupport.Press(window, "Begin");
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);
        EngineLoop.RealTime = false;
        EconomySupport.Wait(601);
        return coins;
    }

    // Job 50: the character goes one route at a time, chest by chest; a chest pays once, when reached.
    [Fact]
    public void TreasureMapRouteIsTravelledChestByChest()
    {
        SystemSupport.StartIsland();
        var map = (MapOfTreasuresEvent)GameEventManager.instance.currentEvent;
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);

        Assert.False(map.CanTravel(0, 1));
        Assert.True(map.CanTravel(0, 0));
        map.StartTravel(0, 0, 3600);
        Assert.False(map.CanTravel(0, 0));
        Assert.False(map.CanGetReward(0, 0));

        map.EndTravel(0, 0);
        Assert.True(map.CanGetReward(0, 0));
        map.GetReward(0, 0);
        Assert.False(map.CanGetReward(0, 0));
        Assert.Equal(coins + 10, Stock.instance.GetMaterialCount(Stock.COINS));

        SaveManager.instance.SaveGame();
        SystemSupport.ReloadIsland();
        map = (MapOfTreasuresEvent)GameEventManager.instance.currentEvent;
        Assert.Equal(0, map.eventSave[map.currentEventId].treasureRouteSave[0].needGetReward);
        Assert.False(map.CanTravel(0, 0));
    }

    // Job 50: the top panel's event entry opens the three-route map; a route's chest asks its price, the paid trip
    // runs to the chest, and the chest then pays its treasure; the help button shows the event's text.
    [Fact]
    public void TreasureMapWindowSendsTheCharacterToAChestAndPaysIt()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        foreach (int material in new[] { 20, 21, 22, 23 })
            Stock.instance.Add(material, 2);
        SystemSupport.PressPanel("openEventWindow");
        var map = SystemSupport.Opened<MapOfTreasuresEventWindow>(WindowUtility.mapOfTreasures3RoutesWindwow);
        EngineLoop.Step();
        var eventData = (MapOfTreasuresEvent)GameEventManager.instance.currentEvent;

        SystemSupport.Press(map, "Routes/Route1");
        var price = SystemSupport.Opened<MaterialsPriceWindow>(WindowUtility.materialsPriceWindow);
        var asked = eventData.eventSave[eventData.currentEventId].randomMaterialSave[1][0].randomMaterial;
        Assert.Equal(new[] { 20, 21, 22, 23 }, asked.Keys.OrderBy(k => k));
        var had = asked.Keys.ToDictionary(m => m, m => Stock.instance.GetMaterialCount(m));
        SystemSupport.Press(price, "NextButton");
        Assert.False(eventData.CanTravel(1, 0));
        Assert.All(asked, m => Assert.Equal(had[m.Key] - m.Value, Stock.instance.GetMaterialCount(m.Key)));
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);
        EngineLoop.RealTime = false;
        EconomySupport.Wait(62);
        Assert.True(eventData.CanGetReward(1, 0));

        SystemSupport.Press(map, "Routes/Route1");
        Assert.Equal(coins + 10, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.False(eventData.CanGetReward(1, 0));

        SystemSupport.Press(map, "HelpButton");
        var help = SystemSupport.Opened<EventHelpWindow>(WindowUtility.eventHelpWindow);
        Assert.Equal(Lang.localeDictionary["gameevent:1:description"], GoalsSupport.Field<UILabel>(help, "descriptionLabel").text);
    }

    // Job 51: the top panel's event-shop entry lists what the event currency buys; a row's buy takes the price.
    [Fact]
    public void EventShopBuysForTheEventCurrency()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        Stock.instance.Add(828, 15);
        SystemSupport.PressPanel("openEventShop");
        var shop = SystemSupport.Opened<EventShopWindow>(WindowUtility.eventShopWindow);
        var row = Assert.Single(shop.GetComponentsInChildren<EventShopItem>());
        Assert.Equal("10", GoalsSupport.Field<UILabel>(row, "priceLabel").text);

        SystemSupport.Press(row, "Buy");

        Assert.Equal(5, Stock.instance.GetMaterialCount(828));
        Assert.Equal(1, Stock.instance.GetMaterialCount(101));
        Assert.Equal("1/1", GoalsSupport.Field<UILabel>(row, "countLabel").text);
    }

    // Job 52: the fair's window (opened by its name) fills its row from the data; each kick takes the row's material,
    // the quarter prizes and the main prize pay their treasures and are kept.
    [Fact]
    public void FairRowKicksToItsPrizes()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        Stock.instance.Add(20, 5);
        int coins = Stock.instance.GetMaterialCount(Stock.COINS), gems = Stock.instance.GetMaterialCount(Stock.GEMS);
        WindowManager.instance.AddWindowToQueue(WindowUtility.fairWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "sid", 69 } });
        var row = Assert.Single(SystemSupport.Opened<FairWindow>(WindowUtility.fairWindow).GetComponentsInChildren<FairRow>());
        Assert.Equal("0/10", row.progressLabel.text);

        for (int i = 0; i < 10; i++)
            SystemSupport.Press(row);
        SystemSupport.Press(row, "Step0/Icon");
        SystemSupport.Press(row, "Step1/Icon");
        SystemSupport.Press(row, "Step2/Icon");
        SystemSupport.Press(row, "PrizeButton");

        Assert.Equal("10/10", row.progressLabel.text);
        Assert.Equal(0, Stock.instance.GetMaterialCount(20));
        Assert.Equal(coins + 30, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.Equal(gems + 1, Stock.instance.GetMaterialCount(Stock.GEMS));
        Assert.Equal(4, FairManager.instance.GetBarSaveBySid(69, 20).receivedPrizes);
    }

    // Job 52: the fair guest's window (opened by its name) feeds the guest on the treasure island up to its mood, which the
    // unit keeps, and trades it in for the mood's treasure.
    [Fact]
    public void FairGuestIsFedAndTradedIn()
    {
        SystemSupport.StartIsland(edit: save => PrefsManager.SetObj(PrefsTypes.LastSceneName, "692"));
        GoalsSupport.Settle();
        SystemSupport.CloseWindows();
        Unit guest = UnitsManager.instance.FindBySid(70);
        var errors = EconomySupport.Errors();
        Stock.instance.Add(21, 6);
        Stock.instance.Add(20, 1);
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);

        WindowManager.instance.AddWindowToQueue(WindowUtility.fairSmileWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "sid", 70 } });
        var window = SystemSupport.Opened<FairSmileWindow>(WindowUtility.fairSmileWindow);
        SystemSupport.Press(window, "giveButton");
        Assert.Equal(1, guest.unitLevel);
        Assert.Equal("fair_pro_y_r", window.smileBar[0].spriteName);
        SystemSupport.Press(window, "giveButton");
        Assert.Equal(2, guest.unitLevel);
        Assert.Equal(0, Stock.instance.GetMaterialCount(21));

        SystemSupport.Press(window, "changeButton");
        Assert.Equal(0, guest.unitLevel);
        Assert.Equal(0, Stock.instance.GetMaterialCount(20));
        Assert.Equal(coins + 10, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.Empty(errors);
    }

    // Job 52: the fair's row progress is kept with the user.
    [Fact]
    public void FairProgressIsKept()
    {
        SystemSupport.StartIsland(edit: save => save["fair"] = JsonMapper.ToObject("{\"69\":{\"20\":{\"kicks\":2,\"receivedPrizes\":1}}}"));
        FairBarSaveData row = FairManager.instance.GetBarSaveBySid(69, 20);
        Assert.Equal(2, row.kicks);
        row.kicks++;
        FairManager.instance.GetBarSaveBySid(69, 21).receivedPrizes = 1;

        SaveManager.instance.SaveGame();
        SystemSupport.ReloadIsland();
        Assert.Equal(3, FairManager.instance.GetBarSaveBySid(69, 20).kicks);
        Assert.Equal(1, FairManager.instance.GetBarSaveBySid(69, 21).receivedPrizes);
    }

    // Job 53: the top panel's mini-game entry opens the duck shooter with its reward window; each round spends a start life,
    // the stone's hits on the spawned ducks pass the saved level, the next level's time runs out, and the reward window
    // then pays the score's reward. The second and third rounds go on from the level reached.
    [Fact]
    public void DuckShooterRoundsAreScoredAndRewarded()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var game = (DuckShooterMiniGame)MiniGameManager.instance.GetCurrentMiniGame;
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);
        for (int round = 1; round <= 3; round++)
        {
            SystemSupport.PressPanel("openMiniGameWindow");
            var main = SystemSupport.Opened<DuckShooterMainWindow>(WindowUtility.duckShooterMainWindow);
            var reward = SystemSupport.Opened<DuckShooterRewardWindow>(WindowUtility.duckShooterRewardWindow);
            EngineLoop.RealTime = false;
            EngineLoop.Step();
            SystemSupport.Press(reward, "PlayAgainButton");
            SystemSupport.Press(main, "startButton");
            Assert.Equal(3 - round, game.miniGameSave.startLifes);
            // What the engine's physics reports when the slingshot's stone meets a flying duck.
            var stone = main.GetComponentInChildren<DuckShooterStone>(true).GetComponent<Collider2D>();
            for (int i = 0; i < 20 && game.miniGameSave.level < round; i++)
            {
                EconomySupport.Wait(6.5f);
                foreach (var duck in main.GetComponentsInChildren<DuckShooterDuck>().Where(d => d.circleCollider.enabled && game.miniGameSave.level < round))
                    duck.SendMessage("OnTriggerEnter2D", stone);
            }
            SystemSupport.Press(main, "startButton");
            EconomySupport.Wait(70);
            reward = SystemSupport.Opened<DuckShooterRewardWindow>(WindowUtility.duckShooterRewardWindow);
            Assert.Equal(round, game.miniGameSave.level);
            Assert.Equal(new[] { 10, 25, 45 }[round - 1], game.miniGameSave.score);
            if (round == 1)
            {
                SystemSupport.Press(reward, "RewardButton");
                Assert.Equal(coins + 10, Stock.instance.GetMaterialCount(Stock.COINS));
                Assert.Equal(1, game.miniGameSave.rewardTaken);
            }
            SystemSupport.Press(reward, "CloseButton");
            Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.duckShooterMainWindow));
        }
        Assert.Empty(errors);
    }

    // Job 53: the duck shooter spends start lives, earns rewards by score, and keeps both.
    [Fact]
    public void DuckShooterKeepsLivesScoreAndRewards()
    {
        SystemSupport.StartIsland();
        var game = (DuckShooterMiniGame)MiniGameManager.instance.GetCurrentMiniGame;
        Assert.Equal(3, game.miniGameSave.startLifes);
        game.UseStartLife();
        game.AddScores(6);
        Assert.Equal(0, game.GetRewardsWin());
        game.AddScores(6);
        Assert.Equal(1, game.GetRewardWaitTaken());
        game.TakeReward();
        Assert.Equal(0, game.GetRewardWaitTaken());

        SaveManager.instance.SaveGame();
        SystemSupport.ReloadIsland();
        game = (DuckShooterMiniGame)MiniGameManager.instance.GetCurrentMiniGame;
        Assert.Equal(2, game.miniGameSave.startLifes);
        Assert.Equal(12, game.miniGameSave.score);
        Assert.Equal(0, game.GetRewardWaitTaken());
    }

    // Job 54: a tap on the trading post asks for its builder; the notice leads to the builder, whose construct window
    // builds it (two stones, 60 s). A tap on the post then opens its orders: the selected one is refused while its
    // materials are short, and delivered once they are there, taking them and paying its reward.
    [Fact]
    public void TradingPostOrderIsDelivered()
    {
        SystemSupport.StartIsland(edit: save => { save["stock"]["20"] = 0; save["stock"]["23"] = 2; });
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        var post = EconomySupport.Unit<Trade>();
        EconomySupport.Touch(EconomySupport.OnScreen(post));
        SystemSupport.Press(SystemSupport.Opened<SimpleWindow>(WindowUtility.simpleWindow), "OkButton");
        SystemSupport.Press(SystemSupport.Opened<SingleWindow>(WindowUtility.constructWindow), "upgradeButton");
        Assert.Equal(0, Stock.instance.GetMaterialCount(23));
        EngineLoop.RealTime = false;
        EconomySupport.Wait(61);
        // What the start queued meanwhile (the rating, the friends' gifts) is closed; a tap collects the built stage.
        SystemSupport.CloseWindows();
        var builder = EconomySupport.Unit<Builder>();
        EconomySupport.Touch(EconomySupport.OnScreen(builder));
        Assert.True(builder.IsBuilded);

        EconomySupport.Touch(EconomySupport.OnScreen(post));
        var window = SystemSupport.Opened<OrdersWindow>(WindowUtility.ordersWindow);
        EconomySupport.Wait(0.5f);
        OrderItemVO order = window.GetComponentsInChildren<OrderItem>()[0].OrderVO;
        var need = order.getRequireList().Single();
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);
        SystemSupport.Press(window, "CompleteButton");
        Assert.Same(order, window.GetComponentsInChildren<OrderItem>()[0].OrderVO);
        Stock.instance.Add(need.Key, need.Value);
        Assert.Equal(OrderItemVO.Ready, order.state);

        SystemSupport.Press(window, "CompleteButton");

        Assert.Equal(0, Stock.instance.GetMaterialCount(need.Key));
        Assert.Equal(coins + order.coinsReward, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.NotSame(order, window.GetComponentsInChildren<OrderItem>()[0].OrderVO);
        // The next order, short of its materials, is cancelled: its slot reloads.
        EconomySupport.Wait(1);
        SystemSupport.Press(window, "CancelButton");
        Assert.Equal(OrderItemVO.Reload, window.GetComponentsInChildren<OrderItem>()[0].OrderVO.state);
        SystemSupport.Press(window, "CloseButton");
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.ordersWindow));
    }

    // Job 54: a trading-post order asks for a material of the player's level and pays by its count.
    [Fact]
    public void OrderAsksForAnUnlockedMaterial()
    {
        SystemSupport.StartIsland();
        var orders = new OrdersModel { Sid = 102 };
        for (int i = 0; i < 20; i++)
        {
            OrderItemVO order = orders.generateOrder();
            OrderRequireVO need = Assert.Single(order.requireList);
            Assert.Equal(20, need.sid);
            Assert.InRange(need.count, 2, 5);
            Assert.Equal(2 * need.count, order.coinsReward);
            Assert.Equal(need.count, order.expReward);
            Assert.Equal(need.count <= 5 ? OrderItemVO.Ready : OrderItemVO.InProgress, order.state);
        }
    }

    // Job 55: the barter hut's window lists its offers; a row swaps the wanted material for the offered one.
    [Fact]
    public void BarterHutSwapsMaterials()
    {
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 93, 12, 3); units["20"]["level"] = 1; });
        SystemSupport.CloseWindows();
        Stock.instance.Add(20, 10);
        int wanted = Stock.instance.GetMaterialCount(20), offered = Stock.instance.GetMaterialCount(22);
        EconomySupport.Unit<Barter>().OpenWindow();
        var row = Assert.Single(SystemSupport.Opened<BarterWindow>(WindowUtility.barterWindow).GetComponentsInChildren<BarterItem>());
        Assert.Equal(wanted + "/5", row.WantItem.countLabel.text);

        SystemSupport.Press(row, "Exchange");

        Assert.Equal(wanted - 5, Stock.instance.GetMaterialCount(20));
        Assert.Equal(offered + 2, Stock.instance.GetMaterialCount(22));
        Assert.Equal(wanted - 5 + "/5", row.WantItem.countLabel.text);
    }
}
