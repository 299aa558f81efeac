using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// An island scene holding only the managers a job calls, their serialized fields wired as the host wires
/// a scene's, with the load steps of LoadManager that the jobs rest on run from Awake in LoadManager's
/// order. Window prefabs that nothing holds are inert placeholders named as WindowUtility names them (a
/// plain Window), so the queue shows what a job asked to open.
/// </summary>
public static class GoalsSupport
{
    public const string Island = "150";

    // Managers most jobs call into, besides the ones a test names.
    static readonly string[] BaseScripts =
    {
        "App", "SpriteManager", "SceneGameData", "WorldManager", "User", "UserController", "UnixTime", "Timer", "UnitsManager",
        "InterfaceManager", "WindowManager", "SalesManager", "OverDepthItems", "Treasures", "PrefabsManager",
        "SoundManager", "UpdateNewsManager", "QuestManager", "NetworkManager", "GameServicesManager", "TopPanel", "GameRatingManager", "ParticleManager", "FriendsManager",
    };

    static readonly Assembly Game = typeof(Stock).Assembly;

    // Parts of the game's own types that the scene's scripts hold (the rest stay empty, as the host leaves them).
    static readonly string[] GameTypedParts = { "TopPanel.purchaseTip" };

    /// <summary>A player past the tutorial, on island 150.</summary>
    public static string Save(int level = 5, string stock = "{\"1\":0,\"2\":500,\"3\":20}", string quests = "{}", string more = "")
    {
        return "{\"levels\":" + level + ",\"stock\":" + stock + ",\"shop\":[],\"shipHold\":{},\"holdLevel\":0,\"openZones\":[1],"
            + "\"quests\":" + quests + ",\"isTutorial\":false,\"heroView\":1" + more + "}";
    }

    /// <summary>Fresh world, data and locale loaded, the save stored, the island built and its first frame run.</summary>
    public static void StartIsland(string userSave, params string[] scripts)
    {
        StartIsland(null, userSave, scripts);
    }

    /// <summary>As above; inScene runs in the scene's build, before any Awake.</summary>
    public static void StartIsland(Action inScene, string userSave, params string[] scripts)
    {
        TestGame.Reset();
        PrefsManager.SetObj(PrefsTypes.CurrentLanguage, "en");
        TestGame.LoadData();
        Lang.LoadLanguage();
        PrefsManager.SetObj(PrefsTypes.User, userSave);

        RegisterIsland(Island, inScene, scripts);
        SceneManager.LoadScene(Island);
        EngineLoop.Step();
        if (IslandLoad.Failure != null)
            throw new InvalidOperationException("the island's load failed", IslandLoad.Failure);
    }

    /// <summary>The island scene's build: the base managers and the given ones; inScene runs before any Awake.</summary>
    public static void RegisterIsland(string scene, Action inScene, params string[] scripts)
    {
        SceneManager.RegisterBuilder(scene, () =>
        {
            new GameObject("UI Root").AddComponent<UIRoot>();
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Wire(camera.AddComponent<CameraControl>(), 1, false);
            Build(scene, BaseScripts.Concat(scripts).Distinct().ToArray());
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                EmptyLists(behaviour);
            // Prefabs are kept active under an inactive holder: they don't run, their copies do.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            GameObject Prefab(GameObject prefab) { prefab.transform.SetParent(holder.transform); return prefab; }
            UnityEngine.Object.FindObjectOfType<WindowManager>().windowsPrefabs = WindowPlaceholders().Select(Prefab).ToList();
            var prefabs = UnityEngine.Object.FindObjectOfType<PrefabsManager>();
            prefabs.buyedItem = Prefab(Make<CollectedItem>().gameObject);
            prefabs.itemSubtrack = Prefab(Make<PurchaseTip>("ItemSubtrack").gameObject);
            prefabs.dialogBox = Prefab(Make<UnitTipWindow>("DialogBox").gameObject);
            // Particles are art: blank systems, one a ParticleType, in the order the manager reads them.
            SetField(UnityEngine.Object.FindObjectOfType<ParticleManager>(), "particlesPrefabs",
                Enum.GetNames(typeof(ParticleType)).Select(n => Prefab(Particle(n))).ToList());
            inScene?.Invoke();
            new GameObject("Load").AddComponent<IslandLoad>();
        });
    }

