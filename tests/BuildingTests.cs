using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Building the island (JOBS.md §2 B): shop, placing, decor, zones, floors, hero, camera.</summary>
public class BuildingTests
{
    static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

    // A button of the scene's tap menu (Confirm, Cancel, Delete, Rotate, BackToStock), pressed.
    static void Press(string button) =>
        ConfirmReplacePanel.Instance.GetComponentsInChildren<ConfirmReplace>(true).Single(b => b.name == button + "Button").MouseUp();

    static UnitData Saved(Unit unit) =>
        WorldManager.instance.unitData["150"].TryGetValue(unit.replace.id.ToString(), out var data) ? data : null;

    // The shop entry of the top panel, the tab of the group, and its tile of that sid.
    static ShopItem ShopTile(int sid, ShopItemType group)
    {
        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openShop");
        var shop = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow).GetComponentInChildren<ShopWindow>();
        var tab = shop.GetComponentsInChildren<ChooseItemTypeButton>().Single(t => t.ShopItemType == group);
        SystemSupport.Press(tab);
        return shop.GetComponentsInChildren<ShopItem>().Single(i => i.ItemData != null && i.ItemData.ItemSid == sid);
    }

    [Fact] // job 17
    public void BuyDecorInTheShopAndPlaceIt()
    {
        EconomySupport.StartIsland();
        var flowers = ShopTile(65, ShopItemType.Decor);
        Assert.Equal("20", flowers.PriceCountLabel.text);
        int coins = Count(Stock.COINS);

        SystemSupport.Press(flowers, "Button");
        EconomySupport.Wait(0.1f);
        var decor = EconomySupport.Unit<Decor>();
        // Dragged to a free cell, then confirmed: the price (20 coins) is paid on placing.
        decor.replace.SetToPosition(new Vector2(12, 3));
        decor.replace.CheckPlace();
        Assert.Equal(coins, Count(Stock.COINS));
        Press("Confirm");
        Assert.Equal(coins - 20, Count(Stock.COINS));
        Assert.Equal(12, Saved(decor).x);
        // The shop then offers another copy beside it (coins allow): declined.
        Press("Cancel");
        Assert.Single(UnitsManager.instance.FindAllBySid(65));
        Assert.Equal(coins - 20, Count(Stock.COINS));
        // The shop opens again (the placing's close handler is gone) and counts the placed flowers.
        Assert.Equal(1, ShopTile(65, ShopItemType.Decor).ItemData.ItemsCount);
    }

    [Fact] // job 17
    public void UnlockAnItemAndBuyEnergyToTheStockInTheShop()
    {
        EconomySupport.StartIsland();
        int gems = Count(Stock.GEMS), energy = Count(4);
        // A level-1 player: the statue (level 2) is locked, its unlock costs 2 gems.
        var statue = ShopTile(66, ShopItemType.Important);
        Assert.True(statue.ItemData.NeedOpenItem);
        statue.OnClickOpenItem();
        Assert.Equal(gems - 2, Count(Stock.GEMS));
        Assert.Contains(66, SceneGameData.instance.ShopItemsData);
        Assert.False(statue.ItemData.NeedOpenItem);

        // The energy pack goes straight to the stock: 10 energy for 2 gems.
        SystemSupport.Press(statue.GetComponentInParent<ShopWindow>().GetComponentsInChildren<ShopItem>().Single(i => i.ItemData?.ItemSid == 68), "Button");
        Assert.Equal(gems - 4, Count(Stock.GEMS));
        Assert.Equal(energy + 10, Count(4));
    }

    [Fact] // job 17
    public void ALevelLockedTilesButtonUnlocksItForGems()
    {
        EconomySupport.StartIsland();
        int gems = Count(Stock.GEMS);
        var statue = ShopTile(66, ShopItemType.Important);
        SystemSupport.Press(statue, "Button");
        Assert.Equal(gems - 2, Count(Stock.GEMS));
        Assert.False(statue.ItemData.NeedOpenItem);
    }

    // A tap menu button of the scene, where it shows on the screen.
    static Vector3 Button(string name) =>
        EconomySupport.OnScreen(ConfirmReplacePanel.Instance.GetComponentsInChildren<ConfirmReplace>().Single(b => b.name == name + "Button"));

    // A screen point on the ground of the island's cell (x, y), a little below its top corner.
    static Vector3 Cell(int x, int y) => Camera.main.WorldToScreenPoint(
        Island.CurrentIsland.transform.TransformPoint(Island.ConvertToUnityDimention(new Vector2(x, y))) + new Vector3(0, -0.17f, 0));

    [Fact] // job 18
    public void MoveRotateAndReturnPlacedUnitsToStock()
    {
        EconomySupport.StartIsland(units: units => EconomySupport.Put(units, 20, 65, 12, 3));
        SystemSupport.CloseWindows();
        var bakery = EconomySupport.Unit<Building>();

        // Held until it lifts, dragged by six cells along x and two back along y, confirmed. A unit is
        // carried ahead of the finger (Replace.CalculateNewOffset), so it lands at (9, 4).
        var at = EconomySupport.OnScreen(bakery);
        EconomySupport.Drag(at, at + Cell(12, 6) - Cell(6, 8), 0.8f);
        Assert.True(ConfirmReplacePanel.Instance.grid.gameObject.activeSelf);
        EconomySupport.Touch(Button("Confirm"));
        Assert.Equal(new Vector2(9, 4), bakery.replace.positionInGrid);
        Assert.Equal(9, Saved(bakery).x);
        Assert.Equal(4, Saved(bakery).z);
        Assert.False(ConfirmReplacePanel.Instance.grid.gameObject.activeSelf);

        // The flowers turned and confirmed, then lifted again and sent back to the stock.
        var flowers = EconomySupport.Unit<Decor>();
        int stocked = Count(65), id = flowers.replace.id;
        EconomySupport.Touch(EconomySupport.OnScreen(flowers), 0.8f);
        EconomySupport.Touch(Button("Rotate"));
        EconomySupport.Touch(Button("Confirm"));
        Assert.Equal(-1, Saved(flowers).rotation);
        EconomySupport.Touch(EconomySupport.OnScreen(flowers), 0.8f);
        EconomySupport.Touch(Button("BackToStock"));
        EconomySupport.Wait(0.1f);
        Assert.Equal(stocked + 1, Count(65));
        Assert.False(WorldManager.instance.unitData["150"].ContainsKey(id.ToString()));
        Assert.Null(EconomySupport.Unit<Decor>());
    }

    [Fact] // job 18
    public void ACancelledMoveGoesBackAndADeleteIsAskedFirst()
    {
        EconomySupport.StartIsland();
        SystemSupport.CloseWindows();
        var bakery = EconomySupport.Unit<Building>();
        int id = bakery.replace.id;
        var at = EconomySupport.OnScreen(bakery);
        EconomySupport.Drag(at, at + Cell(12, 6) - Cell(6, 8), 0.8f);
        Assert.Equal(new Vector2(9, 4), bakery.replace.positionInGrid);
        EconomySupport.Touch(Button("Cancel"));
        Assert.Equal(new Vector2(6, 8), bakery.replace.positionInGrid);
        Assert.Equal(6, Saved(bakery).x);
        Assert.Equal(8, Saved(bakery).z);

        EconomySupport.Touch(EconomySupport.OnScreen(bakery), 0.8f);
        EconomySupport.Touch(Button("Delete"));
        var warning = SystemSupport.Opened<WarningDeleteWindow>(WindowUtility.warningDeleteWindow);
        Assert.NotNull(EconomySupport.Unit<Building>());

        SystemSupport.Press(warning, "DeleteButton");
        EconomySupport.Wait(0.1f);
        Assert.Null(EconomySupport.Unit<Building>());
        Assert.False(WorldManager.instance.unitData["150"].ContainsKey(id.ToString()));
    }

    [Fact] // job 19
    public void DecorRaisesPrestigeAndAStatueGivesItsReward()
    {
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 65, 12, 3); EconomySupport.Put(units, 21, 66, 12, 6); });
        int prestige = PrestigeManager.instance.MyPrestige;
        var flowers = EconomySupport.Unit<Decor>();
        flowers.replace.PrepareForConstruction(false);
        Press("BackToStock");
        // Flowers are worth 5 prestige on the island.
        Assert.Equal(prestige - 5, PrestigeManager.instance.MyPrestige);

        // The statue's one stage (no time) built and collected: 20 coins.
        var statue = EconomySupport.Unit<Singledecor>();
        int coins = Count(Stock.COINS);
        statue.StartWork(UnixTime.instance.GetNowTime(), 0, "0");
        EconomySupport.Wait(1.1f);
        Assert.Equal(Unit.UnitState.NeedCollect, statue.unitState);
        SystemSupport.CloseWindows();
        statue.Clicked();
        Assert.Equal(coins + 20, Count(Stock.COINS));
        Assert.Equal(statue.maxLevel, statue.unitLevel);
        // Its last stage shows the reward in the reward window, which the player closes.
        var window = SystemSupport.Opened<SingledecorRewardWindow>(WindowUtility.singledecorRewardWindow);
        var row = window.GetComponentInChildren<SingledecorRewardItem>();
        Assert.Contains(row.GetComponentsInChildren<UILabel>(), l => l.text == "20");
        SystemSupport.Press(window, "CloseButton");
        Assert.True(WindowManager.instance.IsQueueEmpty());
    }

    [Fact] // job 20
    public void BuildTheGateToOpenZoneTwo()
    {
        // 50 coins: half of what the gate takes.
        EconomySupport.StartIsland(save => save["stock"]["2"] = 50);
        SystemSupport.CloseWindows();
        var errors = EconomySupport.Errors();
        var gate = EconomySupport.Unit<Zoner>();
        Assert.NotNull(Object.FindObjectOfType<ZoneFog>());
        // The cells past the gate (x 14 on) belong to zone 2: nothing can be placed there yet.
        Assert.False(Island.CurrentIsland.IsThisGridIsOpen(15, 3));

        // A tap on one of them leads to the gate's construct window: its one stage takes 100 coins.
        EconomySupport.Touch(Cell(15, 3));
        var window = SystemSupport.Opened<SingleWindow>(WindowUtility.constructWindow);
        var row = window.grid.GetComponentInChildren<ConstructionItem>();
        Assert.Equal("50/100", row.haveNeedCountLabel.text);
        // Too few coins: the build button takes nothing and highlights the row.
        SystemSupport.Press(window, "upgradeButton");
        Assert.Equal(50, Count(Stock.COINS));
        Assert.True(row.substrate.activeSelf);
        SystemSupport.Press(window, "CloseButton");

        // With enough, a tap on the gate and its build button start the 60 s stage.
        Stock.instance.Add(Stock.COINS, 50);
        EconomySupport.Touch(EconomySupport.OnScreen(gate));
        SystemSupport.Press(SystemSupport.Opened<SingleWindow>(WindowUtility.constructWindow), "upgradeButton");
        Assert.Equal(0, Count(Stock.COINS));
        EngineLoop.RealTime = false;
        EconomySupport.Wait(62);
        Assert.Equal(Unit.UnitState.NeedCollect, gate.unitState);
        int experience = Count(1);
        EconomySupport.Touch(EconomySupport.OnScreen(gate));
        EconomySupport.Wait(0.1f);
        Assert.True(gate.IsBuilded);
        // The stage's reward: 10 experience.
        Assert.Equal(experience + 10, Count(1));
        Assert.Null(Object.FindObjectOfType<ZoneFog>());
        Assert.True(Island.CurrentIsland.IsThisGridIsOpen(15, 3));
        Assert.Empty(errors);
        SaveManager.instance.SaveGame();
        SystemSupport.ReloadIsland();
        GoalsSupport.UnitsLoaded();
        Assert.True(Island.CurrentIsland.IsOpenZone(2));
    }

    [Fact] // job 20
    public void PayForZoneTwoInTheZoneWindowAndTheFogClears()
    {
        EconomySupport.StartIsland();
        SystemSupport.CloseWindows();
        var fog = Object.FindObjectOfType<CSHighlighterController>();
        Assert.NotNull(fog);
        int coins = Count(Stock.COINS);

        // The gate picked, the zone's window asked for: zone 2 costs 100 coins.
        RaycastThrow.Instance.pickedUnit = EconomySupport.Unit<Zoner>().gameObject;
        WindowManager.instance.helper.OpenZoneWindow(2);
        var window = SystemSupport.Opened<OpenZoneWindow>(WindowUtility.openZoneWindow);
        Assert.Equal(100, window.priceCount);
        SystemSupport.Press(window, "BuyButton");
        EconomySupport.Wait(0.1f);

        Assert.Equal(coins - 100, Count(Stock.COINS));
        Assert.True(Island.CurrentIsland.IsThisGridIsOpen(15, 3));
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.openZoneWindow));
        Assert.True(fog == null);
        SaveManager.instance.SaveGame();
        Assert.Contains(2, SystemSupport.SavedUser()["openZones"].Cast<LitJson.JsonData>().Select(z => (int)z));
    }

    [Fact] // job 20
    public void FiveQuickTapsOnACloudShowTheTerritoryHelp()
    {
        // A cloud over zone 2, past the gate.
        EconomySupport.StartIsland(units: units => EconomySupport.Put(units, 20, 771, 15, 3));
        SystemSupport.CloseWindows();
        var cloud = EconomySupport.Unit<IslandCloudUnit>();
        for (int i = 0; i < 4; i++)
            cloud.Clicked();
        // Taps a second apart start the count again.
        EconomySupport.Wait(1.1f);
        cloud.Clicked();
        Assert.True(WindowManager.instance.IsQueueEmpty());
        for (int i = 0; i < 4; i++)
            cloud.Clicked();
        SystemSupport.Press(SystemSupport.Opened<TerritoryHelpWindow>(WindowUtility.territoryHelpWindow), "CloseButton");
        Assert.True(WindowManager.instance.IsQueueEmpty());
    }

    [Fact] // job 21
    public void FillATowersFloorThroughItsWindowAndTakeTheReward()
    {
        EconomySupport.StartIsland(units: units => EconomySupport.Put(units, 20, 76, 12, 3));
        SystemSupport.CloseWindows();
        var tower = EconomySupport.Unit<HFloors>();
        tower.OpenWindow();
        var window = SystemSupport.Opened<HFloorsWindow>(WindowUtility.hFloorsWindow);
        var flour = window.GetComponentInChildren<HFloorsItem>();
        var reward = window.GetComponentInChildren<HFloorsRewardItem>();
        int stocked = Count(20), coins = Count(Stock.COINS);

        // The floor takes 3 kicks of one flour each, from the stock; each kick rolls its coin bonus.
        for (int i = 0; i < 3; i++)
            SystemSupport.Press(flour, "Add");
        Assert.Equal(stocked - 3, Count(20));
        Assert.Equal(3, tower.capacity);
        Assert.True(Count(Stock.COINS) > coins);
        // The floor's reward (50 coins) chosen and taken: the tower's one floor is done, it turns golden.
        coins = Count(Stock.COINS);
        SystemSupport.Press(reward, "Choose");
        SystemSupport.Press(reward, "Take");
        Assert.Equal(coins + 50, Count(Stock.COINS));
        Assert.Equal(2, tower.unitLevel);
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.hFloorsWindow));
        Assert.Equal(2, WorldManager.instance.unitData["150"]["20"].level);
    }

    [Fact] // job 21
    public void FillAHousesFloorsWithMaterialsAndGemsThroughItsWindow()
    {
        // The house is built (level 1); its one floor takes 3 fillings.
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 77, 12, 3); units["20"]["level"] = 1; });
        SystemSupport.CloseWindows();
        var house = EconomySupport.Unit<BFloors>();
        house.OpenWindow();
        var window = SystemSupport.Opened<BFloorsWindow>(WindowUtility.bFloorsWindow);
        var rows = window.GetComponentsInChildren<BFloorsItem>();
        int flour = Count(20), eggs = Count(22), gems = Count(Stock.GEMS);

        // Flour from the stock; eggs, which the stock lacks, bought for 4 gems, then added: the exchange fills once.
        SystemSupport.Press(rows[0], "Add");
        SystemSupport.Press(rows[1], "Buy");
        Assert.Equal(gems - 4, Count(Stock.GEMS));
        SystemSupport.Press(rows[1], "Add");
        SystemSupport.Press(window, "Exchange");
        Assert.Equal(flour - 1, Count(20));
        Assert.Equal(eggs, Count(22));
        Assert.Equal(1, house.capacity);
        Assert.Empty(house.formulaId);

        // The other two fillings skipped for 5 gems each: the house turns golden, its floor's reward (1 gem) is paid
        // and its window opens.
        SystemSupport.Press(window, "Buy");
        Assert.Equal(gems - 9, Count(Stock.GEMS));
        SystemSupport.Press(window, "Buy");
        Assert.Equal(gems - 13, Count(Stock.GEMS));
        Assert.Equal(3, house.capacity);
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.bFloorsWindow));
        var reward = SystemSupport.Opened<SingledecorRewardWindow>(WindowUtility.singledecorRewardWindow);
        Assert.NotEmpty(reward.GetComponentsInChildren<SingledecorRewardItem>());
        Assert.Equal(3, WorldManager.instance.unitData["150"]["20"].capacity);
    }

    [Fact] // job 21
    public void ATowerPastItsFloorsYieldsCoinsEachCycle()
    {
        // The tower's one floor is done (level past its floors): it is golden, saved long ago.
        EconomySupport.StartIsland(units: units => { EconomySupport.Put(units, 20, 76, 12, 3); units["20"]["level"] = 2; });
        var tower = EconomySupport.Unit<HFloors>();
        EconomySupport.Wait(2.1f);
        Assert.Equal(Unit.UnitState.NeedCollect, tower.unitState);
        int coins = Count(Stock.COINS);

        tower.Clicked();
        Assert.Equal(coins + 10, Count(Stock.COINS));
        Assert.Equal(Unit.UnitState.Product, tower.unitState);
    }

    [Fact] // job 22
    public void ATouchOnOpenGroundWalksTheHeroThere()
    {
        EconomySupport.StartIsland(units: units => EconomySupport.Put(units, 20, 11, 12, 6));
        SystemSupport.CloseWindows();
        var hero = EconomySupport.Unit<PersonageModel>();

        EconomySupport.Touch(Cell(12, 3));
        Assert.True(hero.GetComponent<Walk>().IsWalked);
        EconomySupport.Wait(5);
        Assert.Equal(new Vector2(12, 3), hero.replace.positionInGrid);
        Assert.False(hero.GetComponent<Walk>().IsWalked);
    }

    // Two fingers on the screen for one frame, each moved by delta toward the other, then lifted.
    static void Pinch(float distance, float delta)
    {
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(200 - distance / 2, 100), deltaPosition = new Vector2(delta, 0) },
            new Touch { fingerId = 1, position = new Vector2(200 + distance / 2, 100), deltaPosition = new Vector2(-delta, 0) });
        try { EngineLoop.Step(); } finally { Input.SetTouches(); }
        EngineLoop.Step();
    }

    [Fact] // job 23
    public void DragPinchAndTapMoveTheCameraWithinTheIslandsBounds()
    {
        EconomySupport.StartIsland(units: units => EconomySupport.Put(units, 20, 76, 12, 3));
        SystemSupport.CloseWindows();
        var camera = CameraScale.Instance.transform;
        var control = CameraScale.Instance.cameraControl;
        var start = camera.position;
        Assert.Equal(-4.5f, start.z);

        // A finger dragged 128 px to the left over the sea (a tenth of the screen, 1.78 world units at
        // this view) moves the camera as far the other way; a long drag stops at the bounds.
        EconomySupport.Drag(new Vector3(300, 600), new Vector3(172, 600));
        Assert.Equal(start.x + 1.778f, camera.position.x, 2);
        Assert.Equal(start.y, camera.position.y, 3);
        EconomySupport.Drag(new Vector3(900, 600), new Vector3(100, 600));
        Assert.Equal(control.clampRightBottom.x - control.CameraWidth, camera.position.x, 3);

        // Fingers closing by 2 px zoom out by 2; by 20 more, no further than -10.
        Pinch(200, 1);
        Assert.Equal(-6.5f, camera.position.z, 3);
        Pinch(200, 10);
        Assert.Equal(-10f, camera.position.z, 3);
        Pinch(200, -1);
        Assert.Equal(-8f, camera.position.z, 3);

        // A tap on the tower glides the camera onto it, then opens the tower's window.
        var tower = EconomySupport.Unit<HFloors>();
        EconomySupport.Touch(EconomySupport.OnScreen(tower));
        SystemSupport.Opened<HFloorsWindow>(WindowUtility.hFloorsWindow);
        Assert.Equal(tower.transform.position.x, camera.position.x, 3);
        Assert.Equal(tower.transform.position.y, camera.position.y, 3);
    }

    // The second saved field was sown long ago, so it is ripe; the chicken has three feeds left.
    [Fact] // jobs 1-4 start with a tap on the unit
    public void ATapGivesTheHandThatHarvestsARipeFieldAndFeedsAHungryAnimal()
    {
        int now = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        EconomySupport.StartIsland(units: units =>
        {
            units["2"]["formulaId"] = LitJson.JsonMapper.ToObject("[\"60\"]");
            units["2"]["crafted"] = now - 100;
            units["3"]["capacity"] = 3;
        });
        SystemSupport.CloseWindows();
        var field = (FieldTile)UnitPool.Instance.GetUnitByReplaceID(2);
        EconomySupport.Wait(1);
        int wheat = Count(20);

        // The tap reaches the field's Clicked, which puts the hand beside it; the hand dragged onto it harvests.
        EconomySupport.Touch(EconomySupport.OnScreen(field));
        Assert.Equal(field.gameObject, Hand.instance.CalledUnit);
        EconomySupport.Drag(EconomySupport.OnScreen(Hand.instance), EconomySupport.OnScreen(field));
        Assert.Equal(wheat + 2, Count(20));
        Assert.Equal(Unit.UnitState.None, field.unitState);

        // The hungry chicken's hand, dragged onto it, feeds it a wheat.
        var chicken = EconomySupport.Unit<Animal>();
        EconomySupport.Touch(EconomySupport.OnScreen(chicken));
        EconomySupport.Drag(EconomySupport.OnScreen(Hand.instance), EconomySupport.OnScreen(chicken));
        Assert.Equal(wheat + 1, Count(20));
        Assert.Equal(Unit.UnitState.Product, chicken.unitState);
    }
}
