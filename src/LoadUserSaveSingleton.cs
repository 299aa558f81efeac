using System;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using UserSaveExtensions;

/// <summary>
/// Turns a save that the server returns from sync/pop back into the local prefs: the user save,
/// one world save per island and the synced settings. In an island scene the scene is then loaded
/// again, so every manager reads the new save.
/// </summary>
public class LoadUserSaveSingleton
{
    private static LoadUserSaveSingleton _instance;

    private LoadUserSaveSingleton()
    {
    }

    public static LoadUserSaveSingleton Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LoadUserSaveSingleton();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Takes the server's answer {"data":{"json":save}}, where save is what SocialNetworking pushes:
    /// {"user":{...}, "stock":{...}, "worlds":{...}, "quests":{...}}.
    /// </summary>
    public void Load(string serverAnswer)
    {
        JsonData save = JsonMapper.ToObject(serverAnswer);
        save = Unwrap(save, "data");
        save = Unwrap(save, "json");

        JsonData user = GetValue(save, "user");

        WriteUserSave(save, user);

        if (GetValue(save, "worlds") != null)
        {
            WriteWorlds(save["worlds"]);
        }

        if (user != null)
        {
            WriteSyncedPrefs(user);
        }

        // Unit changes of the scene that is left belong to the replaced save.
        PrefsManager.SetObj(PrefsTypes.CurrentSceneChanges, string.Empty);
        PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 1);
        PlayerPrefs.Save();

        ReloadIslandScene();
    }

    /// <summary>
    /// Starts from the bundled default save, so slots that the server save lacks keep their
    /// default values.
    /// </summary>
    private static void WriteUserSave(JsonData save, JsonData user)
    {
        JsonData userSave = null;
        string defaultSave = GameData.instance.ReadFromResources("DefaultSaveData/Save");
        if (!string.IsNullOrEmpty(defaultSave))
        {
            userSave = JsonMapper.ToObject(defaultSave);
        }
        if (userSave == null || !userSave.IsObject)
        {
            userSave = new JsonData();
            userSave.SetJsonType(JsonType.Object);
        }

        foreach (UserSaveType type in Enum.GetValues(typeof(UserSaveType)))
        {
            JsonData value;
            switch (type)
            {
                case UserSaveType.Stock:
                    value = GetValue(save, "stock");
                    break;
                case UserSaveType.Quests:
                    value = GetValue(save, "quests");
                    break;
                default:
                    value = GetValue(user, type.GetServerSaveName());
                    break;
            }

            if (value != null)
            {
                userSave[type.GetSaveName()] = value;
            }
        }

        // The server's own user record is kept too: it carries the ban mark that SyncManager reads.
        if (user != null)
        {
            userSave["user"] = user;
        }

        PrefsManager.SetObj(PrefsTypes.User, userSave.ToJson());
    }

    /// <summary>
    /// Each world is stored under its scene name in the layout that the scene reads:
    /// {name:{"units":{territory:{id:unit}}, ...}}. A world whose units come without the territory
    /// level gets the world's name as its territory.
    /// </summary>
    private static void WriteWorlds(JsonData worlds)
    {
        if (!worlds.IsObject)
            return;

        foreach (string worldName in worlds.Keys)
        {
            JsonData world = worlds[worldName];
            if (world == null || !world.IsObject)
                continue;

            JsonData units = GetValue(world, "units");
            if (units != null && units.IsObject && !IsTerritoryLevel(units))
            {
                JsonData territories = new JsonData();
                territories.SetJsonType(JsonType.Object);
                territories[worldName] = units;
                world["units"] = territories;
            }

            JsonData worldSave = new JsonData();
            worldSave.SetJsonType(JsonType.Object);
            worldSave[worldName] = world;

            PrefsManager.SetObjLoadFromSave(PrefsTypes.SceneName, worldName, worldSave.ToJson());
        }
    }

    /// <summary>
    /// True when the values are territories of units rather than units, which carry a "sid".
    /// </summary>
    private static bool IsTerritoryLevel(JsonData units)
    {
        foreach (string key in units.Keys)
        {
            JsonData child = units[key];
            if (child == null || !child.IsObject)
                return false;
            return !child.Keys.Contains("sid");
        }
        return true;
    }

    private static void WriteSyncedPrefs(JsonData user)
    {
        foreach (PrefsTypes type in PrefsData.GetSyncList())
        {
            JsonData value = GetValue(user, type.ToString());
            if (value == null)
                continue;

            PrefsManager.SetObjWithCheckDataType(type, value.ToString());
        }

        JsonData createTime = GetValue(user, PrefsTypes.createtime.ToString());
        if (createTime != null)
        {
            PrefsManager.SetObjWithCheckDataType(PrefsTypes.createtime, createTime.ToString());
        }
    }

    private static void ReloadIslandScene()
    {
        // In the preloader the scene is loaded anyway once the bundles are ready.
        if (SceneGameData.instance == null)
            return;

        string lastScene = PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
        if (string.IsNullOrEmpty(lastScene))
        {
            lastScene = "150";
        }

        AssetBundleLoader.instance.ClearLoadedBundlesList();
        SceneManager.LoadScene(lastScene);
    }

    private static JsonData Unwrap(JsonData data, string key)
    {
        JsonData inner = GetValue(data, key);
        if (inner == null)
            return data;

        // A save kept as text is parsed once more.
        if (inner.IsString)
            return JsonMapper.ToObject(inner.ToString());

        return inner;
    }

    private static JsonData GetValue(JsonData data, string key)
    {
        if (data == null || !data.IsObject || !data.Keys.Contains(key))
            return null;

        return data[key];
    }
}
