using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the engine's part and no more. The engine would load the preloader scene and call
// its scripts; here each scene is a list of the scripts it holds, built by name from the game's
// assembly, with their serialized fields set to plain objects of the type each field names.
public static class Program
{
    public const string Preloader = "PreGameScene";

    // Scripts of the preloader scene (ApplicationLoader, LoaderWait and what they wait for).
    static readonly string[] PreloaderScripts = { "NetworkManager", "AssetBundleLoader", "UnixTime", "ApplicationLoader" };

    // Scripts that an island scene holds: the managers that LoadManager's steps call, those that
    // start themselves, and LoadManager last, since its Awake runs every load step.
    static readonly string[] IslandScripts =
    {
        "App", "Timer", "SpriteManager", "SceneGameData", "WorldManager", "User", "UserController", "UnitsManager",
        "QuestManager", "UpdateNewsManager", "FriendsManager", "EnergyManager", "GuestBonusManager",
        "SoundManager", "TipsController", "SalesManager", "GameEventManager", "MiniGameManager",
        "GameRatingManager", "FairManager", "WindowManager", "Island", "UnitPool", "PrefabsManager",
        "SpawnManager", "SocialNetworking", "SyncManager", "TimeTraveler", "SaveManager", "TravelManager",
        "FacebookManager", "GameServicesManager", "NotificationManager", "StatisticsCollector", "GoogleStatistic",
        "AdsManager", "LocalNotificationManager", "EverydayBonusManager", "RetentionManager", "PrestigeManager",
        "CollectionManager", "CalendarWindowController", "OnlineStatistics", "NetworkManager", "InterfaceManager", "ButtonManager", "DailyQuestManager",
        "LoadManager",
    };

    static readonly string[] LoadLevelScripts = { "LoadLevel" };

    // Serialized fields of the game's own types that a scene sets to another of its objects; fields of
    // the engine's and the UI kit's types, and GameObjects, are always set.
    static readonly string[] GameTypedFields = { "ApplicationLoader.loaderWindow" };

    static readonly Assembly Game = Assembly.Load("Game");

    public static int Main(string[] args)
    {
        int maxFrames = IntArg(args, "--frames", 6000);
        float after = IntArg(args, "--after", 5);
        EngineLoop.RealTime = true;

        int errors = 0;
        Debug.Logged += (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors++; };

        RegisterScenes();
        bool loaded = false;
        var sceneLoad = Game.GetType("LoadManager")?.GetEvent("SceneLoad");
        if (sceneLoad == null)
            Debug.LogError("host: LoadManager is not in the build");
        else
            sceneLoad.AddEventHandler(null, (Action)(() => loaded = true));

        SceneManager.LoadScene(Preloader);
        bool reached = EngineLoop.RunUntil(() => loaded, maxFrames);
        Console.WriteLine(reached
            ? $"host: island scene {SceneManager.GetActiveScene().name} loaded after {Time.frameCount} frames"
            : $"host: no island scene loaded within {maxFrames} frames");
        if (reached)
            EngineLoop.Run((int)(after / EngineLoop.FrameStep));

        Console.WriteLine("host: quit");
        EngineLoop.Quit();
        // The saves that quitting pushes go out on background requests: give them time to arrive.
        System.Threading.Thread.Sleep(2000);
        Console.WriteLine($"host: {errors} errors logged");
        return reached ? 0 : 1;
    }

    public static void RegisterScenes()
    {
        SceneManager.RegisterBuilder(Preloader, () => Build(PreloaderScripts));
        foreach (var island in new[] { "150", "420", "692", "277" })
            SceneManager.RegisterBuilder(island, () => BuildIsland(island));
        SceneManager.RegisterBuilder("LoadLevel", () => Build(LoadLevelScripts));
    }

    // The island object is named after its scene: its map, units and territories go by that name.
    static void BuildIsland(string scene)
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Build(new[] { "CameraControl", "CameraScale", "RaycastThrow" }, null, camera);
        var ui = new GameObject("UI Root");
        Build(new[] { "UIRoot", "UIPanel" }, null, ui);
        var uiCamera = new GameObject("Camera");
        uiCamera.transform.SetParent(ui.transform);
        Build(new[] { "Camera", "UICamera" }, null, uiCamera);
        Build(IslandScripts, scene);
    }

    static void Build(IEnumerable<string> scripts, string islandName = null, GameObject holder = null)
    {
        foreach (var name in scripts)
        {
            var type = Game.GetTypes().Concat(typeof(UIRoot).Assembly.GetTypes()).FirstOrDefault(x => x.Name == name);
            if (type == null)
            {
                Debug.LogWarning("host: script " + name + " is not in the build");
                continue;
            }
            var go = holder ?? new GameObject(name == "Island" && islandName != null ? islandName : name);
            Wire(go.AddComponent(type), 2);
        }
    }

    // Sets each serialized field that is still empty to a plain object of the type it names: a new
    // GameObject, or a child object holding a component of that type (game types only where listed).
    static void Wire(Component component, int depth)
    {
        if (depth == 0 || component == null)
            return;
        for (var t = component.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    continue;
                if (field.GetValue(component) is UnityEngine.Object existing && existing != null)
                    continue;
                bool isComponent = typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                    && (field.FieldType.Assembly != Game || GameTypedFields.Contains(t.Name + "." + field.Name));
                if (field.FieldType != typeof(GameObject) && !isComponent)
                    continue;
                var child = new GameObject(field.Name);
                child.transform.SetParent(component.transform);
                if (!isComponent)
                    field.SetValue(component, child);
                else
                {
                    var part = field.FieldType == typeof(Transform) ? child.transform : child.AddComponent(field.FieldType);
                    field.SetValue(component, part);
                    Wire(part, depth - 1);
                }
            }
        }
    }

    static int IntArg(string[] args, string name, int fallback)
    {
        int i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
    }
}
