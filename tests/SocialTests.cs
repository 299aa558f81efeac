/*
 * Exercises the social features on a started island: the friends list and panel, visits to a
 * friend's island and back, guest actions and daily friend bonuses, Facebook login and save sync,
 * prestige and rating leaderboards, and game-service scores and achievements. Each test starts
 * through SystemSupport.StartIsland and advances the game by stepping frames with EngineLoop and
 * TestGame.RunUntil. Results are read from manager instances, from PlayerPrefs through
 * PrefsManager, and from the server's saves looked up by device id. Server round trips are awaited
 * with WaitFor or WaitForServerCoins, and scene changes with SystemSupport.Travel or the visit
 * helper below.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// The device id doubles as the player's uID on the server, so ServerSave(Me) and the prestige
    /// lookup read this device's own pushed data.
    /// </summary>
    static string Me => SystemInfo.deviceUniqueIdentifier;

    // Runs the scene change that the action starts (through the transit scene) until the new island has loaded.
    // Jobs 38, 39: the top panel's friends entry slides out the panel with Mery's row; her row visits her island, the map brings the player home.
    [Fact]
    public void FriendPanelListsMeryAndHerRowVisitsHerIslandAndTheMapBringsThePlayerHome()
    {
        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("switchFriendPanel");
        Assert.True(InterfaceManager.instance.friendPanelOn);
        var rows = InterfaceManager.instance.friendPanel.GetComponentsInChildren<FriendScrollItem>();
        // Single on a non-null Id both picks the friend row and fails if more than one row carries
        // an id; rows without an id are passed over.
        var mery = rows.Single(r => r.Id != null);
        Assert.Equal("1", mery.Id);
        Assert.Equal(Lang.GetTitle(139), mery.nameLabel.text);

        // The row's OnClick starts the scene change, and Travel steps frames until
        // LoadManager.SceneLoad fires for the new island.
        SystemSupport.Travel(() => mery.SendMessage("OnClick"));
        Assert.Equal("277", SceneManager.GetActiveScene().name);
        Assert.True(WorldManager.instance.IsFriendWorld);
        Assert.Equal("1", FriendData.instance.fbId);
        // The friend's world is keyed "277" in unitData, the same as the loaded scene's name, and
        // holds eight units here.
        Assert.Equal(8, WorldManager.instance.unitData["277"].Count);

        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openMap");
        var map = SystemSupport.Opened<TravelWindow>(WindowUtility.travelWindow);
        // The home entry is found by name among the map's territories; its OnClick travels back to
        // the own island, scene "150".
        SystemSupport.Travel(() => map.territories.Single(t => t.name == "HomeButton").SendMessage("OnClick"));
        Assert.Equal("150", SceneManager.GetActiveScene().name);
        Assert.False(WorldManager.instance.IsFriendWorld);
    }

    // Job 39: a friend's island is the world that the friend's game pushed, with its units.
    [Fact]
    public void VisitingAFriendLoadsTheWorldThatTheFriendsGamePushed()
    {
        SystemSupport.StartIsland(level: 3);
        // The id is captured before the restart, so the visit below asks for the same uID whose
        // pushed save the wait has confirmed.
        string friend = Me;
        // The own island's unit count becomes the expected count on the friend's island, because
        // the visited save is this player's own push.
        int units = WorldManager.instance.unitData["150"].Count;
        SocialNetworking.instance.SyncUserDataWebRequest();
        // Polls until the server's save for that uID has a "worlds" key; a missing save gives
        // null, which keeps the wait going.
        SystemSupport.WaitFor(() => SystemSupport.ServerSave(friend) is JsonData save && save.Keys.Contains("worlds"));

        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.Travel(() => TravelManager.instance.LoadFriendDataWebRequest(friend, friend));

        Assert.Equal("277", SceneManager.GetActiveScene().name);
        Assert.True(WorldManager.instance.IsFriendWorld);
        Assert.Equal(units, WorldManager.instance.unitData["277"].Count);
    }

    // Job 38: friends list
    [Fact]
    public void FriendsListHoldsMeryWhileNobodyIsSignedInAndKeepsHerGuestActions()
    {
        SystemSupport.StartIsland();
        EngineLoop.Step();

        var friends = FriendsManager.GetFriendsData();
        // With no Facebook login, the list holds only the built-in friend keyed "1".
        Assert.Equal(new[] { "1" }, friends.Keys);
        Assert.Equal(Lang.GetTitle(139), friends["1"].aka);
        Assert.False(FacebookManager.IsLoggedToFB);
        // SaveFriendData writes the list to PlayerPrefs, and the stored JSON gives friend "1" five
        // free gifts.
        FriendsManager.instance.SaveFriendData();
        Assert.Equal(5, (int)JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.friends).ToString())["1"]["freeGifts"]);
    }

    [Fact]
    public void FriendsFromFacebookJoinTheListOnlyWhenTheServerKnowsTheirLevel()
    {
        SystemSupport.StartIsland();
        // Pushes a level-7 save for one of the two Facebook ids; the other id gets no server save
        // at all.
        SystemSupport.Post("ctr", "sync", "act", "push", "uID", "fb-friend-7", "data", "{\"user\":{\"level\":7}}");
        EngineLoop.Step();
        bool read = false;
        // The handler is subscribed before the read starts, so a quick finish is not missed.
        FriendsManager.instance.ReadFriendsFromServerFinished += () => read = true;
        foreach (var id in new[] { "fb-friend-7", "fb-friend-none" })
            FacebookManager.instance.facebookFriends[id] = new FacebookFriendData { uid = id, aka = id, photoLink = "" };

        // ReadAppFriends is non-public, so it is invoked on the manager's instance through
        // reflection.
        typeof(FriendsManager).GetMethod("ReadAppFriends", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(FriendsManager.instance, null);
        TestGame.RunUntil(() => read, 300);

        var friends = FriendsManager.GetFriendsData();
        Assert.Equal(7, friends["fb-friend-7"].level);
        // The id with no server save is left out, while the built-in friend "1" stays in the list.
        Assert.False(friends.ContainsKey("fb-friend-none"));
        Assert.True(friends.ContainsKey("1"));
    }

    // From the own island to Mery's through the transit scene, as a tap on her in the friends list does.
    static void VisitMery()
    {
        SystemSupport.StartIsland(level: 3);
        bool loaded = false;
        System.Action onLoad = () => loaded = true;
        // The handler is kept in a local so the finally block can remove it; otherwise it would
        // stay attached to the static event in later tests.
        LoadManager.SceneLoad += onLoad;
        try
        {
            // This is the request that a tap on the friend's row makes, with id "1" passed as both
            // arguments.
            TravelManager.instance.LoadFriendDataWebRequest("1", "1");
            SystemSupport.WaitFor(() => loaded);
        }
        finally
        {
            LoadManager.SceneLoad -= onLoad;
        }
    }

    // Job 40: the guest actions on Mery's island (a click on each unit's bubble) use the free ones first; the fifth pays the
    // tier's reward in its window, whose close shows the guest bonus track.
    [Fact]
    public void GuestActionsOnMerysIslandUseTheFreeOnesFirstAndPayAtTheTarget()
    {
        VisitMery();
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        int coins = Stock.instance.GetMaterialCount(2), guestItems = Stock.instance.GetMaterialCount(5);

        // ToList fixes which units carry a BonusItem before any click runs, so bubbles changed by
        // the clicks do not alter the set being clicked.
        foreach (var unit in Object.FindObjectsOfType<Unit>().Where(u => u.GetComponentInChildren<BonusItem>() != null).ToList())
            unit.Clicked();

        // The free guest actions drop to zero while material 5 stays unchanged, which shows the
        // free actions were spent before any paid item.
        Assert.Equal(0, Stock.instance.freeGuestAction);
        Assert.Equal(guestItems, Stock.instance.GetMaterialCount(5));
        Assert.True(Stock.instance.GetMaterialCount(2) >= coins + 5);
        var reward = SystemSupport.Opened<GetGuestRewardWindow>(WindowUtility.getGuestRewardWindow);
        Assert.Single(reward.GetComponentsInChildren<GuestActionRewardItem>());
        // Reaching the target sets the guest checkpoint to tomorrow's time.
        Assert.Equal(UnixTime.instance.GetTommorowTime(), (int)PrefsManager.GetObj(PrefsTypes.GuestTimeCheckpoint));

        // Closing the reward window is what brings up the guest bonus track.
        SystemSupport.Press(reward, "CloseButton");
        var track = SystemSupport.Opened<GuestActionRewardWindow>(WindowUtility.guestActionRewardWindow);
        Assert.Equal("5/5", GoalsSupport.Field<UILabel>(track, "progressBarStatusLabel").text);
        SystemSupport.Press(track, "TakeButton");
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.guestActionRewardWindow));
    }

    // Job 41: the first visit of the day gives a flask per friend and shows them in the friends bonus window.
    [Fact]
    public void FirstVisitOfTheDayGivesAFlaskPerFriendInTheFriendsBonusWindow()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        // Two seconds of game time let the start grant the flasks (material 312) and move the
        // daily checkpoint to tomorrow.
        EconomySupport.Wait(2);
        Assert.Equal(5, Stock.instance.GetMaterialCount(312));
        Assert.Equal(UnixTime.instance.GetTommorowTime(), (int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint));
        // The windows in front of it (the rate prompt, the sales, the calendar) are closed as a player would.
        for (int i = 0; i < 20 && !WindowManager.instance.IsWindowOpen(WindowUtility.friendsBonusWindow); i++)
        {
            if (!WindowManager.instance.IsQueueEmpty())
                WindowManager.instance.WindowsQueue[0].Window.CloseWindow();
            TestGame.RunUntil(() => true, 30);
        }

        var window = SystemSupport.Opened<FriendsBonusWindow>(WindowUtility.friendsBonusWindow);
        var row = Assert.Single(window.GetComponentsInChildren<FriendsBonusItem>());
        Assert.Equal(Lang.GetTitle(139), GoalsSupport.Field<UILabel>(row, "label").text);
        // The counter label is read after 1.2 s more, when it shows 5, the same count as the 312
        // flasks checked above.
        EconomySupport.Wait(1.2f);
        Assert.Equal("5", GoalsSupport.Field<UILabel>(window, "counterLabel").text);
    }

    /// <summary>
    /// Polls this device's server save until its coins (stock "2") equal the count. Each test seeds
    /// its own count (4301, 4302, 4402), so the wait ends only on that test's push.
    /// </summary>
    static void WaitForServerCoins(int coins)
    {
        SystemSupport.WaitFor(() => SystemSupport.ServerSave(Me) is JsonData save && save.Keys.Contains("stock") && (int)save["stock"]["2"] == coins);
    }

    // Job 43: Facebook login
    [Fact]
    public void FacebookLoginThatIsCancelledLeavesNobodySignedInAndSyncsTheSave()
    {
        SystemSupport.StartIsland(level: 3, edit: save => save["stock"]["2"] = 4301);

        // Initialization leaves nobody signed in, yet the save reaches the server, as the coin
        // wait confirms.
        FacebookManager.instance.FacebookInitialization();
        WaitForServerCoins(4301);

        Assert.False(FacebookManager.IsLoggedToFB);
        Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
        Assert.True(string.IsNullOrEmpty(SocialNetworking.instance.userData.platformId));
    }

    // Job 44: prestige ranking
    [Fact]
    public void PrestigeCountsPlacedUnitsAndPrestigeItemsAndRanksThePlayerOnTheServer()
    {
        // Seeds 7 of material 1018, which counts toward prestige, and 4402 coins to mark this
        // test's push.
        SystemSupport.StartIsland(level: 3, edit: save => { save["stock"]["2"] = 4402; save["stock"]["1018"] = 7; });
        var prestige = PrestigeManager.instance;
        int answers = 0;
        bool success = false;
        // Counts the prestige responses: the first follows the unit load, the second follows
        // AskPrestigeRating.
        prestige.OnPrestigeResponse += (ok, e) => { answers++; success = (bool)ok; };
        GoalsSupport.UnitsLoaded();
        TestGame.RunUntil(() => answers == 1, 300);
        // For each prestige entry, its value is multiplied by the number of placed units of that
        // key across all worlds, with absent keys counting as 0, and the 7 of material 1018 is
        // added. For example, an entry worth 2 with 3 units gives 6, and 6 + 7 = 13.
        int expected = GameData.GetModel<GameDataModel.PrestigeDataModel>().GetList()
            .Sum(p => p.Value * WorldManager.instance.GetCountUnitsInAllWorlds().GetValueOrDefault(p.Key)) + 7;
        Assert.Equal(expected, prestige.MyPrestige);
        Assert.Equal(expected, (int)PrefsManager.GetObj(PrefsTypes.Prestige));
        // Three more of material 1018 raise the expected prestige by 3.
        Stock.instance.Add(1018, 3);
        expected += 3;

        SocialNetworking.instance.SyncUserDataWebRequest();
        // The rating is requested only after the server holds the pushed save, which carries the
        // +3 that the assertion below expects.
        WaitForServerCoins(4402);
        prestige.AskPrestigeRating();
        TestGame.RunUntil(() => answers == 2, 300);
        Assert.True(success);

        // The player's entry in the rating is found by device id; its Rating must equal the local
        // total and its Rank must equal MyRank.
        var me = PrestigeManager.PrestigeData.Values.Single(p => p.Id == Me);
        Assert.Equal(expected, me.Rating);
        Assert.Equal(me.Rank, prestige.MyRank);
    }

    // Job 42: the invite window (opened by its name) lays out a page of empty friend slots while nobody is signed in to
    // Facebook, and its invite asks Facebook, which leaves the player signed out.
    [Fact]
    public void InviteWindowShowsEmptySlotsAndItsInviteLeavesThePlayerSignedOut()
    {
        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        // The window is queued by name with a content table; its "text" entry is what the
        // description label shows below.
        WindowManager.instance.AddWindowToQueue("CallFriendsWindow", WindowPriority.Normal,
            new System.Collections.Hashtable { { "text", "invite" }, { "title", "title" }, { "message", "message" } });
        var window = SystemSupport.Opened<CallFriendsWindow>("CallFriendsWindow");
        EngineLoop.Step();
        var slots = window.GetComponentsInChildren<CallFriendItem>();
        // There are eight slots, and each slot's button is hidden while no one is signed in.
        Assert.Equal(8, slots.Length);
        Assert.All(slots, slot => Assert.False(slot.button.activeSelf));
        Assert.Equal("invite", window.descriptionLabel.text);

        var errors = new List<string>();
        // Collects errors and exceptions logged only during the invite press; the finally block
        // detaches the handler.
        System.Action<LogType, string> onLog = (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        Debug.Logged += onLog;
        try
        {
            SystemSupport.Press(window, "CallAllButton");
            EngineLoop.Step();
        }
        finally
        {
            Debug.Logged -= onLog;
        }

        Assert.Empty(errors);
        Assert.False(FacebookManager.IsLoggedToFB);
        Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
    }

    // Job 43: the account's save of another device (found by the login's user/link) is listed in the sync window beside the
    // current one; the chosen one is loaded.
    [Fact]
    public void SyncWindowLoadsTheChosenSaveOfTheAccountsOtherDevice()
    {
        SystemSupport.StartIsland(level: 3, edit: save => save["stock"]["2"] = 4302);
        // Keeps the first start's device id; its save with 4302 coins is pushed and linked to key
        // fb-43 before the restart.
        string other = Me;
        SocialNetworking.instance.SyncUserDataWebRequest();
        WaitForServerCoins(4302);
        SystemSupport.Post("ctr", "user", "act", "link", "uID", other, "fk", "fb-43");

        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        // The link call for the current device with the same key returns the server reply that the
        // sync window turns into its rows.
        SyncManager.instance.OpenSyncWindow(SystemSupport.Post("ctr", "user", "act", "link", "uID", Me, "fk", "fb-43").ToJson());
        var window = SystemSupport.Opened<GameSyncWindow>(WindowUtility.gameSyncWindow);
        EngineLoop.Step();
        var rows = window.GetComponentsInChildren<SyncItem>();
        // Ordering by text length puts "500" (3 characters) before "4302" (4) whatever the row
        // order, so both saves must be listed.
        Assert.Equal(new[] { "500", "4302" }, rows.Select(r => r.coinsCount.text).OrderBy(c => c.Length));
        Assert.All(rows, r => Assert.Equal("20", r.gemsCount.text));

        // Choosing the 4302 row and then pressing OK loads that save through a scene change, which
        // Travel waits for.
        SystemSupport.Press(rows.Single(r => r.coinsCount.text == "4302"), "Button");
        SystemSupport.Travel(() => SystemSupport.Press(window, "OkButton"));

        Assert.Equal(4302, Stock.instance.GetMaterialCount(2));
    }

    // Jobs 44, 43: the top panel's prestige entry opens the rating window at its prestige section with its two tabs;
    // while nobody is signed in it asks for a Facebook login, whose cancel leaves the player signed out.
    [Fact]
    public void PrestigeSectionShowsItsTabsAndAsksForALogin()
    {
        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openPrestigeWindow");
        var login = SystemSupport.Opened<LoginNoticeWindow>(WindowUtility.loginNoticeWindow);
        EngineLoop.Step();
        // The true flag includes inactive objects, so the prestige section and its tabs are found
        // even when they are not active.
        var section = WindowManager.instance.GetWindow(WindowUtility.superRatingWindow)
            .GetComponentInChildren<UI.Windows.SuperRatingWindow.PrestigeWindow.PrestigeWindow>(true);
        var tabs = section.GetComponentsInChildren<UI.Windows.SuperRatingWindow.PrestigeWindow.PrestigeWindowTab>(true);
        // The two tab titles must match these two locale entries, in this order.
        Assert.Equal(new[] { Lang.localeDictionary["flash:1544020166809"], Lang.localeDictionary["flash:1521539470553"] },
            tabs.Select(t => GoalsSupport.Field<UILabel>(t, "title").text));
        Assert.Equal(Lang.localeDictionary["flash:1477491163779"], login.messageLabel.text);

        // The notice's button asks Facebook for a login; after the cancel, the notice is closed,
        // nobody is signed in and NeedConnectFb stays 0.
        SystemSupport.Press(login, "button");

        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.loginNoticeWindow));
        Assert.False(FacebookManager.IsLoggedToFB);
        Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
    }

    // Job 45: rating competition
    [Fact]
    public void RatingEntryAsksForAFacebookLoginWhileNobodyIsSignedIn()
    {
        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();

        SystemSupport.PressPanel("openGameRatingWindow");

        SystemSupport.Opened<LoginNoticeWindow>(WindowUtility.loginNoticeWindow);
        // While signed out, the rating entry stops at the login notice and the points window stays
        // closed.
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.pointsWindow));
    }

    // The leaderboard that the rating manager opens lists the room's players, the player's row with its points.
    [Fact]
    public void RatingPutsThePlayerInARoomAndItsPointsReachTheLeaderboard()
    {
        SystemSupport.StartIsland(level: 3);
        GoalsSupport.UnitsLoaded();
        SystemSupport.CloseWindows();
        var rating = GameRatingManager.instance;
        rating.GetRoomByFkFromServer();
        // Waits up to 300 frames for a room id; windows opened by joining the room are closed
        // afterwards.
        TestGame.RunUntil(() => !string.IsNullOrEmpty(rating.currentRoomId), 300);
        SystemSupport.CloseWindows();
        Assert.Equal(1, rating.currentRoomLevel);

        rating.RatingStockPushWebRequest(10);
        EngineLoop.RealTime = true;
        EngineLoop.Run(15); // the kick is sent without waiting for its answer
        rating.OpenLeaderboardWindow();
        var board = SystemSupport.Opened<LeaderboardWindow>(WindowUtility.leaderboardWindow);

        var rows = board.GetComponentsInChildren<LeaderboardItem>();
        // There is one row per player score in the room, and one of the rows shows the 10 pushed
        // points.
        Assert.Equal(rating.playersScore.Count, rows.Length);
        Assert.Contains(rows, r => GoalsSupport.Field<UILabel>(r, "scoreLabel").text == "10");
    }

    // Job 46: Play Games achievements and leaderboards
    [Fact]
    public void PlayGamesScoresAreKeptAndSavedWhileTheSignInFails()
    {
        // The saved leaderboards hold 40 under key "1" and 0 elsewhere; after 30 more coins, the
        // gold score reads 70 (40 + 30).
        SystemSupport.StartIsland(level: 3, edit: save => save["leaderboards"] = JsonMapper.ToObject("{\"0\":0,\"1\":40,\"2\":0,\"3\":0,\"4\":0}"));
        bool? signedIn = null;
        // The callback sets signedIn; if it never ran, the value would stay null, which
        // Assert.False below also rejects.
        Core.GameServices.GameServicesConnection.TryConnectToGameService(ok => signedIn = ok, true);

        Stock.instance.Add(2, 30);

        Assert.False(signedIn);
        Assert.False(Core.GameServices.GameServicesConnection.IsConnected());
        // A failed sign-in records Disconnected, while the scores go on being counted and saved.
        Assert.Equal((int)Core.GameServices.ConnectionState.Disconnected, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectGameServices));
        Assert.Equal(70, GameServicesManager.instance.GetLeaderboardScore()[(int)LeaderboardType.Gold]);
    }

    [Fact]
    public void VisitAchievementCountsADayAfterADayAndStartsAgainAfterTwo()
    {
        SystemSupport.StartIsland(level: 3);
        var services = GameServicesManager.instance;
        int Visits() => ((Dictionary<int, int>)services.GetSaveData())[(int)AchievementType.PlayGameOne];
        void VisitAfter(int hours)
        {
            // Moves the last visit back by hours × 3600 seconds and then reports a visit: 5 h
            // (18000 s) keeps 1, 30 h (108000 s) makes 2, and 50 h (180000 s) restarts at 1.
            PrefsManager.SetObj(PrefsTypes.LastTimeVisitGameForAchievement, UnixTime.instance.GetNowTime() - hours * 3600);
            services.ReportAchievementProgress(AchievementType.PlayGameOne, "visit");
        }

        services.ReportAchievementProgress(AchievementType.PlayGameOne, "visit");
        Assert.Equal(1, Visits());
        VisitAfter(5);
        Assert.Equal(1, Visits());
        VisitAfter(30);
        Assert.Equal(2, Visits());
        VisitAfter(50);
        Assert.Equal(1, Visits());
    }
}
