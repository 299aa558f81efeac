/*
 * Turns the user save and the current world save, both JSON strings from PrefsManager, into
 * LitJson trees, then loads shop, ship hold and advertising data from the user tree.
 * ParseSceneData must run first: the Load methods read userJsonFile, and LoadShip adds to the
 * shipSidAndCount it creates. A world save that is missing or empty falls back to a text asset
 * under Resources "Worlds/", named after the scene or island. A missing or None hero view sets the
 * tutorial state on WorldManager and UserController.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityAds;
using SaveManagerNamespace;
using UserSaveExtensions;

public class SceneGameData : MonoBehaviour
{
    private static SceneGameData _instance;
    private List<int> _shopItemsData;

    public JsonData userJsonFile;
    public JsonData userCurrentWorldFile;
    public ProtectedDictionary shipSidAndCount;
    public HeroView HeroView;

    public static SceneGameData instance
    {
        // The first access searches the scene and caches the result; if there is no instance, it
        // returns null and searches again on the next access.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SceneGameData>();
            }
            return _instance;
        }
    }
    public List<int> ShopItemsData
    {
        get
        {
            return _shopItemsData;
        }
    }

    public void ParseSceneData()
    {
        string userSave = PrefsManager.GetObj(PrefsTypes.User).ToString();
        // Recreated on every parse, so the next LoadShip starts from an empty hold rather than
        // adding to old counts.
        shipSidAndCount = new ProtectedDictionary();
        userJsonFile = JsonMapper.ToObject(userSave);

        string sceneName = SceneManager.GetActiveScene().name;
        string worldSave = PrefsManager.GetObj(PrefsTypes.SceneName).ToString();
        // An empty world save is replaced by the default file for the active scene and written
        // back, so later parses read it from prefs.
        if(worldSave == string.Empty)
        {
            worldSave = ReadDefaultSaveFile(sceneName);
            PrefsManager.SetObj(PrefsTypes.SceneName, worldSave);
        }
        userCurrentWorldFile = JsonMapper.ToObject(worldSave);

        // heroView is stored as an integer string; without the key, HeroView keeps whatever value
        // it already had.
        if (userJsonFile.Keys.Contains("heroView"))
        {
            HeroView = (HeroView)int.Parse(userJsonFile["heroView"].ToString());
        }

        // A None heroView means a new player: it defaults to Female and starts the tutorial.
        if (HeroView == HeroView.None)
        {
            HeroView = HeroView.Female;
            WorldManager.instance.worldState = WorldState.TUTORIAL;
            UserController.instance.isTutorial = true;
        }
    }

    public void LoadShop()
    {
        // The shop entry is a JSON array of sids; the list is rebuilt in full, so earlier
        // AddNewShopItem additions are dropped.
        JsonData shopData = userJsonFile[UserSaveType.Shop.GetSaveName()];
        _shopItemsData = new List<int>();
        for (int i = 0; i < shopData.Count; i++)
        {
            int shopUnitSid = int.Parse(shopData[i].ToString());
            _shopItemsData.Add(shopUnitSid);
        }
    }

    public void LoadShip()
    {
        // The hold is a JSON object keyed by sid, and each count is read by position i. For
        // {"12":3,"40":1} this gives {12:3, 40:1} and backPackValue 4.
        JsonData shipData = userJsonFile[UserSaveType.ShipHold.GetSaveName()];
        Stock.instance.backPackValue = 0;
        int i = 0;
        foreach (var key in shipData.Keys)
        {
            int shopUnitSid = int.Parse(key.ToString());
            int unitCount = int.Parse(shipData[i].ToJson());
            shipSidAndCount.Add(shopUnitSid, unitCount);
            Stock.instance.backPackValue += unitCount;
            i++;
        }
    }

    public List<AdsManager.RewardedMaterialsDailyCount> LoadAdvertising()
    {
        var advertisingData = new List<AdsManager.RewardedMaterialsDailyCount>();
        // A missing, null or empty advertising entry yields an empty list instead of an exception.
        if (!DataContainsInUserSave(UserSaveType.Advertising.GetSaveName()))
            return advertisingData;

        var advertisingJson = userJsonFile[UserSaveType.Advertising.GetSaveName()];
        for (int i = 0; i < advertisingJson.Count; i++)
        {
            var concreteData = new Dictionary<int, int>();
            // rewardedMaterialsCounts is an object whose string keys and values are both parsed as
            // ints, for example {"7":"2"} becomes 7→2.
            foreach (var key in advertisingJson[i]["rewardedMaterialsCounts"].Keys)
            {
                concreteData.Add(Int32.Parse(key), Int32.Parse(advertisingJson[i]["rewardedMaterialsCounts"][key].ToString()));
            }
            advertisingData.Add(new AdsManager.RewardedMaterialsDailyCount(int.Parse(advertisingJson[i]["unitSID"].ToString()),
                                                                            int.Parse(advertisingJson[i]["firstAttemptTime"].ToString()), concreteData));
        }
        return advertisingData;
    }

    private bool DataContainsInUserSave(string searchingKey)
    {
        // Requires the key, a non-null value and at least one element, so an empty array or object
        // counts as absent.
        if (userJsonFile.Keys.Contains(searchingKey) && userJsonFile[searchingKey] != null && userJsonFile[searchingKey].Count > 0)
        {
            return true;
        }
        return false;
    }

    private string ReadDefaultSaveFile(string fileName)
    {
        // If no asset exists at this path, the cast gives null and reading data.bytes throws.
        TextAsset data = Resources.Load("Worlds/" + fileName, typeof(TextAsset)) as TextAsset;
        MemoryStream ms = new MemoryStream(data.bytes);
        StreamReader fileStream = new StreamReader(ms);
        string serverData = string.Empty;
        // Lines are concatenated without separators, so line breaks in the asset are dropped from
        // the returned JSON text.
        while (!fileStream.EndOfStream)
        {
            serverData += fileStream.ReadLine();
        }
        fileStream.Close();
        return serverData;
    }

    public void AddNewShopItem(int itemSid)
    {
        // Needs LoadShop to have run first, because _shopItemsData is null until then.
        _shopItemsData.Add(itemSid);
    }

    public void ClearSceneJsonData()
    {
        // Only the world tree is released; userJsonFile stays loaded.
        userCurrentWorldFile = null;
    }

    /// <summary>
    /// Returns the node at [island]["units"][island] from the island's saved world JSON, falling
    /// back to the default file. Any failure, such as a missing key or bad JSON, is logged and
    /// gives null.
    /// </summary>
    public JsonData GetUnitsDataFromWorldFile(string island)
    {
        try
        {
            string worldData = PrefsManager.GetWorld(island);
            if (string.IsNullOrEmpty(worldData))
            {
                worldData = ReadDefaultSaveFile(island);
            }
            if (string.IsNullOrEmpty(worldData))
                return null;

            JsonData jsonFile = JsonMapper.ToObject(worldData);
            return jsonFile[island]["units"][island];
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }
}
