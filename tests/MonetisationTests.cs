using System.Collections;
using System.Linq;
using GameDataModel;
using SaveManagerNamespace;
using UnityAds;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MonetisationTests
{
    const int HandfulOfCoins = 278;

    // Job 56: a coins pack bought in the bank (the coins entry of the top panel) gives nothing unless the store says it was paid.
    [Fact]
    public void BankPackIsGrantedOnlyWhenPaid()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openBankCoins");
        var bank = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow).GetComponentInChildren<BankWindow>();
        EngineLoop.Step();
        Assert.True(bank.coinsGrid.activeSelf);
        Assert.Equal(2, bank.setsGrid.childCount);
        var pack = bank.coinsGrid.GetComponentsInChildren<BankItem>().Single(i => i.GetSid() == HandfulOfCoins.ToString());
        Assert.Equal("500", pack.countLabel.text.Trim());
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);
        string uid = User.instance.userID;
        bool Reported(string status) => SystemSupport.ServerState()["orders"]?.AsArray().Any(o => (string)o["uID"] == uid
            && ((string)o["order"]).Contains("\"sid\":\"" + HandfulOfCoins + "\"") && ((string)o["order"]).Contains("\"status\":\"" + status + "\"")) == true;

        SystemSupport.Press(pack);
        Assert.Equal(coins, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.Null(IAPNative.Instance.GetSaveData());
        SystemSupport.WaitFor(() => Reported("0"));

        UnityPurchasing.ApproveNextPurchase();
        SystemSupport.Press(pack);
        Assert.Equal(coins + 500, Stock.instance.GetMaterialCount(Stock.COINS));
        SystemSupport.WaitFor(() => Reported("1"));
    }

    // Job 57: a subscription bought from the bank's subscription button costs gems, pays its bonus at once and its daily bonus once a day.
    [Fact]
    public void SubscriptionPaysItsBonusAndADailyBonusOnce()
    {
        SystemSupport.StartIsland();
        // The start's last window is the rate prompt: the player closes it and what came before.
        SystemSupport.Opened<RateWindow>(WindowUtility.rateWindow);
        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openBankGems");
        var bank = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow);
        SystemSupport.Press(bank.GetComponentInChildren<BankWindow>(), "AnnuityButton");
        SystemSupport.Press(bank, "CloseButton");
        var annuity = SystemSupport.Opened<AnnuityWindow>(WindowUtility.annuityWindow);
        Assert.Equal("$4.99", annuity.actionsView[0].price.text);
        Assert.Equal(2, annuity.chestGrid.childCount);
        int gems = Stock.instance.GetMaterialCount(Stock.GEMS);

        SystemSupport.Press(annuity, "LeftOffer/Buy");
        int afterBuy = gems - 5 + 10;
        Assert.Equal(afterBuy, Stock.instance.GetMaterialCount(Stock.GEMS));
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.annuityWindow));

        WindowManager.instance.AddWindowToQueue(WindowUtility.annuityWindow);
        annuity = SystemSupport.Opened<AnnuityWindow>(WindowUtility.annuityWindow);
        SystemSupport.Press(annuity, "LeftOffer/Get");
        SystemSupport.Press(annuity, "LeftOffer/Get");
        Assert.Equal(afterBuy + 2, Stock.instance.GetMaterialCount(Stock.GEMS));
        Assert.Equal("GrayBttnSmall", annuity.actionsView[0].getButton.normalSprite);

        // The help shows first, the subscriptions come back when it is closed.
        SystemSupport.Press(annuity, "HelpButton");
        SystemSupport.Press(SystemSupport.Opened<AnnuityHelpWindow>(WindowUtility.annuityHelpWindow), "CloseButton");
        SystemSupport.Opened<AnnuityWindow>(WindowUtility.annuityWindow);
    }

    // Job 58: a promo unlocks at its level, is saved with its start, and a bought one leaves the offers.
    [Fact]
    public void PromoOpensAtItsLevelAndLeavesWhenBought()
    {
        SystemSupport.StartIsland(level: 1);
        SystemSupport.WaitFor(() => ActionsFromServer.IsReady);
        EngineLoop.Step();
        SalesManager sales = SalesManager.Instance;
        Assert.DoesNotContain("1_actions", sales._offers.Keys);

        User.instance.LevelUp();
        Assert.Contains("1_actions", sales._offers.Keys);
        SaveManager.instance.SaveGame();
        Assert.Equal("1", (string)SystemSupport.SavedUser()["newActions"]["1"]["sid"]);

        sales.BuyAction("1");
        Assert.DoesNotContain("1_actions", sales._offers.Keys);
        Assert.True(sales._actionsArchive["1"].buyed);
    }

    // Rule of job 58: actions set on the server reach the offers through user/actions.
    [Fact]
    public void ActionsSetOnTheServerAreOffered()
    {
        SystemSupport.Admin("act", "setactions", "actions",
            "{\"actions\":{\"4\":{\"enabled\":\"1\",\"order\":4,\"time\":0,\"duration\":24,\"picture\":\"promo_1\",\"items\":{\"2\":300},"
            + "\"price\":{\"Android\":2},\"type\":0,\"unlock\":{\"quest\":\"\",\"level\":1,\"lto\":99}}}}");
        try
        {
            SystemSupport.StartIsland();
            SystemSupport.WaitFor(() => ActionsFromServer.IsReady);
            EngineLoop.Step();
            Assert.Contains("4_actions", SalesManager.Instance._offers.Keys);
        }
        finally
        {
            SystemSupport.Admin("act", "setactions", "actions", "{}");
        }
    }

    // Job 58: the big sale is offered from its level on, and reaching that level starts the gems sale.
    [Fact]
    public void BigSaleOpensAtItsLevel()
    {
        SystemSupport.StartIsland(level: 4);
        SystemSupport.WaitFor(() => ActionsFromServer.IsReady);
        EngineLoop.Step();
        Assert.DoesNotContain("1_bigsale", SalesManager.Instance._offers.Keys);
        Assert.Equal(0, PrefsManager.GetObj(PrefsTypes.BigSaleRubbyStarted));

        User.instance.LevelUp();
        Assert.Contains("1_bigsale", SalesManager.Instance._offers.Keys);
        Assert.True(Advertising.AdvertisingEvents.Instance.EventIsStarted(Advertising.AdvertisingType.BIGSALE));
        Assert.InRange(UnixTime.instance.GetNowTime() - (int)PrefsManager.GetObj(PrefsTypes.BigSaleRubbyStarted), 0, 5);
    }

    // Job 58: the big sale window, opened by its name, lists the offered sale's items and sells one for its new gem price.
    [Fact]
    public void BigSaleSellsAnItemForGems()
    {
        StartWithSales();
        WindowManager.instance.AddWindowToQueue(WindowUtility.bigsaleWindow);
        var sale = SystemSupport.Opened<BigsaleWindow>(WindowUtility.bigsaleWindow);
        Assert.Equal("Big sale", sale.titleLabel.text);
        var item = sale.grid.GetComponentsInChildren<BigsaleItem>().Single();
        Assert.Equal("Statue", item.titleLabel.text);
        Assert.Equal("20", item.oldPriceLabel.text);
        int gems = Stock.instance.GetMaterialCount(Stock.GEMS);
        int statues = Stock.instance.GetMaterialCount(66);

        SystemSupport.Press(item);
        Assert.Equal(gems - 10, Stock.instance.GetMaterialCount(Stock.GEMS));
        Assert.Equal(statues + 1, Stock.instance.GetMaterialCount(66));
    }

    static void StartWithSales()
    {
        SystemSupport.StartIsland();
        SystemSupport.WaitFor(() => ActionsFromServer.IsReady);
        EngineLoop.Step();
        SystemSupport.CloseWindows();
    }

    // Job 58: a promo shown in its window pays its items only when the store says it was paid, and a paid one leaves the offers.
    [Fact]
    public void PromoIsRewardedOnlyWhenPaid()
    {
        StartWithSales();
        WindowManager.instance.helper.OpenActionWindow("1");
        var promo = SystemSupport.Opened<PromoWindow>(WindowUtility.promoWindow);
        Assert.Equal("x1000", promo.grid.GetComponentInChildren<UIPromoItem>().transform.Find("Count").GetComponent<UILabel>().text);
        int coins = Stock.instance.GetMaterialCount(Stock.COINS);

        SystemSupport.Press(promo, "BuyButton");
        Assert.Equal(coins, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.Contains("1_actions", SalesManager.Instance._offers.Keys);

        UnityPurchasing.ApproveNextPurchase();
        SystemSupport.Press(promo, "BuyButton");
        Assert.Equal(coins + 1000, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.DoesNotContain("1_actions", SalesManager.Instance._offers.Keys);
        Assert.True(SalesManager.Instance._actionsArchive["1"].buyed);
    }

    // Rule of job 58: an action opens the window of its kind; the premium window counts down its offer's time.
    [Fact]
    public void AnActionOpensTheWindowOfItsKind()
    {
        StartWithSales();
        WindowManager.instance.helper.OpenActionWindow("3");
        var premium = SystemSupport.Opened<PremiumSaleWindow>(WindowUtility.premiumSaleWindow);
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.promoWindow));
        Assert.StartsWith("23:59:", premium.leftTimeLabel.text);
        Assert.Equal("Coins", premium.titleDecorLabel.text);
    }

    // Job 58: a building sale shows its building and gives it only when paid.
    [Fact]
    public void BuildingSaleGivesTheBuildingWhenPaid()
    {
        StartWithSales();
        WindowManager.instance.helper.OpenActionWindow("4");
        var sale = SystemSupport.Opened<BuildingSaleWindow>(WindowUtility.buildingSaleWindow);
        Assert.Equal("Bakery", sale.titleLabel.text);
        Assert.StartsWith("23:59:", sale.leftTimeLabel.text);
        int bakeries = Stock.instance.GetMaterialCount(97);

        SystemSupport.Press(sale, "BuyButton");
        Assert.Equal(bakeries, Stock.instance.GetMaterialCount(97));
        UnityPurchasing.ApproveNextPurchase();
        SystemSupport.Press(sale, "BuyButton");
        Assert.Equal(bakeries + 1, Stock.instance.GetMaterialCount(97));
        Assert.DoesNotContain("4_actions", SalesManager.Instance._offers.Keys);
    }

    // Job 58: the top panel's sale scroll shows each offer with its countdown, the cross-promotion and the big sale too.
    [Fact]
    public void SaleScrollShowsEachOffer()
    {
        StartWithSales();
        var presenter = UnityEngine.Object.FindObjectOfType<SalesPresenter>();
        EngineLoop.Step();
        Assert.Equal(new[] { "1_actions", "1_bigsale", "2_actions", "3_actions", "4_actions" }, presenter.SaleScrollItems.Select(i => i.sid + "_" + i.actType).OrderBy(s => s));
        var promo = presenter.SaleScrollItems.Single(i => i.sid == "1" && i.actType == "actions");
        Assert.InRange(promo.leftTime, 47 * 3600, 48 * 3600);
        Assert.Equal(TimeConverter.timeToDays(promo.leftTime + 1), promo.transform.Find("Label").GetComponent<UILabel>().text);
        EconomySupport.Wait(2);
        Assert.Equal(5, presenter.SaleScrollItems.Count);
    }

    // Job 58: a tap on an offer of the sale scroll opens the bank on its special section with that offer first; the offer's buy
    // button asks the store, and an unpaid purchase gives nothing and leaves the offer.
    [Fact]
    public void SaleScrollTapShowsTheOfferInTheBank()
    {
        StartWithSales();
        var presenter = UnityEngine.Object.FindObjectOfType<SalesPresenter>();
        EngineLoop.Step();
        GoalsSupport.Tap(presenter.SaleScrollItems.Single(i => i.sid == "4" && i.actType == "actions"));
        var bank = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superBankWindow);
        var offer = bank.GetComponentsInChildren<SpecialOffers.SpecialOffer>().First();
        Assert.Equal(4, offer.ActionID);
        int bakeries = Stock.instance.GetMaterialCount(97);

        GoalsSupport.Tap(offer.transform.Find("General/Buy").GetComponent<UIButton>());
        Assert.Equal(bakeries, Stock.instance.GetMaterialCount(97));
        Assert.Contains("4_actions", SalesManager.Instance._offers.Keys);
    }

    // Job 60: the cross-promotion, opened by its name with its offer, gives its items once its store page is opened, and leaves the offers.
    [Fact]
    public void CrossSaleGivesItsItemsForAVisit()
    {
        StartWithSales();
        WindowManager.instance.AddWindowToQueue(WindowUtility.crossSaleWindow, WindowPriority.Normal, new Hashtable { { "promoId", "2" } });
        var cross = SystemSupport.Opened<CrossSaleWindow>(WindowUtility.crossSaleWindow);
        Assert.Equal("Our other island", GoalsSupport.Field<UILabel>(cross, "titleLabel").text);
        Assert.Equal("x5", GoalsSupport.Field<UILabel>(cross, "rewardCountLabel").text);
        int gems = Stock.instance.GetMaterialCount(Stock.GEMS);

        SystemSupport.Press(cross, "MoveButton");
        Assert.Equal(gems + 5, Stock.instance.GetMaterialCount(Stock.GEMS));
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.crossSaleWindow));
        Assert.DoesNotContain("2_actions", SalesManager.Instance._offers.Keys);
    }

    // Job 59: with no ad ready, asking for a rewarded video neither rewards nor counts a view.
    [Fact]
    public void NoRewardWithoutAnAd()
    {
        SystemSupport.StartIsland();
        AdsManager ads = AdsManager.Instance;
        bool? rewarded = null;
        Assert.False(ads.IsReady());
        ads.ShowAds("rewardedVideo", success => rewarded = success);
        EngineLoop.Run(10);
        Assert.Null(rewarded);
        Assert.Equal(0, ads.WatchAddCounter);
        Assert.False(ads.IsLimitRiched);
    }

    // Rule of job 59: five views a day are the limit; a new day starts the count again.
    [Fact]
    public void AdViewsAreLimitedPerDay()
    {
        SystemSupport.StartIsland(edit: save =>
        {
            PrefsManager.SetObj(PrefsTypes.WatchAddCounter, 5);
            PrefsManager.SetObj(PrefsTypes.AdsTimeCheckPoint, 1);
        });
        Assert.Equal(0, AdsManager.Instance.WatchAddCounter);
        AdsManager.Instance.WatchAddCounter = 4;
        Assert.False(AdsManager.Instance.IsLimitRiched);
        AdsManager.Instance.WatchAddCounter = 5;
        Assert.True(AdsManager.Instance.IsLimitRiched);
        Assert.Equal(5, PrefsManager.GetObj(PrefsTypes.WatchAddCounter));
    }

    // The program's start on the treasure island 692, which holds the cinemas and the cloud promoter, with the start's windows closed.
    static void StartOnTheTreasureIsland()
    {
        SystemSupport.StartIsland(edit: save => PrefsManager.SetObj(PrefsTypes.LastSceneName, "692"));
        GoalsSupport.Settle();
        // The friends' gifts come half a second after the daily bonus.
        EconomySupport.Wait(0.5f);
        SystemSupport.CloseWindows();
    }

    // Job 59: with an ad loaded, a tap on the cinema opens the watch window with a row for each material it may give;
    // the stand-in has no video to play, so the watch button gives no chests and counts no view.
    [Fact]
    public void CinemaShowsItsRewardsButGivesNothingWhenTheAdFails()
    {
        StartOnTheTreasureIsland();
        UnityEngine.Advertisements.Advertisement.LoadAd();
        EconomySupport.Touch(EconomySupport.OnScreen(UnitsManager.instance.FindBySid(81)));
        var window = SystemSupport.Opened<WatchAddWindow>(WindowUtility.watchAddWindow);
        var pools = GameData.GetModel<WatchAddDataModel>().GetData(81).currentPools;
        var rows = window.GetComponentsInChildren<CinemaRewardItem>();
        Assert.NotEmpty(rows);
        Assert.Equal(pools.SelectMany(p => p.poolMaterials).Select(m => m.SID).Distinct(), rows.Select(r => r.RewardVO.sid));
        int coins = Stock.instance.GetMaterialCount(Stock.COINS), gems = Stock.instance.GetMaterialCount(Stock.GEMS);

        SystemSupport.Press(window, "WatchAddButton");
        EconomySupport.Wait(0.5f);
        Assert.Empty(window.GetComponentsInChildren<WatchAddRewardItem>());
        Assert.Equal(0, AdsManager.Instance.WatchAddCounter);
        SystemSupport.Press(window, "CloseButton");
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.watchAddWindow));
        Assert.Equal(coins, Stock.instance.GetMaterialCount(Stock.COINS));
        Assert.Equal(gems, Stock.instance.GetMaterialCount(Stock.GEMS));
    }

    // Job 60: a tap on the cloud promoter opens the cross-promotion window; its button opens the promoted game's store page.
    [Fact]
    public void CloudPromoterOpensThePromotedGamesStorePage()
    {
        StartOnTheTreasureIsland();
        var urls = new System.Collections.Generic.List<string>();
        Debug.Logged += (type, text) => { if (text.StartsWith("OpenURL: ")) urls.Add(text.Substring(9)); };
        EconomySupport.Touch(EconomySupport.OnScreen(UnitsManager.instance.FindBySid(766)));
        var promo = SystemSupport.Opened<PromotionWindow>(WindowUtility.promotionWindow);
        Assert.Equal(Lang.localeDictionary["flash:1478515582601"], promo.mainLabel.text);

        SystemSupport.Press(promo, "PlayButton");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.drasarex.GoldenFrontier", Assert.Single(urls));
    }
}
