using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The island as the program starts it (TestGame.StartIsland) from a save of the test's own, with
/// what its scene doesn't hold yet: the island's zones, some scene objects, the managers' sample
/// prefabs and, for units that ship no prefab file, a blank prefab in the PrefabsManager (the unit's
/// script, Replace, a sprite, an animator, the child objects its fields name). The island's own
/// Island.Load then places the saved world's units.
/// </summary>
public static class EconomySupport
{
    // Templates stay under an inactive holder, as a prefab asset is outside the scene.
    static GameObject holder;

    static readonly Dictionary<string, Type> UnitTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
    {
        { "Field", typeof(FieldTile) }, { "Animal", typeof(Animal) }, { "Tree", typeof(FoodPlant) },
        { "Resource", typeof(Resource) }, { "Building", typeof(Building) }, { "Hut", typeof(Hut) },
        { "Zoner", typeof(Zoner) }, { "Decor", typeof(Decor) },
        { "Golden", typeof(Golden) }, { "Invader", typeof(Invader) }, { "Singledecor", typeof(Singledecor) },
        { "Hfloors", typeof(HFloors) }, { "BFloors", typeof(BFloors) },
    };

    /// <summary>Starts the island and runs it until every saved unit is placed.</summary>
    public static void StartIsland(Action<JsonData> save = null, Action<JsonData> units = null)
    {
        FreshStatics();
        TestGame.Reset();
        // A player past the tutorial, with the hero chosen, unless the test's save says otherwise.
        var user = Json("DefaultSaveData/Save");
        user["isTutorial"] = false;
        user["heroView"] = 1;
        save?.Invoke(user);
        PlayerPrefs.SetString("User", user.ToJson());
        var world = Json("Worlds/150");
        units?.Invoke(world["150"]["units"]["150"]);
        PlayerPrefs.SetString("150", world.ToJson());
        TestGame.StartIsland();
        // The island scene's zones: the map ids of island 150's cells are its zone sids (ZonesDataModel).
        typeof(IslandZoneManager).GetField("zoneStructure", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Island.CurrentIsland.zoneManager,
            new[] { 1, 2 }.Select(zone => new IslandZoneManager.ZoneStructure { zoneSid = zone, mapId = zone }).ToArray());
        holder = new GameObject("Prefabs");
        holder.SetActive(false);
        foreach (var script in SceneScripts)
            if (UnityEngine.Object.FindObjectOfType(script) == null)
                Wire(new GameObject(script.Name).AddComponent(script));
        // The interface's panels slide with a TweenPosition each; with them it can finish its start.
        if (!InterfaceManager.instance.isInitialized)
        {
            foreach (var field in typeof(InterfaceManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (var panel in field.GetValue(InterfaceManager.instance) switch { GameObject go => new[] { go }, GameObject[] gos => gos, _ => new GameObject[0] })
                    if (panel != null && panel.GetComponent<TweenPosition>() == null)
                        panel.AddComponent<TweenPosition>();
            InterfaceManager.instance.SendMessage("Awake");
            InterfaceManager.instance.SendMessage("InitFriendBtnPos");
        }
        Templates(PrefabsManager.instance);
        // The tower looks its window up when it starts.
        Window<HFloorsWindow>(WindowUtility.hFloorsWindow);
        Templates(Treasures.instance);
        var particles = (List<GameObject>)typeof(ParticleManager).GetField("particlesPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ParticleManager.instance);
        var particle = (GameObject)Resources.Load("Prefabs/Particles/particle", typeof(GameObject));
        if (particles.Count == 0)
            particles.AddRange(Enum.GetValues(typeof(ParticleType)).Cast<ParticleType>().Select(p => particle ?? Template(p.ToString(), typeof(ParticleSystem))));
        foreach (var data in GameData.GetModel<GameDataModel.StorageDataModel>()._storageCommonData)
            if (data.Type != null && UnitTypes.ContainsKey(data.Type) && Resources.Load("Prefabs/Units/" + data.sID, typeof(GameObject)) == null)
                PrefabsManager.instance.AddUnit(data.sID, Prefab(UnitTypes[data.Type], data.sID));
        bool loaded = false;
        UnitPool.OnAllUnitsLoad += () => loaded = true;
        TestGame.RunUntil(() => loaded, 300, false);
        // UnitsManager hands the units their all-loaded call 0.1 s later.
        Wait(0.2f);
    }

    /// <summary>A saved unit of the island's world: sid at cell (x, z), nothing under way.</summary>
    public static void Put(JsonData units, int id, int sid, int x, int z) =>
        units[id.ToString()] = JsonMapper.ToObject($"{{\"sid\": \"{sid}\", \"id\": {id}, \"x\": {x}, \"z\": {z}, \"rotation\": 1, \"level\": 0, \"upgrade\": 0, \"crafted\": 0, \"formulaId\": [], \"capacity\": 0}}");

    static JsonData Json(string path) => JsonMapper.ToObject(((TextAsset)Resources.Load(path, typeof(TextAsset))).text);

    public static T Unit<T>() where T : Unit => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Runs frames until the game time has moved on by the given seconds.</summary>
    public static void Wait(float seconds) => EngineLoop.Run((int)Math.Ceiling(seconds / EngineLoop.FrameStep) + 1);

    // Scene objects of the island that the units call and the host's scene doesn't hold yet.
    static readonly Type[] SceneScripts =
    {
        typeof(Hand), typeof(DuplicateController), typeof(ConfirmReplacePanel), typeof(ResourceHighlight),
        typeof(Workers.WorkersController), typeof(ResourceHand), typeof(OverDepthItems),
    };

    // The prefab fields of a manager that the scene leaves blank: the shipped sample prefab of the
    // field's name, else a blank template holding the script of that name, if the game has one.
    static void Templates(Component owner)
    {
        foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (field.FieldType == typeof(GameObject) && !(field.GetValue(owner) is GameObject { } set && set.GetComponents<Component>().Length > 1))
                field.SetValue(owner, (GameObject)Resources.Load("Prefabs/Samples/" + field.Name, typeof(GameObject)) ?? Template(field.Name,
                    SampleScripts.TryGetValue(field.Name, out var script) ? script : typeof(Unit).Assembly.GetTypes().FirstOrDefault(t =>
                        typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, field.Name, StringComparison.OrdinalIgnoreCase))));
    }

    // Samples whose script goes by another name than the field.
    static readonly Dictionary<string, Type> SampleScripts = new Dictionary<string, Type>
    {
        { "itemSubtrack", typeof(PurchaseTip) }, { "buyedItem", typeof(CollectedItem) },
    };

    /// <summary>A blank UI piece (a window's row, a window prefab): the script and the objects its fields name.</summary>
    public static T Part<T>() where T : Component => (T)Wired(new GameObject(typeof(T).Name).AddComponent<T>(), 2);

    /// <summary>A blank window prefab in the WindowManager, which creates the window from it when asked.</summary>
    public static void Window<T>(string name) where T : Window => WindowManager.instance.windows[name] = Template(name, typeof(T), 2);

    static Component Wired(Component component, int depth)
    {
        Wire(component, depth);
        return component;
    }

    static GameObject Template(string name, Type script, int depth = 1)
    {
        var go = new GameObject(name);
        go.transform.SetParent(holder.transform);
        go.AddComponent<SpriteRenderer>().sprite = Blank();
        go.AddComponent<BoxCollider>();
        if (script != null)
            Wire(go.AddComponent(script), depth);
        return go;
    }

    static GameObject Prefab(Type unitType, int sid)
    {
        var root = new GameObject(sid.ToString());
        root.transform.SetParent(holder.transform);
        var body = new GameObject("unit");
        body.transform.SetParent(root.transform);
        new GameObject("grid").AddComponent<UnitCellGrid>().transform.SetParent(root.transform);
        body.AddComponent<SpriteRenderer>().sprite = Blank();
        body.AddComponent<BoxCollider>();
        body.AddComponent<Animator>();
        body.AddComponent<Walk>();
        var unit = (Unit)body.AddComponent(unitType);
        body.AddComponent<LocalGrid>();
        body.AddComponent<Replace>();
        unit.sid = sid;
        Wire(unit);
        return root;
    }

    static Sprite Blank() => Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), Vector2.one / 2);

