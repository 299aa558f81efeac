/*
 * Lazily creates one GameData that owns a ScriptableDataManager, through which the static GetModel
 * hands out typed models. Its constructor hooks two handlers. When asset bundles load, it builds
 * big-sale settings from the SOCIAL money model and registers a not-yet-started BIGSALE event. On
 * a listed level-up, it registers a started event and saves its start time to prefs, which the
 * bundle-load path reads back. ReadFromResources separately loads a text asset as one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameData
{
    public class BigSaleRubbyModel
    {
        public BigSaleRubbyModel()
        {
        }

        public string DateStart { get; set; }
        public string DateEnd { get; set; }
        public string Duration { get; set; }
        public System.Collections.Generic.List<string> BigSaleLvls { get; set; }

        /// <summary>
        /// Fills the model from the SOCIAL money data model, keeping every value as a number string
        /// that callers later parse with int.Parse.
        /// </summary>
        public static BigSaleRubbyModel ReadData(LitJson.JsonData sourceData)
        {
            var bigSaleRubbyModel = new BigSaleRubbyModel() { BigSaleLvls = new List<string>()};

            var dataModel = GetModel<GameDataModel.MoneyDataModels>().GetMoney(SOCIAL);
            bigSaleRubbyModel.Duration = dataModel.Duration.ToString();
            bigSaleRubbyModel.DateStart = dataModel.DateFrom.ToString();
            bigSaleRubbyModel.DateEnd = dataModel.DateTo.ToString();
            var levels = dataModel.Level;
            // Levels are copied as strings and repeats are skipped, so the list keeps
            // first-appearance order: levels 5, 5, 10 give "5", "10".
            for (int i = 0; i < levels.Count; i++)
            {
                string level = levels[i].ToString();
                if (!bigSaleRubbyModel.BigSaleLvls.Contains(level))
                    bigSaleRubbyModel.BigSaleLvls.Add(level);
            }

            return bigSaleRubbyModel;
        }
    }

    public static GameData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameData();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Goes through instance, so the first model request also creates GameData and hooks its event
    /// handlers.
    /// </summary>
    public static T GetModel<T>() where T : ScriptableObject => instance.modelsManager.GetData<T>();

    private GameData()
    {
        modelsManager = new ScriptableDataManager();
        AssetBundleLoader.OnBundlesLoaded += ReadBigSaleRubbyData;
        User.UserLvlUp += InstanceOnUserLvlUp;
    }

    public LitJson.JsonData jsonData;
    private ScriptableDataManager modelsManager;

    public const string SOCIAL = "VK";
    public const string PLATFORM = "Android";
    private static GameData _instance;

    /// <summary>
    /// Set only by ReadBigSaleRubbyData when bundles load; CheckBigsale reads it on every level-up.
    /// </summary>
    private BigSaleRubbyModel _bigSaleAdminData;

    private void ReadBigSaleRubbyData()
    {
        _bigSaleAdminData = BigSaleRubbyModel.ReadData(jsonData);
        AddBigSaleRubbyFromStartGame();
    }

    private void AddBigSaleRubbyFromStartGame()
    {
        int minTime = int.Parse(_bigSaleAdminData.DateStart);
        int maxTime = int.Parse(_bigSaleAdminData.DateEnd);
        int duraion = int.Parse(_bigSaleAdminData.Duration);
        int current = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.BigSaleRubbyStarted);
        // The end is the later of DateEnd and the saved start plus Duration hours: start 1000 and
        // Duration 2 give 1000 + 7200 = 8200, which is used only if it exceeds DateEnd.
        int newEndTime = current + 60 * 60 * duraion;
        int timer = maxTime;

        if (newEndTime > maxTime)
            timer = newEndTime;

        var model = new Advertising.EventModel()
        {
            DataBegin = minTime,
            DataEnded = timer,
            IsStarted = false
        };

        Advertising.AdvertisingEvents.Instance.AddEvent(model, Advertising.AdvertisingType.BIGSALE);
    }

    private void InstanceOnUserLvlUp(int lvl)
    {
        CheckBigsale(lvl.ToString());
    }

    private void CheckBigsale(string lvl)
    {
        var levels = _bigSaleAdminData.BigSaleLvls;
        int duerastion = int.Parse(_bigSaleAdminData.Duration);

        // Levels are compared as strings, matching the ToString form that ReadData stores; an
        // unlisted level adds no event.
        if (levels == null || !levels.Contains(lvl)) return;

        int now = UnixTime.instance.GetNowTime();

        var model = new Advertising.EventModel()
        {
            DataBegin = now,
            DataEnded = now + duerastion *60*60,
            IsStarted = true
        };
        Advertising.AdvertisingEvents.Instance.AddEvent(model, Advertising.AdvertisingType.BIGSALE);

        // The saved start time lets the next bundle load extend the event to start plus Duration
        // hours.
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.BigSaleRubbyStarted, now);
    }

    public string ReadFromResources(string path)
    {
        TextAsset file = (TextAsset)Resources.Load(path, typeof(TextAsset));
        string content = string.Empty;
        if (file == null)
        {
            Debug.LogWarning("Error read file at: " + path);
            return content;
        }
        MemoryStream ms = new MemoryStream(file.bytes);
        StreamReader sr = new StreamReader(ms);
        // Lines are appended with no separator, so line breaks are lost: lines "a" and "b" become
        // "ab".
        while (!sr.EndOfStream)
        {
            content += sr.ReadLine();
        }
        sr.Close();
        return content;
    }
}
