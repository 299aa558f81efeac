using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameDataModel;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;

/// <summary>
/// Loads the game's data before the first scene: the path model, every data model it lists and
/// the locales of every language, all from the data shipped in Resources, then raises the
/// events the start waits for. Unit and territory prefabs are taken from Resources on demand.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
    private static AssetBundleLoader _instance;

    public static AssetBundleLoader instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AssetBundleLoader>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// No bundle server is used: all data comes from Resources.
    /// </summary>
    public const bool SKIP_USING_BUNDLES = true;

    private const string PATH_MODEL = "GameData/PathDataModel";
    private const string APP_DATA = "GameData/game";
    private const string LOCALES_PATH = "Locales/";
    private const string UNITS_PATH = "Prefabs/Units/";
    private const string TERRITORIES_PATH = "Prefabs/Territories/";
    private const string DAILY_QUESTS_KEY = "dailyquests";

    /// <summary>
    /// Keys are the model type names in lower case, "pathdatamodel" and the language codes.
    /// </summary>
    public Dictionary<string, ScriptableObject> dataFromBundles = new Dictionary<string, ScriptableObject>();

    public bool startAfterCrash;

    public event Action OnLocalesLoaded;
    public static event Action OnBundlesLoaded;

    public bool IsBundlesLoaded { get; private set; }
    public float DownloadProgress { get; private set; }

    /// <summary>
    /// Prefabs already taken from Resources, by path.
    /// </summary>
    private Dictionary<string, GameObject> loadedBundles = new Dictionary<string, GameObject>();

    void Awake()
    {
        _instance = this;
        // The loader serves the island scenes as well, so it outlives the preloader.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartCoroutine(Initialize());
    }

    public string DownloadProgressString()
    {
        return (int)(DownloadProgress * 100) + "%";
    }

    public IEnumerator Initialize()
    {
        IsBundlesLoaded = false;
        DownloadProgress = 0;

        // The path model goes first: GameData reads it when first used.
        var pathModel = Resources.Load(PATH_MODEL, typeof(ScriptableDataModel)) as ScriptableDataModel;
        if (pathModel == null)
        {
            Debug.LogError("No data file: " + PATH_MODEL);
            yield break;
        }
        dataFromBundles["pathdatamodel"] = pathModel;

        // The models the path model lists, each with the path of its asset.
        var models = new List<KeyValuePair<Type, string>>();
        foreach (Type type in typeof(AssetBundleLoader).Assembly.GetTypes())
        {
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
                continue;
            string path = pathModel.GetPath(type);
            if (path != null)
                models.Add(new KeyValuePair<Type, string>(type, path));
        }

        // The app data also backs the raw reads of GameData.jsonData and the daily quests.
        JsonData appData = JsonMapper.ToObject(GameData.instance.ReadFromResources(APP_DATA));
        GameData.instance.jsonData = appData;
        DailyQuestManager.dailyQuestsData = appData[DAILY_QUESTS_KEY];

        for (int i = 0; i < models.Count; i++)
        {
            LoadModel(models[i].Key, models[i].Value, appData);
            DownloadProgress = (i + 1f) / (models.Count + 1f);
            yield return null;
        }

        LoadLocale();
        DownloadProgress = 1;

        if (OnLocalesLoaded != null)
            OnLocalesLoaded();

        IsBundlesLoaded = true;

        if (OnBundlesLoaded != null)
            OnBundlesLoaded();
    }

    /// <summary>
    /// A model is the asset at its path; a BaseModel may have none, and it is then filled by its
    /// own ParseData from the app data alone. A model that fails is logged and left out, as a
    /// bundle that failed to load would be.
    /// </summary>
    private void LoadModel(Type type, string path, JsonData appData)
    {
        try
        {
            var model = Resources.Load(path, type) as ScriptableObject;
            if (typeof(BaseModel).IsAssignableFrom(type))
            {
                if (model == null)
                    model = ScriptableObject.CreateInstance(type);
                ((BaseModel)model).UpdateData(appData);
            }

            if (model == null)
            {
                Debug.LogError("No data file: " + path + " for " + type.Name);
                return;
            }
            dataFromBundles[type.Name.ToLower()] = model;
        }
        catch (Exception e)
        {
            Debug.LogError("Can't load " + type.Name + " from " + path + ": " + e);
        }
    }

    /// <summary>
    /// Every language's locale, as the locales bundle holds them, so that Lang finds the one it asks for.
    /// </summary>
    private void LoadLocale()
    {
        foreach (var file in Resources.LoadAll<TextAsset>(LOCALES_PATH))
        {
            var localesData = ScriptableObject.CreateInstance<LocalesData>();
            localesData.name = file.name;
            localesData.curLanguage = file.name;
            localesData.localeDictionary = new SerializableDictionaryStrStr();
            localesData.UpdateLanguage(new MemoryStream(file.bytes));
            dataFromBundles[file.name] = localesData;
        }
    }

    /// <summary>
    /// Registers the unit or territory prefab of the sid with the PrefabsManager. A prefab that no
    /// file holds is reported missing and nothing is registered, as after a failed download.
    /// </summary>
    public IEnumerator AddToPrefabsManager(int sid, PrefabsManager.PrefabsType type)
    {
        string path = (type == PrefabsManager.PrefabsType.Unit ? UNITS_PATH : TERRITORIES_PATH) + sid;
        GameObject prefab = LoadPrefab(path);
        yield return null;

        if (prefab == null)
        {
            Debug.LogError("Missing prefab: " + path);
            yield break;
        }

        if (type == PrefabsManager.PrefabsType.Unit)
            PrefabsManager.instance.AddUnit(sid, prefab);
        else
            PrefabsManager.instance.AddTerritory(sid.ToString(), prefab);
    }

    public bool ContainsInbundles(int sid)
    {
        return LoadPrefab(UNITS_PATH + sid) != null;
    }

    /// <summary>
    /// Forgets the prefabs taken so far, so the next scene takes them afresh.
    /// </summary>
    public void ClearLoadedBundlesList()
    {
        loadedBundles.Clear();
    }

    private GameObject LoadPrefab(string path)
    {
        if (!loadedBundles.ContainsKey(path))
        {
            GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            if (prefab == null)
                return null;
            loadedBundles.Add(path, prefab);
        }
        return loadedBundles[path];
    }
}