    // Sets the unit's empty GameObject and component fields to child objects, as a prefab holds them.
    static void Wire(Component component, int depth = 1)
    {
        for (var t = component.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    continue;
                if (field.FieldType == typeof(Material) && field.GetValue(component) == null)
                    field.SetValue(component, new Material(Shader.Find("Sprites/Default")));
                if (field.FieldType == typeof(Sprite) && field.GetValue(component) == null)
                    field.SetValue(component, Blank());
                // Art of stages: three are shown.
                if (field.FieldType == typeof(Sprite[]) && !(field.GetValue(component) is Sprite[] { Length: > 0 }))
                    field.SetValue(component, new[] { Blank(), Blank(), Blank() });
                bool isComponent = typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract;
                if ((field.FieldType != typeof(GameObject) && !isComponent) || field.GetValue(component) as UnityEngine.Object != null)
                    continue;
                if (isComponent && component.GetComponent(field.FieldType) != null)
                {
                    field.SetValue(component, component.GetComponent(field.FieldType));
                    continue;
                }
                // A child object of a prefab is a sprite of its art.
                var child = new GameObject(field.Name);
                child.transform.SetParent(component.transform);
                child.AddComponent<SpriteRenderer>().sprite = Blank();
                field.SetValue(component, isComponent ? child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType) : child);
                if (isComponent && depth > 0)
                    Wire((Component)field.GetValue(component), depth - 1);
            }
    }

    /// <summary>
    /// The game's statics that outlive a scene and TestGame.Reset leaves: the tap menu's listeners (a
    /// unit left in the menu would get the next test's presses and windows) and the server clock's (a
    /// field left growing would hear the next start's clock). Called before and after each test.
    /// </summary>
    public static void FreshStatics()
    {
        typeof(UnixTime).GetField(nameof(UnixTime.OnServerTimeSync), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        WindowManager.OnOpenFirstWindow -= ConfirmReplace.Close;
        foreach (var menuEvent in typeof(ConfirmReplace).GetEvents())
            typeof(ConfirmReplace).GetField(menuEvent.Name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }
}
