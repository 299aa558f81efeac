using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does: a game server stand-in on a free loopback port (before any
/// request is made), PlayerPrefs in a file of the test run's own, and the scenes of host/Program.cs.
/// </summary>
public static class TestGame
{
    static Process server;
    static int devices;
    public static string ServerUrl { get; private set; }
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void StartServer()
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Folder, "playerprefs.json"));
        // tests/bin/<configuration>/<framework>/ → stubs/GameServer/bin/<configuration>/<framework>/
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = output.Parent.Parent.Parent.Parent.FullName;
        var dll = Path.Combine(root, "stubs", "GameServer", "bin", output.Parent.Name, output.Name, "GameServer.dll");
        server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" 0 \"{Path.Combine(Folder, "server-state.json")}\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        });
        string line;
        while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("listening on "))
        {
        }
        ServerUrl = line?.Substring("listening on ".Length);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
        Environment.SetEnvironmentVariable("INTERNET_CHECK_HOST", "localhost");
        System.Threading.Tasks.Task.Run(() => server.StandardOutput.ReadToEnd());
        AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            try { server.Kill(); } catch (InvalidOperationException) { }
        };
    }

    /// <summary>
    /// A fresh world as a new run of the program has it: no objects, no prefs, time at zero, and the
    /// game's state that lives as long as the program (its static flags and singletons, the MainThread
    /// object that WebRequestPost makes once to hand replies on) new again. <paramref name="nextStart"/>
    /// quits the running game first and keeps its device and prefs, as the player's next start.
    /// </summary>
    public static void Reset(bool nextStart = false)
    {
        if (nextStart)
            EngineLoop.Quit();
        EngineLoop.Reset();
        EngineLoop.RealTime = false;
        // A new device too: each test is a new user of the one game server stand-in of the run.
        if (!nextStart)
        {
            Environment.SetEnvironmentVariable("DEVICE_ID", "test-device-" + ++devices);
            PlayerPrefs.DeleteAll();
        }
        SocialNetworking.isInitialized = false;
        typeof(SocialNetworking).GetField("adminGiftChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(ActionsFromServer).GetField("isReady", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Stock).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        FriendData.instance.ClearFriendData();
        UnitPool.ResetListeners();
        Shortcut.onFirstRun = null;
        Timer.Reset();
        // Listeners of the tap menu, the first window, the server clock and the stock that the last world's
        // units, fields and open windows left.
        ClearEvents(typeof(ConfirmReplace));
        ClearEvents(typeof(WindowManager), nameof(WindowManager.OnOpenFirstWindow));
        ClearEvents(typeof(UnixTime), nameof(UnixTime.OnServerTimeSync));
        ClearEvents(typeof(Stock), nameof(Stock.OnStockUpdate));
        // The last run's statistics collector, which lives as long as the program.
        ClearEvents(typeof(AssetBundleLoader), nameof(AssetBundleLoader.OnBundlesLoaded));
        new GameObject("MainThread").AddComponent<MainThread>().Init();
    }

    static void ClearEvents(Type type, params string[] names)
    {
        foreach (var e in type.GetEvents(BindingFlags.Public | BindingFlags.Static))
            if (names.Length == 0 || Array.IndexOf(names, e.Name) >= 0)
                type.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Resets and runs frames until <paramref name="condition"/> holds; fails after maxFrames.</summary>
    public static void RunUntil(Func<bool> condition, int maxFrames = 3000, bool realTime = true)
    {
        EngineLoop.RealTime = realTime;
        Assert.True(EngineLoop.RunUntil(condition, maxFrames), "condition not reached in " + maxFrames + " frames");
    }

    /// <summary>Loads the app data as the preloader does (AssetBundleLoader fills GameData's models).</summary>
    public static void LoadData()
    {
        if (AssetBundleLoader.instance == null || !AssetBundleLoader.instance.IsBundlesLoaded)
        {
            new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
            RunUntil(() => AssetBundleLoader.instance.IsBundlesLoaded, 300, false);
        }
    }

    /// <summary>Runs the program's start from the preloader to the loaded island scene.</summary>
    public static void StartIsland()
    {
        bool loaded = false;
        Action onLoad = () => loaded = true;
        LoadManager.SceneLoad += onLoad;
        try
        {
            Program.RegisterScenes();
            SceneManager.LoadScene(Program.Preloader);
            RunUntil(() => loaded);
        }
        finally
        {
            LoadManager.SceneLoad -= onLoad;
        }
    }
}
