using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;
using Notifications = Assets.SimpleAndroidNotifications.NotificationManager;

public class SystemTests
{
    static string Call(string method, object argument)
    {
        var info = typeof(WebRequestPost).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
        return (string)info.Invoke(null, new[] { argument });
    }

    // Job 61 rule: settings keep their type; a world is kept under its scene's name.
    [Fact]
    public void SavePrefsKeepTypedValuesAndWorldsByName()
    {
        TestGame.Reset();
        SystemSupport.Add<WorldManager>();
        PrefsManager.SetObj(PrefsTypes.LastSceneName, "420");
        PrefsManager.SetObj(PrefsTypes.vip, 1);
        PrefsManager.SetObjWithCheckDataType(PrefsTypes.ServerTimeDifference, "-42");
        PrefsManager.SetObjLoadFromSave(PrefsTypes.SceneName, "692", "{\"692\":{}}");

        Assert.Equal("420", PrefsManager.GetObj(PrefsTypes.LastSceneName));
        Assert.Equal(1, PrefsManager.GetObj(PrefsTypes.vip));
        Assert.Equal(-42, PrefsManager.GetObj(PrefsTypes.ServerTimeDifference));
        Assert.Equal("{\"692\":{}}", PrefsManager.GetWorld("692"));
        Assert.Null(PrefsManager.GetWorld("277"));
        Assert.Equal(string.Empty, PrefsManager.GetObj(PrefsTypes.User));
        Assert.Throws<FormatException>(() => PrefsManager.SetObjWithCheckDataType(PrefsTypes.vip, "yes"));
    }

