using System.Collections;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Workers;
using Xunit;

public class GapsTests
{
    static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

    static T Opened<T>(string name) where T : Window => WindowManager.instance.GetWindow<T>(name);

    #region Island economy and building

    [Fact] // job 22
    public void TheHeroWalksToTheTappedCell()
    {
        GapsSupport.StartIsland(units: units => EconomySupport.Put(units, 10, Stock.MainHero, 12, 3));
        var hero = EconomySupport.Unit<PersonageModel>();
        Assert.Equal(new[] { hero.GetComponent<TechnoController>() }, WorkersController.instance.GetPersonages());

        GapsSupport.TapGround(new Vector2(12, 6));
        Assert.True(hero.GetComponent<Walk>().IsWalked);
        EconomySupport.Wait(5);
        Assert.Equal(new Vector2(12, 6), hero.replace.positionInGrid);
    }

    #endregion

    #region Daily rewards

    [Fact] // job 35
    public void EverydayBonusCardPaysTheDaysCoinsOnceTheCardsAreDealt()
    {
        GapsSupport.StartIsland();
        SystemSupport.CloseWindows();
        int coins = Count(Stock.COINS);

        WindowManager.instance.AddWindowToQueue(WindowUtility.everydayBonusWindow, WindowPriority.Normal,
            new Hashtable { { PrefsTypes.DayNumber.ToString(), 3 } });
        var open = Opened<EverydayBonusWindow>(WindowUtility.everydayBonusWindow);
        var take = GoalsSupport.Field<GameObject>(open, "takeButton").GetComponent<UIButton>();
        Assert.Equal(5, open.GetComponentsInChildren<EverydayBonusItem>().Length);
        Assert.False(take.isEnabled);
        EconomySupport.Wait(3.6f);
        Assert.True(take.isEnabled);

        open.TakeBonus();
        Assert.Equal(coins + 60, Count(Stock.COINS));
        Assert.Equal(UnixTime.instance.GetTommorowTime(), (int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint));
    }

    #endregion

    #region Social

    [Fact] // job 42
    public void InvitingFromAFreeFriendSlotAsksToSignInWhileNobodyIsSignedIn()
    {
        GapsSupport.StartIsland();
        GoalsSupport.Window<LoginNoticeWindow>(WindowUtility.loginNoticeWindow);
        var slot = SystemSupport.Wired<FriendScrollItem>(false);
        slot.gameObject.SetActive(true);

        slot.SendMessage("OnClick");
        Assert.False(FacebookManager.IsLoggedToFB);
        Assert.True(WindowManager.instance.IsWindowInQueue(WindowUtility.loginNoticeWindow));
    }

    #endregion

    #region Travel and events

    [Fact] // job 49
    public void CaveExpeditionTakesItsRequirementAndPaysItsRewardAfterItsTime()
    {
        GapsSupport.StartIsland(save => save["stock"]["20"] = 2, units => EconomySupport.Put(units, 20, 79, 12, 3));
        var cave = EconomySupport.Unit<CavesUnit>();
        // The window's rows and booster panel; a reward row's chance bars are art.
        var prefab = GoalsSupport.Window<CavesWindow>(WindowUtility.cavesWindow);
        GoalsSupport.SetField(prefab, "ItemPrefab", GoalsSupport.Prefab<Caves.Item>());
        var reward = GoalsSupport.Prefab<Caves.Reward>();
        foreach (var chance in new[] { "lowChance", "medChance", "highChance" })
            GoalsSupport.SetField(reward, chance, new Texture2D(8, 8));
        GoalsSupport.SetField(prefab, "RewardPrefab", reward);
        GoalsSupport.Part<Caves.Booster>(prefab, "booster");

        cave.Clicked();
        var window = Opened<CavesWindow>(WindowUtility.cavesWindow);
        Assert.True(window.gameObject.activeSelf);
        GoalsSupport.Field<UIGrid>(window, "GridItems").GetComponentInChildren<Caves.Item>().OnGiveButtonClick();
        Assert.Equal(0, Count(20));
        window.CompleteWindow();
        Assert.Equal(Unit.UnitState.Product, cave.unitState);

        EconomySupport.Wait(601);
        Assert.Equal(Unit.UnitState.NeedCollect, cave.unitState);
        int coins = Count(Stock.COINS);
        cave.Clicked();
        Assert.Equal(coins + 50, Count(Stock.COINS));
        Assert.Equal(2, cave.capacity);
    }

    [Fact] // job 51
    public void EventShopSellsItsLanternForEventCurrencyUpToItsLimit()
    {
        GapsSupport.StartIsland(save => save["stock"]["828"] = 25);
        var window = GoalsSupport.Window<EventShopWindow>(WindowUtility.eventShopWindow);
        window.grid = GoalsSupport.Field<UIGrid>(window, "shopGrid").gameObject;
        GoalsSupport.Part<NGUIScrollArrow>(window, "ScrollArrows");
        // The shop's row: its labels each in a holder of their own, which the row shows or hides.
        var row = GoalsSupport.Prefab<EventShopItem>();
        GoalsSupport.SetField(row, "clickTip", row.gameObject.AddComponent<ClickTipOnCollider>());
        GoalsSupport.SetField(window, "eventShopItemPrefab", row.gameObject);

        Object.FindObjectOfType<ButtonManager>().OpenWindow(OpenWindowFromPanel.OpenEventShop);
        var lantern = Opened<EventShopWindow>(WindowUtility.eventShopWindow).GetComponentsInChildren<EventShopItem>().Last();
        lantern.BuyEventShopItem();
        Assert.Equal(15, Count(Stock.WINTER_SPIRIT));
        Assert.Equal(1, Count(101));
        Assert.True(GoalsSupport.Field<UILabel>(lantern, "soldOutLabel").transform.parent.gameObject.activeSelf);
        Assert.False(GoalsSupport.Field<UILabel>(lantern, "priceButtonLabel").transform.parent.gameObject.activeSelf);
    }

    [Fact] // job 55
    public void BarterHutOpensItsWindowAndSwapsWheatForApples()
    {
        GapsSupport.StartIsland(save => save["stock"]["20"] = 6,
            units => { EconomySupport.Put(units, 20, 93, 12, 3); units["20"]["level"] = 1; });
        var hut = EconomySupport.Unit<Barter>();
        GoalsSupport.Window<Window>(WindowUtility.barterWindow);
        hut.OpenWindow();
        var window = Opened<Window>(WindowUtility.barterWindow);
        Assert.True(window.gameObject.activeSelf);

        // BarterWindow is missing: a row of it, for the hut's offer.
        var row = EconomySupport.Part<BarterItem>();
        row.transform.SetParent(window.transform);
        row.WantItem.itemSprite.gameObject.AddComponent<ClickTipOnCollider>();
        row.OffersItem.itemSprite.gameObject.AddComponent<ClickTipOnCollider>();
        int apples = Count(22);
        row.Init(GameData.GetModel<GameDataModel.BarterDataModels>().GetBarter(1));
        row.Exchange();
        row.Exchange();
        Assert.Equal(1, Count(20));
        Assert.Equal(apples + 2, Count(22));
    }

    #endregion
}
