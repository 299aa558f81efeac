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

    // Scripts of the preloader scene (ApplicationLoader, LoaderWait and what they wait for, the statistics that outlive it).
    static readonly string[] PreloaderScripts = { "NetworkManager", "AssetBundleLoader", "UnixTime", "StatisticsCollector+OnlineStatistics", "ApplicationLoader" };

    // Scripts that an island scene holds: the managers that LoadManager's steps call, those that
    // start themselves, and LoadManager last, since its Awake runs every load step. Objects go in the
    // order they were made when the scene unloads: UnitsManager comes after the scripts that leave its
    // events in OnDisable/OnDestroy. "A+B" is one object holding both, where A reads B with GetComponent.
    static readonly string[] IslandScripts =
    {
        "App", "Timer", "SpriteManager", "SceneGameData", "WorldManager", "User", "UserController",
        "QuestManager", "UpdateNewsManager", "FriendsManager", "EnergyManager", "GuestBonusManager",
        "SoundManager", "TipsController", "SalesManager", "GameEventManager", "MiniGameManager",
        "GameRatingManager", "FairManager", "WindowManager", "Island", "UnitPool", "PrefabsManager",
        "SpawnManager", "SocialNetworking", "SyncManager", "TimeTraveler", "SaveManager", "TravelManager",
        "FacebookManager", "GameServicesManager", "NotificationManager",
        "AppsFlyerManager", "GoogleStatistic", "AdsManager", "LocalNotificationManager",
        "EverydayBonusManager+EverydayFriendsGifts", "RetentionManager", "PrestigeManager", "CollectionManager",
        "CalendarWindowController", "NetworkManager", "InterfaceManager", "DailyQuestManager",
        "AnnuityManager", "FindUtil", "MaterialManager", "ParticleManager", "Treasures", "Hand", "FilledCircle", "DuplicateController",
        "ConfirmReplacePanel", "ResourceHighlight", "WorkersController", "ResourceHand+SpriteRenderer", "ToolTipManager", "UnitsManager", "LoadManager",
    };

    static readonly string[] LoadLevelScripts = { "NetworkManager", "LoadLevel" };

    // Serialized fields of the game's own types that a scene sets to another of its objects; fields of
    // the engine's and the UI kit's types, and GameObjects, are always set.
    static readonly string[] GameTypedFields =
    {
        "ApplicationLoader.loaderWindow", "TopPanel.salesPresenter", "TopPanelFriends.salesPresenter",
        "TopPanelFriends.guestActionTip", "TopPanelFriends.freeGuestActionTip", "TopPanel.purchaseTip",
        "TopPanelTreasure.salesPresenter", "TopPanelTreasure.purchaseTip",
        "NetworkManager.needUpdateFromMarketWindow",
    };

    // Fields that the scene leaves empty: the code sets them to the unit that a tap picks or calls.
    static readonly string[] EmptyFields =
    {
        "RaycastThrow.pickedUnit", "RaycastThrow.activeUnitForReplace", "RaycastThrow.clickObject", "Hand.CalledUnit",
    };

    // Prefab fields that the scene sets to a prefab file (other than Prefabs/Samples/<field>).
    static readonly Dictionary<string, string> FieldPrefabs = new Dictionary<string, string>
    {
        ["Treasures.bonusItem"] = "Prefabs/Samples/bonusItemResource",
    };

    // Objects of the scene that a prefab file holds (Prefabs/Panels/...): a copy under the script's object.
    static readonly Dictionary<string, string> ScenePrefabs = new Dictionary<string, string>
    {
        ["InterfaceManager.friendPanel"] = "Prefabs/Panels/FriendPanel",
    };

    // Art lists that the scene's scripts look up by name: blank sprites of those names (the sale scroll's icons).
    static readonly Dictionary<string, string[]> ArtLists = new Dictionary<string, string[]>
    {
        ["SpriteManager.shopSprites"] = new[] { "w_coins_3", "w_coins_4", "bax_3", "bax_4", "energy1", "energy3", "food1", "cross_2", "item_97" },
    };

    // Components that the object of a GameObject field holds in the scene, where the start reads them.
    static readonly Dictionary<string, string[]> FieldComponents = new Dictionary<string, string[]>
    {
        ["InterfaceManager.friendBtn"] = new[] { "TweenPosition" },
        ["InterfaceManager.additionalPanel"] = new[] { "TweenPosition" },
        ["TopPanelFriends.freeGuestsActions"] = new[] { "UILabel" },
        ["PrefabsManager.dialogBox"] = new[] { "UnitTipWindow" },
        ["PrefabsManager.buyedItem"] = new[] { "UI2DSprite", "CollectedItem" },
        ["PrefabsManager.itemSubtrack"] = new[] { "PurchaseTip" },
    };

    // The window prefabs that WindowManager.windowsPrefabs lists, by name, with their script alone (the others
    // are files under Prefabs/Windows/): those that the start itself opens or reads (the top panel shows the empty loader until the units have
    // loaded; the first start's cutscene talks in the tutorial window).
    static readonly (string name, string script)[] Windows =
    {
        ("EmptyLoaderWindow", "EmptyPreloaderWindow"), ("TutorialWindow", "TutorialWindow"),
    };

    // The zones that each island's Island object lists (zoneManager): a zone's sid (ZonesDataModel), the
    // value that the zone's cells hold in the island's map (GameData/Islands/<name>) and the sid of the gate
    // that opens it (0: none); each has its fog (ZoneView), which goes when it opens.
    static readonly Dictionary<string, (int zoneSid, int mapId, int gateSid)[]> Zones = new Dictionary<string, (int, int, int)[]>
    {
        ["150"] = new[] { (1, 1, 0), (2, 2, 75) },
        ["692"] = new[] { (1, 1, 0) },
    };

    static readonly Assembly Game = Assembly.Load("Game");

    public static int Main(string[] args)
    {
        int maxFrames = IntArg(args, "--frames", 6000);
        float after = IntArg(args, "--after", 10);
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

    static void BuildIsland(string scene)
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Build(new[] { "CameraControl", "CameraScale", "RaycastThrow" }, null, camera);
        // The camera starts over the middle of the island's ground and pans within bounds around it.
        var control = camera.GetComponent<CameraControl>();
        control.cameraPositionOnLoadLand = IslandCentre;
        control.clampTopLeft = new Vector2(IslandCentre.x - 11f, IslandCentre.y + 6.5f);
        control.clampRightBottom = new Vector2(IslandCentre.x + 11f, IslandCentre.y - 6.5f);
        var ui = new GameObject("UI Root");
        Build(new[] { "UIRoot", "UIPanel" }, null, ui);
        var uiCamera = new GameObject("Camera");
        uiCamera.transform.SetParent(ui.transform);
        Build(new[] { "Camera", "UICamera" }, null, uiCamera);
        var overDepth = new GameObject("OverDepthItems");
        overDepth.transform.SetParent(ui.transform);
        Build(new[] { "OverDepthItems" }, null, overDepth);
        // The prefabs that the scene refers to are assets, not scene objects: they wait under an
        // inactive holder, so none of their scripts runs until the code makes a copy.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Build(new[] { scene == "277" ? "TopPanelFriends" : scene == "692" ? "TopPanelTreasure" : "TopPanel" }, null, null);
        Build(IslandScripts, scene);
        if (Zones.TryGetValue(scene, out var zones))
            typeof(IslandZoneManager).GetField("zoneStructure", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(
                UnityEngine.Object.FindObjectOfType<Island>().zoneManager,
                zones.Select(z => new IslandZoneManager.ZoneStructure { zoneSid = z.zoneSid, mapId = z.mapId, relatedZonerSid = z.gateSid,
                    ZoneView = new GameObject("Fog " + z.zoneSid).AddComponent<CSHighlighterController>() }).ToArray());
        var windowManager = (Component)UnityEngine.Object.FindObjectOfType(GameType("WindowManager"));
        var list = (List<GameObject>)windowManager.GetType().GetField("windowsPrefabs").GetValue(windowManager);
        foreach (var (name, script) in Windows)
            list.Add(Prefab(name, script));
        // The windows of the prefab files (Prefabs/Windows/<WindowUtility name>): a copy under the holder, whose
        // root scripts' empty fields are wired as the scene's are; their parts and rows are in the files.
        foreach (var window in Resources.LoadAll<GameObject>("Prefabs/Windows"))
        {
            var copy = UnityEngine.Object.Instantiate(window, prefabs.transform);
            copy.name = window.name;
            foreach (var script in copy.GetComponents<Component>())
                Wire(script, 2);
            list.Add(copy);
        }
        // The actions that the scene's SalesManager sells as building sales.
        UnityEngine.Object.FindObjectOfType<SalesManager>().sidsForBuildingActions = new List<string> { "4" };
        // The top panel's sales scroll: its up and down arrows and the bar that tells where it is.
        var sales = UnityEngine.Object.FindObjectOfType<SalesPresenter>();
        sales.salesButtons = new[] { new GameObject("Up"), new GameObject("Down") };
        sales.scroll.verticalScrollBar = sales.scroll.gameObject.AddComponent<UIProgressBar>();
        // The music the scene holds: the clips that the sound manager names, the first on the music source.
        var sound = UnityEngine.Object.FindObjectOfType<SoundManager>();
        sound.audioClipArray = new List<AudioClip> { Resources.Load<AudioClip>("MainMusic"), Resources.Load<AudioClip>("MainMusic2") };
        sound.musicSource.clip = sound.audioClipArray[0];
        // The particles the scene holds: one prefab for each ParticleType, in that order.
        var particles = UnityEngine.Object.FindObjectOfType<ParticleManager>();
        var particle = Resources.Load<GameObject>("Prefabs/Particles/particle");
        typeof(ParticleManager).GetField("particlesPrefabs", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(particles, Enum.GetValues(typeof(ParticleType)).Cast<object>().Select(_ => particle).ToList());
    }

    static GameObject prefabs;

    static GameObject Prefab(string name, params string[] scripts)
    {
        var prefab = new GameObject(name);
        prefab.transform.SetParent(prefabs.transform);
        Build(scripts, null, prefab);
        return prefab;
    }

    static Type GameType(string name) =>
        Game.GetTypes().Concat(typeof(UIRoot).Assembly.GetTypes()).FirstOrDefault(x => x.Name == name);

    // A script whose object a prefab file holds (Prefabs/Scene/<script>, with the parts that its code reads) is on a copy of that file.
    static void Build(IEnumerable<string> scripts, string islandName = null, GameObject holder = null)
    {
        foreach (var entry in scripts)
        {
            var names = entry.Split('+');
            var piece = holder == null ? Resources.Load<GameObject>("Prefabs/Scene/" + names[0]) : null;
            var go = holder ?? (piece != null ? UnityEngine.Object.Instantiate(piece)
                : entry == "Island" && islandName != null ? IslandObject(islandName) : new GameObject(names[0]));
            if (piece != null)
                go.name = names[0];
            foreach (var name in names)
            {
                var type = GameType(name);
                if (type == null)
                    Debug.LogWarning("host: script " + name + " is not in the build");
                else
                    Wire(go.GetComponent(type) ?? go.AddComponent(type), 2);
            }
        }
    }

    // Where the middle of the island's ground is: there the first start's cutscene points the camera (CutScene.camStartPosition).
    static readonly Vector3 IslandCentre = new Vector3(16.1f, 8.3f, 0f);

    // The island object is named after its scene (its map, units and territories go by that name), shows
    // the island's sprite and sits in a root of its own, beside which the territory is placed. The root is
    // the sea and ground that a tap meets (the World layer); the island's ground, where its 20x20 cells lie
    // from its top corner down, is the Ground layer's.
    static GameObject IslandObject(string scene)
    {
        var world = new GameObject("World") { layer = LayerMask.NameToLayer("World") };
        world.transform.position = IslandCentre + new Vector3(0f, 2.42f, 0f);
        world.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f);
        var island = new GameObject(scene) { layer = LayerMask.NameToLayer("Ground") };
        island.transform.SetParent(world.transform, false);
        island.AddComponent<SpriteRenderer>();
        var ground = island.AddComponent<BoxCollider2D>();
        ground.offset = new Vector2(0f, -2.42f);
        ground.size = new Vector2(8.84f, 4.85f);
        return island;
    }

    // Sets each serialized field that is still empty to a plain object of the type it names: a new
    // GameObject, an object holding a component of that type (game types only where listed), or a blank
    // piece of art (a material, sprite, texture, font), as the stand-in's Resources gives.
    static void Wire(Component component, int depth)
    {
        if (depth == 0 || component == null)
            return;
        for (var t = component.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null || EmptyFields.Contains(t.Name + "." + field.Name))
                    continue;
                if (field.GetValue(component) is UnityEngine.Object existing && existing != null)
                    continue;
                bool isComponent = typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                    && (field.FieldType.Assembly != Game || GameTypedFields.Contains(t.Name + "." + field.Name));
                if (ArtLists.TryGetValue(t.Name + "." + field.Name, out var art))
                {
                    field.SetValue(component, art.Select(n => Resources.Load<Sprite>(n)).ToList());
                    continue;
                }
                if (IsArt(field.FieldType))
                {
                    field.SetValue(component, Resources.Load(field.Name, field.FieldType));
                    continue;
                }
                if (field.FieldType != typeof(GameObject) && !isComponent)
                    continue;
                // The scene's PrefabsManager holds prefabs: the samples that units instantiate, from their
                // files, and plain ones.
                if (ScenePrefabs.TryGetValue(t.Name + "." + field.Name, out var scenePath))
                {
                    field.SetValue(component, UnityEngine.Object.Instantiate(Resources.Load<GameObject>(scenePath), component.transform));
                    continue;
                }
                if (FieldPrefabs.TryGetValue(t.Name + "." + field.Name, out var path))
                {
                    field.SetValue(component, Resources.Load<GameObject>(path));
                    continue;
                }
                if (t.Name == "PrefabsManager")
                {
                    FieldComponents.TryGetValue(t.Name + "." + field.Name, out var scripts);
                    field.SetValue(component, Resources.Load<GameObject>("Prefabs/Samples/" + field.Name)
                        ?? Prefab(field.Name, scripts ?? Array.Empty<string>()));
                    continue;
                }
                // Each object sits in a holder of its own: the code reaches a widget's parent (a counter's
                // badge, which it hides), which must not be the script's own object.
                var holder = new GameObject(field.Name);
                holder.transform.SetParent(component.transform);
                var child = new GameObject(field.Name);
                child.transform.SetParent(holder.transform);
                if (!isComponent)
                {
                    field.SetValue(component, child);
                    if (FieldComponents.TryGetValue(t.Name + "." + field.Name, out var parts))
                        Build(parts, null, child);
                }
                else
                {
                    var part = field.FieldType == typeof(Transform) ? child.transform : child.AddComponent(field.FieldType);
                    field.SetValue(component, part);
                    Wire(part, depth - 1);
                }
            }
        }
    }

    static bool IsArt(Type type) =>
        typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
        && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && !type.IsAbstract;

    static int IntArg(string[] args, string name, int fallback)
    {
        int i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
    }
}