    // Rule of every request: crc = md5(crcString + values in order + seconds), lower-case hex.
    [Fact]
    public void RequestSignatureIsTheMd5OfSecretValuesAndTime()
    {
        var request = new Dictionary<string, string> { { "ctr", "user" }, { "act", "session" } };
        string values = Call("ResultPacker", request);
        Assert.Equal("usersession", values);
        string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("K" + values + "1000"))).ToLowerInvariant();
        Assert.Equal(expected, Call("Md5Sum", "K" + values + "1000"));
        Assert.Equal(32, Call("Md5Sum", "").Length);
    }

    // Rule of every request: one that fails before it is sent (here: no NetworkManager to sign it)
    // leaves the later ones working.
    [Fact]
    public void RequestThatFailsToStartDoesNotStallTheNext()
    {
        TestGame.Reset();
        var request = new Dictionary<string, string> { { "ctr", "user" }, { "act", "time" }, { "uID", "x" } };
        Assert.Throws<NullReferenceException>(() => WebRequestPost.StartSocketWebRequest(request));
        Assert.True((int)SystemSupport.Post("ctr", "user", "act", "time", "uID", "x")["data"]["__time"] > 0);
    }

    // Job 70 rule: a cloud save of a newer version asks for an update, an older or equal one loads.
    [Fact]
    public void VersionCheckComparesPartsInOrder()
    {
        string kept = Environment.GetEnvironmentVariable("APP_VERSION");
        try
        {
            Environment.SetEnvironmentVariable("APP_VERSION", "2.1.0");
            Assert.True(LoadManager.CheckVersion("2.1.0"));
            Assert.True(LoadManager.CheckVersion("2.0.9"));
            Assert.True(LoadManager.CheckVersion("1.1.5"));
            Assert.True(LoadManager.CheckVersion("2.1"));
            Assert.False(LoadManager.CheckVersion("2.1.1"));
            Assert.False(LoadManager.CheckVersion("2.2.0"));
            Assert.False(LoadManager.CheckVersion("3.0"));
            Assert.Throws<FormatException>(() => LoadManager.CheckVersion("2.x"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("APP_VERSION", kept);
        }
    }

    // Locale rule: the plural form follows the last two digits of the number.
    [Fact]
    public void LocalePluralsFollowTheNumbersEnding()
    {
        TestGame.Reset();
        SystemSupport.LoadDataWithLanguage();
        const string apples = "[%d apple|%d apples A|%d apples B] left";
        Assert.Equal("1 apple left", Locale.Concat(apples, "1"));
        Assert.Equal("21 apple left", Locale.Concat(apples, "21"));
        Assert.Equal("3 apples A left", Locale.Concat(apples, "3"));
        Assert.Equal("12 apples B left", Locale.Concat(apples, "12"));
        Assert.Equal("111 apples B left", Locale.Concat(apples, "111"));
        Assert.Equal("5 apples B left", Locale.Concat(apples, "5"));
        Assert.Equal("Bob has 7 coins", Locale.Concat("%s has %d coins", "Bob", "7"));
    }

    // Job 61: going to the background saves the island; the next load restores it.
    [Fact]
    public void SaveOnPauseAndRestoreOnLoad()
    {
        SystemSupport.StartIsland();
        Stock.instance.Add(20, 7);
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        Assert.Equal(12, (int)SystemSupport.SavedUser()["stock"]["20"]);

        Stock.instance.Take(20, 12);
        SystemSupport.ReloadIsland();
        Assert.Equal(12, Stock.instance.GetMaterialCount(20));
        Assert.Equal(500, Stock.instance.GetMaterialCount(Stock.COINS));
    }

    // Job 62: a save pushed to the server is what a later restore from the server brings back.
    [Fact]
    public void CloudSyncRestoresThePushedSave()
    {
        SystemSupport.StartIsland();
        string uid = User.instance.userID;
        Stock.instance.Add(20, 7);
        Assert.True(SaveManager.instance.SaveGame());
        SystemSupport.WaitFor(() => SystemSupport.ServerSave(uid) is JsonData save && save.Keys.Contains("stock") && (int)save["stock"]["20"] == 12);

        JsonData local = SystemSupport.SavedUser();
        local["stock"]["20"] = 0;
        PrefsManager.SetObj(PrefsTypes.User, local.ToJson());
        Stock.instance.Take(20, 12);
        bool loaded = false;
        Action onLoad = () => loaded = true;
        LoadManager.SceneLoad += onLoad;
        try
        {
            SyncManager.instance.LoadLastSuccessSaveWithoutChoice();
            SystemSupport.WaitFor(() => loaded);
        }
        finally
        {
            LoadManager.SceneLoad -= onLoad;
        }
        Assert.Equal(12, Stock.instance.GetMaterialCount(20));
        Assert.Equal(12, (int)SystemSupport.SavedUser()["stock"]["20"]);
    }

    // Job 63: the device clock is checked against the server's within ±300 s; a jump counts once.
    [Fact]
    public void TimeCheckCountsAJumpOutsideTheWindowOnce()
    {
        SystemSupport.StartIsland();
        TimeTraveler traveler = TimeTraveler.instance;
        int points = traveler.PPoints;
        Action check = () =>
        {
            bool done = false;
            traveler.CheckServerTimeWebRequest(() => done = true);
            SystemSupport.WaitFor(() => done);
        };

        PrefsManager.SetObj(PrefsTypes.ServerTimeDifference, 200);
        check();
        Assert.Equal(points, traveler.PPoints);
        Assert.Equal(200, PrefsManager.GetObj(PrefsTypes.ServerTimeDifference));

        PrefsManager.SetObj(PrefsTypes.ServerTimeDifference, -1000);
        check();
        Assert.Equal(points + 1, traveler.PPoints);
        Assert.InRange((int)PrefsManager.GetObj(PrefsTypes.ServerTimeDifference), -5, 5);

        check();
        Assert.Equal(points + 1, traveler.PPoints);
        Assert.StartsWith((points + 1) + ",", PrefsManager.GetObj(PrefsTypes.TimeTraveler).ToString());
    }

    // Job 63: a ban the server holds reaches the game: a banned player's save is not pushed and the ban window stays.
    [Fact]
    public void BannedPlayersSaveIsNotPushed()
    {
        SystemSupport.StartIsland();
        string uid = SystemInfo.deviceUniqueIdentifier;
        SystemSupport.Post("ctr", "admin", "act", "setban", "uID", uid, "ban", "TIME_REWIND_BAN");
        try
        {
            // The ban comes with the server time, which the game asks for again.
            UnixTime.instance.CheckServerTimeWebRequest();
            SystemSupport.WaitFor(() => UnixTime.instance.GetBanType() == BanType.TIME_REWIND_BAN);

            string before = SystemSupport.ServerSave(uid)?.ToJson();
            Stock.instance.Add(20, 7);
            SaveManager.instance.SaveGame();
            EngineLoop.RealTime = true;
            EngineLoop.Run(30);
            Assert.Equal(before, SystemSupport.ServerSave(uid)?.ToJson());

            // The ban window shows the ban, has no way out and comes back when closed.
            var ban = SystemSupport.Opened<CheaterWindow>(WindowUtility.cheaterWindow);
            Assert.Equal("flash:1482934467543", ban.messageLabel.text);
            Assert.False(ban.repairButton.activeSelf);
            ban.CloseWindow();
            SystemSupport.Opened<CheaterWindow>(WindowUtility.cheaterWindow);
        }
        finally
        {
            SystemSupport.Post("ctr", "admin", "act", "setban", "uID", uid, "ban", "NO_BAN");
        }
    }

    // Job 63: a save to repair is unbanned from the ban window's button, and the main save loads again.
    [Fact]
    public void RepairButtonLiftsTheBan()
    {
        SystemSupport.StartIsland();
        string uid = SystemInfo.deviceUniqueIdentifier;
        SaveManager.instance.SaveGame();
        SystemSupport.WaitFor(() => SystemSupport.ServerSave(uid) != null);
        SystemSupport.Post("ctr", "admin", "act", "setban", "uID", uid, "ban", "SAVE_REPAIR");
        UnixTime.instance.CheckServerTimeWebRequest();
        SystemSupport.WaitFor(() => UnixTime.instance.GetBanType() == BanType.SAVE_REPAIR);
        SaveManager.instance.SaveGame();
        var ban = SystemSupport.Opened<CheaterWindow>(WindowUtility.cheaterWindow);
        Assert.True(ban.repairButton.activeSelf);

        bool loaded = false;
        Action onLoad = () => loaded = true;
        LoadManager.SceneLoad += onLoad;
        try
        {
            SystemSupport.Press(ban, "repairButton");
            SystemSupport.WaitFor(() => loaded);
        }
        finally
        {
            LoadManager.SceneLoad -= onLoad;
        }
        Assert.Equal(BanType.NO_BAN, UnixTime.instance.GetBanType());
        Assert.Equal(0, (int)SystemSupport.Post("ctr", "user", "act", "time", "uID", uid)["data"]["ban"]);
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.cheaterWindow));
    }

    // Rule of job 63: a banned player whose server save is gone starts the game over.
    [Fact]
    public void BannedPlayerWithoutServerSaveStartsOver()
    {
        SystemSupport.StartIsland(edit: save => save["user"] = JsonMapper.ToObject("{\"ban\":1}"));
        PrefsManager.SetObj(PrefsTypes.vip, 1);
        bool loaded = false;
        Action onLoad = () => loaded = true;
        LoadManager.SceneLoad += onLoad;
        try
        {
            SyncManager.instance.LoadAnotherSave("nobody-" + Guid.NewGuid());
            SystemSupport.WaitFor(() => loaded);
        }
        finally
        {
            LoadManager.SceneLoad -= onLoad;
        }
        Assert.Equal(0, PrefsManager.GetObj(PrefsTypes.vip));
        SystemSupport.WaitFor(() => WorldManager.instance.IsTutorial); // a new player's tutorial waits for the units and the hero's choice
    }

    // Job 64: the device's language is picked and saved on first run, and texts come from its locale.
    [Fact]
    public void LanguageIsPickedFromTheDeviceAndLoaded()
    {
        TestGame.Reset();
        SystemSupport.LoadDataWithLanguage();
        Assert.Equal("en", PrefsManager.GetObj(PrefsTypes.CurrentLanguage));
        Assert.Equal("en", Lang.GetCurrLanguage());
        Assert.Equal("Coins", Lang.GetTitle(Stock.COINS));
    }

    static SettingsWindow OpenSettings()
    {
        SystemSupport.CloseWindows();
        SystemSupport.PressPanel("openCloseSettingsWindow");
        return SystemSupport.Opened<SettingsWindow>(WindowUtility.settingsWindow);
    }

    // The player types a report and its address into the settings' report section and presses send.
    static void Send(SettingsWindow settings, string message, string email)
    {
        SystemSupport.Type(settings, "Message", message);
        SystemSupport.Type(settings, "Email", email);
        SystemSupport.Press(settings, "SendButton");
    }

    // Job 64: a language chosen in the settings is saved, its texts are loaded and the island reloads in it.
    [Fact]
    public void LanguageChosenInTheSettings()
    {
        SystemSupport.StartIsland();
        SystemSupport.Press(OpenSettings(), "LanguageButton");
        var window = SystemSupport.Opened<ChooseLangWindow>(WindowUtility.chooseLangWindow);
        EngineLoop.Step();
        Assert.True(window.transform.Find("en/Tick").gameObject.activeSelf);
        SystemSupport.Press(window, "de");
        Assert.Equal("de", PrefsManager.GetObj(PrefsTypes.CurrentLanguage));
        Assert.Equal("Münzen", Lang.GetTitle(Stock.COINS));
        GoalsSupport.UnitsLoaded();
        Assert.Equal("Münzen", Lang.GetTitle(Stock.COINS));

        // A saved language other than the device's is the one the next start loads.
        TestGame.StartIsland();
        Assert.Equal("de", Lang.GetCurrLanguage());
        Assert.Equal("Münzen", Lang.GetTitle(Stock.COINS));
    }

    // Job 65: sound and music switched off in the settings stay off after the next load.
    [Fact]
    public void SoundTogglesAreKept()
    {
        SystemSupport.StartIsland();
        SettingsWindow settings = OpenSettings();
        EngineLoop.Step();
        Assert.True(SoundManager.Instance.IsPlaySoundEfx);
        GoalsSupport.Tap(GoalsSupport.Field<UIToggle>(settings, "soundToggle"));
        GoalsSupport.Tap(GoalsSupport.Field<UIToggle>(settings, "musicToggle"));
        Assert.False(SoundManager.Instance.IsPlaySoundEfx);
        Assert.True(SoundManager.Instance.birdsSource.mute);

        SystemSupport.ReloadIsland();
        Assert.False(SoundManager.Instance.IsPlaySoundEfx);
        Assert.False(SoundManager.Instance.IsPlaySoundMusic);
        Assert.Equal(1, PrefsManager.GetObj(PrefsTypes.PlaySoundEfx));
        Assert.False(GoalsSupport.Field<UIToggle>(OpenSettings(), "soundToggle").value);
    }

    // Job 66: a reminder switched off in the push settings (a tap on its toggle) stays off when the window opens again after a reload,
    // and saving the window again keeps it; the untouched ones, the temporary offers' too, stay on.
    [Fact]
    public void PushSettingsAreSaved()
    {
        SystemSupport.StartIsland();
        foreach (string toggle in new[] { "harvestToggle", "animalsToggle" })
        {
            SystemSupport.Press(OpenSettings(), "PushSettingsButton");
            var push = SystemSupport.Opened<PushSettingsWindow>(WindowUtility.pushSettingsWindow);
            EngineLoop.Step();
            GoalsSupport.Tap(GoalsSupport.Field<UIToggle>(push, toggle));
            SystemSupport.Press(push, "SaveButton");
            Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.pushSettingsWindow));
            SystemSupport.ReloadIsland();
        }

        SystemSupport.Press(OpenSettings(), "PushSettingsButton");
        var reopened = SystemSupport.Opened<PushSettingsWindow>(WindowUtility.pushSettingsWindow);
        EngineLoop.Step();
        Assert.False(GoalsSupport.Field<UIToggle>(reopened, "harvestToggle").value);
        Assert.False(GoalsSupport.Field<UIToggle>(reopened, "animalsToggle").value);
        Assert.True(GoalsSupport.Field<UIToggle>(reopened, "craftToggle").value);
        Assert.True(GoalsSupport.Field<UIToggle>(reopened, "temporaryToggle").value);
    }

    // Job 67: clearing the cache forgets the bundles' versions behind the wait window.
    [Fact]
    public void ClearCacheForgetsTheBundles()
    {
        SystemSupport.StartIsland();
        PrefsManager.SetObj(PrefsTypes.BundleVersionData, "{\"units\":3}");
        SystemSupport.Press(OpenSettings(), "ClearCacheButton");
        SystemSupport.Opened<WaitToLoadWindow>(WindowUtility.waitToLoadWindow);
        Assert.Equal(string.Empty, PrefsManager.GetObj(PrefsTypes.BundleVersionData));
        EconomySupport.Wait(2.1f);
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.waitToLoadWindow));
    }

    // Job 68: a report with a valid address reaches the server, once in five minutes; a wrong address sends nothing.
    [Fact]
    public void ReportReachesTheServer()
    {
        SystemSupport.StartIsland();
        SettingsWindow settings = OpenSettings();
        string uid = User.instance.userID;
        int Reports() => SystemSupport.ServerState()["reports"]?.AsArray().Count(r => (string)r["uID"] == uid) ?? 0;
        EngineLoop.Step();
        SystemSupport.Press(settings, "Tabs/Report");
        Assert.True(settings.transform.Find("Sections/Report").gameObject.activeSelf);
        Send(settings, "The Bakery Is Stuck", "not-an-address");
        Assert.Equal("19/300", GoalsSupport.Field<UILabel>(settings, "symbolsCountLabel").text);
        Send(settings, "The Bakery Is Stuck", "Player@Example.com");
        SystemSupport.WaitFor(() => Reports() == 1);
        var report = SystemSupport.ServerState()["reports"].AsArray().Last(r => (string)r["uID"] == uid);
        Assert.Equal("the bakery is stuck", (string)report["msg"]);
        Assert.Equal("player@example.com", (string)report["email"]);

        // A second report within five minutes is not sent.
        SystemSupport.WaitFor(() => !GoalsSupport.Field<bool>(settings, "_canSendMessage"));
        Send(settings, "Again", "player@example.com");
        EconomySupport.Wait(1);
        Assert.Equal(1, Reports());
    }

    // Job 69: the start asks a returning player to rate the game; rating is remembered, "don't show again" is saved with the user.
    [Fact]
    public void RatePromptIsAnswered()
    {
        SystemSupport.StartIsland();
        var rate = SystemSupport.Opened<RateWindow>(WindowUtility.rateWindow);
        Assert.Equal(1, PrefsManager.GetObj(PrefsTypes.CountOfRateWindowWasShowed));
        SystemSupport.Press(rate, "checkBox");
        SystemSupport.Press(rate, "RateButton");
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.rateWindow));
        Assert.False(NotificationManager.instance.showRate);
        EconomySupport.Wait(1.1f);
        Assert.Equal(1, PrefsManager.GetObj(PrefsTypes.ClickRateButton));
        SaveManager.instance.SaveGame();
        Assert.Equal("no", (string)SystemSupport.SavedUser()["showRateWind"]);
    }

    // Job 70: without a connection a report shows the no-internet window, whose retry closes it and asks for the server time again.
    [Fact]
    public void NoInternetWindowRetries()
    {
        SystemSupport.StartIsland();
        SettingsWindow settings = OpenSettings();
        string kept = Environment.GetEnvironmentVariable("INTERNET_CHECK_HOST");
        try
        {
            Environment.SetEnvironmentVariable("INTERNET_CHECK_HOST", "no-such-host.invalid");
            Send(settings, "stuck", "player@example.com");
        }
        finally
        {
            Environment.SetEnvironmentVariable("INTERNET_CHECK_HOST", kept);
        }
        var window = SystemSupport.Opened<NoInternetWindow>(WindowUtility.noInternetWindow);
        bool synced = false;
        Action onSync = () => synced = true;
        UnixTime.OnServerTimeSync += onSync;
        SystemSupport.Press(window, "UpdateButton");
        Assert.False(WindowManager.instance.IsWindowOpen(WindowUtility.noInternetWindow));
        SystemSupport.WaitFor(() => synced);
        UnixTime.OnServerTimeSync -= onSync;
    }

    // Job 70: without a connection the no-internet listeners are told.
    [Fact]
    public void NoInternetIsReported()
    {
        TestGame.Reset();
        bool told = false;
        Action onNoInternet = () => told = true;
        NetworkManager.OnNoInternetFound += onNoInternet;
        try
        {
            Assert.Equal(!NetworkManager.checkInternetQuick(), told);
        }
        finally
        {
            NetworkManager.OnNoInternetFound -= onNoInternet;
        }
    }

    // Job 71: quitting the app saves the game.
    [Fact]
    public void QuitSavesTheGame()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        Stock.instance.Add(20, 7);
        SystemSupport.CloseWindows();
        WindowManager.instance.AddWindowToQueue(WindowUtility.quitWindow);
        SystemSupport.Press(SystemSupport.Opened<QuitWindow>(WindowUtility.quitWindow), "QuitButton");
        Assert.True(EngineLoop.HasQuit);
        Assert.Equal(12, (int)SystemSupport.SavedUser()["stock"]["20"]);
    }

    // Job 72: the first launch on a device asks for the home-screen icon in the device's language; the next does not.
    [Fact]
    public void FirstLaunchAsksForTheHomeScreenIconOnce()
    {
        int Prompts() => AndroidJavaClass.Calls.Count(c => c.methodName == "preCreateShortcut");
        TestGame.Reset();
        AndroidJavaClass.Calls.Clear();
        for (int launch = 0; launch < 2; launch++)
        {
            if (launch > 0)
                EngineLoop.Reset();
            Program.RegisterScenes();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Program.Preloader);
            TestGame.RunUntil(() => AndroidJavaClass.Calls.Count(c => c.methodName == "test") > launch, 10, false);
            Assert.Equal(1, Prompts());
        }
        var prompt = AndroidJavaClass.Calls.Single(c => c.methodName == "preCreateShortcut");
        Assert.Equal(new object[] { "Creating an Icon on the Main Screen", "Are you sure you want to create an icon on the Main screen?" }, prompt.args);
    }

    // Job 73: a completed quest is reported to the server.
    [Fact]
    public void CompletedQuestReachesTheServer()
    {
        SystemSupport.StartIsland();
        string uid = User.instance.userID;
        int before = SystemSupport.ServerState()["quests"]?.AsArray().Count ?? 0;
        QuestManager.instance.CheckAction("field", "plant", 60, 1, 0f);
        SystemSupport.WaitFor(() => QuestManager.instance.IsComplete(1));
        SystemSupport.WaitFor(() => (SystemSupport.ServerState()["quests"]?.AsArray().Count ?? 0) > before);
        var sent = SystemSupport.ServerState()["quests"].AsArray().Last();
        Assert.Equal(uid, (string)sent["uID"]);
        Assert.Equal("1", (string)sent["qID"]);
    }

    // Job 74: the map editor, run by the editor tools example: a painted map is saved and loaded back.
    [Fact]
    public void MapEditorSavesAPaintedMapAndLoadsItBack()
    {
        var output = new System.IO.DirectoryInfo(AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        string dll = System.IO.Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "examples", "EditorTools", "bin", output.Parent.Name, output.Name, "EditorTools.dll");
        var run = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", $"\"{dll}\" MapEditor 3 2 5 1 2,1") { RedirectStandardOutput = true });
        string text = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        Assert.Equal(0, run.ExitCode);
        Assert.Contains("\"mapArray\":[0,0,0,0,0,5]", text);
        Assert.Contains("LoadMap 3x2:\n  0 0 0\n  0 0 5\n", text);
    }

    // Job 74: the map editor's new map of another size keeps the old map's cells where they stood.
    [Fact]
    public void MapEditorKeepsTheOldCellsInANewSize()
    {
        TestGame.Reset();
        var cell = new GameObject("Cell");
        cell.AddComponent<SpriteRenderer>();
        cell.AddComponent<CellEdit>();
        var map = new GameObject("Map");
        map.SetActive(false);
        var editor = map.AddComponent<MapEditor>();
        editor.cellPrefab = cell;
        map.SetActive(true);
        editor.mapCont.CreateNewMap(3, 2);
        editor.mapCont.map.SetMapBlock(2, 1, 5);

        editor.mapCont.CreateNewMap(4, 3, editor.mapCont.map);

        Assert.Equal(5, editor.mapCont.map.Grid[1, 2]);
    }

    // Job 74: the stock admin tool of the editor adds and removes items.
    [Fact]
    public void StockAdminToolAddsAndRemovesItems()
    {
        SystemSupport.StartIsland();
        var tool = SystemSupport.Add<StockAdminHelper>();
        tool.StockItemSid = 21;
        tool.ItemsCount = 4;
        int eggs = Stock.instance.GetMaterialCount(21);
        tool.AddItemToStock();
        Assert.Equal(eggs + 4, Stock.instance.GetMaterialCount(21));
        tool.RemoveItemFromStock();
        Assert.Equal(eggs, Stock.instance.GetMaterialCount(21));
    }
}
