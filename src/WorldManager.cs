/*
 * Loads the active scene's world into memory and tracks changes to its units. The scene name is
 * the world key. LoadWorld must run first: ReadWorldName sets currentWorldName, which LoadZones
 * and LoadCurrentWorld both use. Units come from the friend's data, a bundled resource or the
 * player's scene data. They are stored in unitData by territory and unit id, while edits are
 * recorded through helper. The GetCurrentWorld methods, MergeUnitData and PushUserWorld build
 * dictionaries from this state for local saving and for pushing to the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameDataModel;
using LitJson;
using Newtonsoft.Json;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Logger = CustomLogger.DebugLogger;

public class WorldManager : MonoBehaviour
{
    private static WorldManager _instance;

    /// <summary>
    /// Scene names that GetAllUnitsInAllWorlds reads unit data from.
    /// </summary>
    public string[] ALL_MY_WORLDS = {"150", "420", "692"};

    [HideInInspector] public string currentWorldName;
    [HideInInspector] public List<int> openZones;

    public WorldState worldState;
    public TeachPhase teachPhase = TeachPhase.NOT_TEACH;

    public const string MAIN_TERRITORY_ID = "150";
    public const string MERY_TERRITORY_ID = "277";
    public const string MERY_UID = "1";

    public Dictionary<string, object> allWorldsData;
    public Dictionary<string, object> friendWorldsData;
    public Dictionary<string, object> worldData;
    
    /// <summary>
    /// Territory name to unit id string to unit data. AddUnitData fills it, and UpdateUnit and
    /// DestroyUnit change it.
    /// </summary>
    public Dictionary<string, Dictionary<string, UnitData>> unitData =
        new Dictionary<string, Dictionary<string, UnitData>>();
    
    public WorldManagerHelper helper = new WorldManagerHelper();
    
    public Dictionary<int, string> zonesData;

    public Dictionary<string, object> temp;
    public JsonData[] data;
    public JsonData[] islandData;

    public static WorldManager instance {
        get {
            if (_instance == null)
                _instance = FindObjectOfType<WorldManager>();

            return _instance;
        }
    }

    public bool IsFriendWorld {
        get { return this.worldState.Equals(WorldState.FRIEND_WORLD); }
    }

    public bool IsTreasureIslandWorld {
        get { return this.worldState.Equals(WorldState.TREASURE_WORLD); }
    }

    public bool IsTutorial {
        get { return this.worldState.Equals(WorldState.TUTORIAL); }
    }

    public bool IsTeachPhase {
        get { return this.teachPhase.Equals(TeachPhase.TEACH); }
    }

    public bool IsMainWorld
    {
        // The tutorial counts as the main world too.
        get { return worldState.Equals(WorldState.MAIN_WORLD) || IsTutorial; }
    }

    public bool IsExpedition {
        get
        {
            // int.Parse requires a numeric scene name, otherwise it throws.
            var worldName = GameData.GetModel<TravelDataModel>().GetTravel(int.Parse(instance.currentWorldName)).LandType;
            return worldName == LandType.Expedition;
        }
    }

    public bool IsCurrentTerritory(string territoryId)
    {
        return currentWorldName.Equals(territoryId);
    }

    public void LoadWorld() {
        ReadWorldName();
        LoadZones();
        LoadCurrentWorld();
    }

    public void ReadWorldName()
    {
        currentWorldName = SceneManager.GetActiveScene().name;
    }

    private void LoadZones() {
        // Each open zone id from the user file is added once, so ids already in the list are not
        // repeated.
        for (int i = 0; i < SceneGameData.instance.userJsonFile["openZones"].Count; i++) {
            JsonData openZoneId = SceneGameData.instance.userJsonFile["openZones"][i];
            int id = int.Parse(openZoneId.ToString());
            
            if(!openZones.Contains(id))
                openZones.Add(id);
        }

        int currentZoneId = 0;
        var sucess = int.TryParse(currentWorldName, out currentZoneId);
        
        
        // A scene name that is not a number is skipped, so only numeric world names become open
        // zones.
        if(sucess && !openZones.Contains(currentZoneId))
            openZones.Add(int.Parse(currentWorldName));
    }

    private void LoadCurrentWorld() {
        JsonData d = null;

        // Friend state is only ever set here, never cleared. Non-friend loads rely on worldState
        // already holding another value.
        if (FriendData.instance.IsFriendIsland()) {
            worldState = WorldState.FRIEND_WORLD;
        }

        if (IsFriendWorld) {
            JsonData friendData = FriendData.instance.GetFriendData();

            // The user with uid MERY_UID maps to the MERY territory, and every other friend maps
            // to the main territory.
            string worldKey = FriendData.instance.fbId == MERY_UID
                ? MERY_TERRITORY_ID
                : MAIN_TERRITORY_ID;

            if (friendData["data"]["json"]["worlds"].Keys.Contains(worldKey)) {
                d = friendData["data"]["json"]["worlds"][worldKey];
            }
            else {
                // If the friend has no saved copy of that world, the bundled default world JSON is
                // loaded and its entry for the key is used.
                d = JsonMapper.ToObject(ReadNewWorld(worldKey));
                d = d[worldKey];
            }

            // The world that the game pushes holds the units of its own territory without the territory level.
            if (d["units"].Count > 0 && d["units"][0].Keys.Contains("sid")) {
                JsonData units = new JsonData();
                units[currentWorldName] = d["units"];
                // After this wrapping, units sit under currentWorldName, matching the territory
                // level that the loop below expects.
                d["units"] = units;
            }
        }
        else {
            d = SceneGameData.instance.userCurrentWorldFile[currentWorldName];
        }

        // Each unit is parsed and stored by territory. AddUnitData skips duplicate ids and units
        // that DeleteManager flags.
        foreach (string territoryName in d["units"].Keys) {
            JsonData t = d["units"][territoryName];
            foreach (string unit in t.Keys) {
                JsonData unitData = t[unit];
                UnitData uData = ParseUnitData(unitData);
                AddUnitData(territoryName, uData);
                // The id's setter keeps only a larger value, so it ends as the largest id parsed;
                // BuyUnit increments from it.
                UnitsManager.instance.id = uData.id;
            }
        }

        int tresureIsland = int.Parse(d["isTreasureIsland"].ToString());

        // The expedition check runs after this, so an expedition land overrides the treasure
        // state. For example, a flag of 1 plus an Expedition land type ends as EXPEDITION_WORLD.
        if (tresureIsland == 1)
            worldState = WorldState.TREASURE_WORLD;

        LandType landType = GetCurrentTravelData().LandType;
        
        if (landType == LandType.Expedition)
        {
            worldState = WorldState.EXPEDITION_WORLD;
        }

        Dictionary<int,string> tempZoneData = new Dictionary<int, string>();

        JsonData zonesData = d["zones"];
        foreach (string zoneId in zonesData.Keys) {
            tempZoneData.Add(int.Parse(zoneId), zonesData[zoneId].ToString());
        }
        
        this.zonesData = new Dictionary<int, string>(tempZoneData);
        // Zone 1 is always present. If the saved data lacks it, it defaults to "StartIsland".
        if (!this.zonesData.ContainsKey(1))
            this.zonesData.Add(1,"StartIsland");

        if (!IsFriendWorld) {
            // Non-friend worlds replay unsaved scene changes kept in prefs back into helper, so
            // they survive until the next merge.
            var anon = PrefsManager.GetObj(PrefsTypes.CurrentSceneChanges).ToString();
            if (!string.IsNullOrEmpty(anon)) {
                var units = JsonMapper.ToObject(anon);
                foreach (string zoneId in units.Keys)
                {
                    foreach (string unitSid in units[zoneId].Keys) {
                        var unit = units[zoneId][unitSid];
                        UnitData unitChanges = new UnitData();

                        int unitId = int.Parse(unit["id"].ToString());

                        // A nonzero id is either a zone record, when its key contains "zone", or a
                        // full unit record. An id of 0 marks a removal holding only the sid, which
                        // is the same shape that DestroyUnit records.
                        if (unitId != 0) {
                            if (!(unitSid.Contains("zone"))) {
                                unitChanges = ParseUnitData(unit);
                                
                                helper.AddToCurrentChanges(zoneId, unitChanges.id.ToString(), unitChanges);
                            } else {
                                unitChanges.id = int.Parse(unit["id"].ToString());
                                
                                helper.AddZoneToCurrentChanges(unitChanges.id, zoneId);
                            }
                        } else {
                            unitChanges.sid = unit["sid"].ToString();
                            unitChanges.id = 0;
                            
                            helper.AddToCurrentChanges(zoneId, unitSid, unitChanges);
                        }
                    }
                }
            }
        }
    }

    public Dictionary<string, object> GetCurrentWorld()
    {
        var world = new Dictionary<string, object>();
        // The bool becomes 0 or 1. Pending unit changes are merged into unitData before the units
        // are added.
        world.Add("isTreasureIsland", Convert.ToInt32(IsTreasureIslandWorld));
        world.Add("zones", zonesData);
        world.Add("islandStock", Stock.instance.GetStockByWorldState());
        helper.MergeUnitData();
        world.Add("units", unitData);
        return world;
    }
    public TravelData GetCurrentTravelData()
    {
        return GameData.GetModel<TravelDataModel>().GetTravel(int.Parse(instance.currentWorldName));
    }

    public Dictionary<string, object> GetCurrentWorldServer()
    {
        var world = new Dictionary<string, object>();
        world.Add("isTreasureIsland", IsTreasureIslandWorld ? 1 : 0);
        world.Add("zones", zonesData);
        world.Add("islandStock", Stock.instance.GetStockByWorldState());
        helper.MergeUnitData();

        // The server gets only the current territory's units. If they are missing, an error is
        // logged and an empty map is sent.
        if (unitData.ContainsKey(currentWorldName))
            world.Add("units", unitData[currentWorldName]);
        else
        {
            Debug.LogError("Data about units is NULL");
            world.Add("units", new Dictionary<string, Dictionary<string, UnitData>>());
        }

        return world;
    }

    // for count all units in all worlds
    public List<int> GetAllUnitsInAllWorlds()
    {
        var output = new List<int>();
        var sceneNames = instance.ALL_MY_WORLDS;

        foreach (var sceneName in sceneNames)
        {
            var currentWorld = SceneGameData.instance.GetUnitsDataFromWorldFile(sceneName);

            foreach (string unit in currentWorld.Keys)
            {
                var unitData = currentWorld[unit];
                var uData = ParseUnitData(unitData);
                output.Add(int.Parse(uData.sid));
            }
            
            Debug.Log($"All units after {sceneName} scene: {output.Count}\n");
        }

        return output;
    }

    public Dictionary<int, int> GetCountUnitsInAllWorlds()
    {
        var allUnits = GetAllUnitsInAllWorlds();
        var sidWithCount = new Dictionary<int, int>();

        // Counts each distinct sid: sids 5, 5, 7 give {5: 2, 7: 1}.
        allUnits.Distinct().ToList().ForEach(sid =>
        {
            sidWithCount[sid] = allUnits.Count(x => x == sid);
        });

        return sidWithCount;
    }

    public static string ReadNewWorld(string worldName) {
        TextAsset x = (TextAsset)Resources.Load("Worlds/" + worldName, typeof(TextAsset));
        MemoryStream memory = new MemoryStream(x.bytes);
        StreamReader reader = new StreamReader(memory);
        string territory = string.Empty;
        // Lines are joined without newlines. This is enough for the JSON parser, which ignores
        // whitespace.
        while (!reader.EndOfStream) {
            territory += reader.ReadLine();
        }
        reader.Close();

        return territory;
    }

    public void AddUnitData(string territoryName, UnitData uData) {
        Dictionary<string, UnitData> territory;
        // A territory dictionary is created the first time one of its units arrives.
        if (!unitData.ContainsKey(territoryName)) {
            unitData.Add(territoryName, new Dictionary<string, UnitData>());
        }
        territory = unitData[territoryName];
        string id = uData.id.ToString();
        if (!territory.ContainsKey(id)) {
            // Units whose sid DeleteManager flags are silently left out. A duplicate id keeps the
            // existing entry and logs an error.
            if (!DeleteManager.instance.CheckUnit(int.Parse(uData.sid)))
                territory.Add(id, uData);
        } else {
            Debug.LogError("CurTerritory have this key:" + territory[id].sid + " id:" + territory[id].id);
        }
    }

    public void UpdateUnit(string territoryName, Unit unit) {
        string id = unit.replace.id.ToString();
        string oldZone = string.Empty;

        // Finds the territory that currently holds the unit's id. If several match, the last one
        // enumerated wins.
        foreach (var d in unitData) {
            if (d.Value.ContainsKey(id))
                oldZone = d.Key;
        }
        helper.AddToCurrentChanges(territoryName, unit.unitData.id.ToString(), unit.unitData);

        // The change is always recorded, but the unit moves between territories only when it was
        // found in a different one.
        if (oldZone == string.Empty || oldZone == territoryName)
            return;

        unitData[oldZone].Remove(id);
        AddUnitData(territoryName, unit.unitData);
    }

    public void BuyUnit(Unit unit) {
        QuestManager.instance.CheckAction(unit.type, "buy", unit.sid);
        QuestManager.instance.CheckAction(unit.type, "instance", unit.sid);
        // Because the id setter keeps only larger values, this assigns the previous largest id
        // plus one. If the largest loaded id is 41, the new unit gets 42.
        UnitsManager.instance.id = ++UnitsManager.instance.id;
        int dtaId = UnitsManager.instance.id;
        string islandName = unit.replace.unitIsland.islandName;
        unit.replace.id = unit.unitData.id = dtaId;
        // The grid's y coordinate is stored as the unit's z.
        unit.unitData.x = (int)unit.replace.positionInGrid.x;
        unit.unitData.z = (int)unit.replace.positionInGrid.y;
        helper.AddToCurrentChanges(islandName, unit.unitData.id.ToString(), unit.unitData);
        AddUnitData(islandName, unit.unitData);
        UnitsManager.instance.AddUnit(unit);
    }

    public void DestroyUnit(Replace replace) {
        UnitData de = new UnitData();
        de.sid = replace.GetComponent<Unit>().sid.ToString();
        de.id = 0;
        // A removal is stored as the sid with id 0, which LoadCurrentWorld recognizes when it
        // replays changes.
        helper.AddToCurrentChanges(replace.unitIsland.islandName, replace.id.ToString(), de);
        unitData[replace.unitIsland.islandName].Remove(replace.id.ToString());
        UnitsManager.instance.RemoveUnit(replace.gameObject);
    }

    public static UnitData ParseUnitData(JsonData unitJsonData) {
        List<string> formulas = new List<string>();
        int tempId;
        // formulaId can be an array, an object or a single value. Arrays keep non-empty entries,
        // objects keep values that parse as int, and a single value is kept only if it is an int.
        // For example, {"a":"12","b":""} gives ["12"].
        if (unitJsonData["formulaId"].IsArray) {
            for (int i = 0; i < unitJsonData["formulaId"].Count; i++) {
                if (!String.IsNullOrEmpty(unitJsonData["formulaId"][i].ToString())) {
                    formulas.Add(unitJsonData["formulaId"][i].ToString());
                }
            }
        } else {
            JsonData linkedFormulas = unitJsonData["formulaId"];
            if (linkedFormulas.IsObject) {
                foreach (string key in linkedFormulas.Keys) {
                    if (int.TryParse(linkedFormulas[key].ToString(), out tempId)) {
                        formulas.Add(linkedFormulas[key].ToString());
                    }
                }
            } else {
                if (int.TryParse(unitJsonData["formulaId"].ToString(), out tempId)) {
                    formulas.Add(unitJsonData["formulaId"].ToString());
                }
            }
        }
        var uData = new UnitData(
                unitJsonData["sid"].ToString(), int.Parse(unitJsonData["id"].ToString()),
                int.Parse(unitJsonData["x"].ToString()), int.Parse(unitJsonData["z"].ToString()),
                int.Parse(unitJsonData["rotation"].ToString()), int.Parse(unitJsonData["level"].ToString()),
                int.Parse(unitJsonData["upgrade"].ToString()), int.Parse(unitJsonData["crafted"].ToString()),
                formulas, int.Parse(unitJsonData["capacity"].ToString())
            );
        return uData;
    }

    public void MergeUnitData() {
        Dictionary<string, object> tempDict = new Dictionary<string, object>();
        // GetCurrentWorld merges pending changes into unitData first, so clearing
        // CurrentUnitChanges afterwards loses nothing. The same JSON goes to prefs and to the
        // WORLD_SAVE file.
        tempDict.Add(currentWorldName, GetCurrentWorld());
        string tempString = JsonConvert.SerializeObject(tempDict);
        PrefsManager.SetObj(PrefsTypes.SceneName, tempString);
        helper.CurrentUnitChanges.Clear();
        App.WriteFile("WORLD_SAVE", tempString);
    }

    public Dictionary<string, object> PushUserWorld() {
        Dictionary<string, object> update = new Dictionary<string, object>();
        // Wraps the server-shaped world under the current world name.
        update.Add(instance.currentWorldName, instance.GetCurrentWorldServer());
        
        return update;
    }
}