    // A scene's lists of objects that the host leaves unset are empty, as in a scene saved with none.
    static void EmptyLists(MonoBehaviour behaviour)
    {
        for (var t = behaviour.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(behaviour) != null)
                    continue;
                if (field.FieldType.IsArray && field.FieldType.GetArrayRank() == 1)
                    field.SetValue(behaviour, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(behaviour, Activator.CreateInstance(field.FieldType));
            }
        }
    }

    static GameObject Particle(string name)
    {
        var particle = new GameObject(name);
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<ParticleSystemRenderer>();
        return particle;
    }

    static List<GameObject> WindowPlaceholders()
    {
        var prefabs = new List<GameObject>();
        foreach (var field in typeof(WindowUtility).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.GetValue(null) is string name && prefabs.All(p => p.name != name))
            {
                var prefab = new GameObject(name);
                prefab.AddComponent<Window>();
                prefabs.Add(prefab);
            }
        }
        return prefabs;
    }

    /// <summary>The scripts of a scene, one object each (the island object named after its scene), their fields wired.</summary>
    public static void Build(string scene, params string[] scripts)
    {
        foreach (var name in scripts)
        {
            var type = Game.GetTypes().Single(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t));
            Wire(new GameObject(name == "Island" ? scene : name).AddComponent(type), 2, false);
        }
    }

    // As the host wires a scene's scripts: each empty serialized GameObject or component field gets a child
    // object; fields of the game's own component types only in the parts of a prefab (withGameTypes).
    static void Wire(Component component, int depth, bool withGameTypes)
    {
        if (depth == 0)
            return;
        for (var t = component.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    || (field.GetValue(component) is UnityEngine.Object existing && existing != null))
                    continue;
                bool isComponent = typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                    && (withGameTypes || field.FieldType.Assembly != Game || GameTypedParts.Contains(t.Name + "." + field.Name));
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
                    Wire(part, depth - 1, withGameTypes);
                }
            }
        }
    }

    /// <summary>A prefab-like object with the component and the parts its serialized fields name.</summary>
    public static T Make<T>(string name = null) where T : Component
    {
        var component = new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        Wire(component, 2, true);
        foreach (var behaviour in component.GetComponentsInChildren<MonoBehaviour>(true))
            EmptyLists(behaviour);
        return component;
    }

    /// <summary>A private serialized field of a scene object, as the scene would have set it.</summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }

    public static void SetField(object owner, string name, object value)
    {
        owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
    }

    /// <summary>A tap on the object: what the UI camera sends to the collider under the finger.</summary>
    public static void Tap(Component button)
    {
        button.gameObject.SendMessage("OnClick");
    }

    /// <summary>The islands have placed their units (none here): UnitPool raises OnAllUnitsLoad.</summary>
    public static void UnitsLoaded()
    {
        UnitPool.Instance.RegistrateLoadUnits(0);
        EngineLoop.Step();
    }

    /// <summary>Runs frames for the given seconds of game time.</summary>
    public static void Wait(float seconds)
    {
        EngineLoop.Run((int)Math.Ceiling(seconds / EngineLoop.FrameStep) + 1);
    }

    /// <summary>The content that the job handed to the window it queued; null when it queued none.</summary>
    public static System.Collections.Hashtable Queued(string window)
    {
        var entry = WindowManager.instance.WindowsQueue.FirstOrDefault(w => w.Name == window);
        return entry == null ? null : entry.ContentParams ?? new System.Collections.Hashtable();
    }
}

/// <summary>LoadManager's load steps that the jobs rest on, in its order.</summary>
public class IslandLoad : MonoBehaviour
{
    /// <summary>What stopped the last load, as LoadManager would have logged it; null when it ran through.</summary>
    public static Exception Failure;

    void Awake()
    {
        Failure = null;
        try
        {
            Load();
        }
        catch (Exception e)
        {
            Failure = e;
            throw;
        }
    }

    void Load()
    {
        SpriteManager.instance.LoadGameData();
        SceneGameData.instance.ParseSceneData();
        SceneGameData.instance.LoadShop();
        SceneGameData.instance.LoadShip();
        WorldManager.instance.ReadWorldName();
        Stock.instance.LoadGameData();
        User.instance.LoadGameData();
        WorldManager.instance.LoadWorld();
        TopPanelBridge.SwitchPanel(WorldManager.instance.worldState);
        QuestManager.instance.CheckUpdatesInSave();
        UpdateNewsManager.instance.CheckUpdatesInQuests();
        QuestManager.instance.LoadQuests();
        if (FriendsManager.instance != null)
            FriendsManager.instance.LoadGameData();
        if (GuestBonusManager.instance != null)
            GuestBonusManager.instance.LoadGameData();
    }
}
