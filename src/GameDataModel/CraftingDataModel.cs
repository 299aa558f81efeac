/*
 * Holds crafting recipes from the "crafting" section as an array sorted by ID. Lookups scan the
 * array linearly by ID or by output material. A miss returns an empty CraftingData instead of
 * null. GetSkipPriceByTime converts a remaining time into a price from the SkipPrice table, which
 * ParseData here does not fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class CraftingData
    {
        public int ID;
        public List<int> Building;
        public int Count;
        public DictInt_Int Items;
        public int Out;
        public int Time;
        public string Title;
        public string Treasure;
        public int Level;
        public int SpeedUpForAd;
        public DictInt_Int Price;
    }
}

[Serializable]
public class CraftingDataCollection : SerializableDictionary<int, GameDataModel.CraftingData>
{

}

namespace GameDataModel
{
    public class CraftingDataModels : BaseModel
    {
        [SerializeField] private CraftingData[] _craftingData;
        public List<TupleIntInt> SkipPrice;

        public int GetCount()
        {
            return _craftingData.Length;
        }

        /// <summary>
        /// This is a linear scan, because the recipes are stored in an array rather than a
        /// dictionary.
        /// </summary>
        public bool Contains(int craftID)
        {
            for (int i = 0; i < _craftingData.Length; i++)
            {
                if (craftID == _craftingData[i].ID)
                {
                    return true;
                }
            }
            return false;
        }

        public CraftingData GetCrafting(int craftID)
        {
            for (int i = 0; i < _craftingData.Length; i++)
            {
                if (craftID == _craftingData[i].ID)
                {
                    return _craftingData[i];
                }
            }
            Debug.LogWarning("Empty craft data with " + craftID);
            // A miss is logged, and a default object (ID 0, null collections) is returned, so
            // callers never get null.
            return new CraftingData();
        }

        /// <summary>
        /// Returns the first recipe in ID order whose Out matches; later recipes with the same
        /// output are never returned.
        /// </summary>
        public CraftingData GetCraftingByOut(int outMaterial)
        {
            for (int i = 0; i < _craftingData.Length; i++)
            {
                if (_craftingData[i].Out == outMaterial)
                {
                    return _craftingData[i];
                }
            }
            Debug.LogError("Empty data with out " + outMaterial);
            return new CraftingData();
        }

        /// <summary>
        /// SkipPrice rows hold A as a threshold in minutes and B as a price; the list needs at
        /// least one row. The price starts at the first row and is replaced by every row whose
        /// threshold is reached. For example, rows [(0,5),(10,20),(60,50)] with sec 900 give 5,
        /// then 20, and not 50 because 900 &lt; 3600.
        /// </summary>
        public int GetSkipPriceByTime(int sec)
        {
            if (SkipPrice != null)
            {
                int price = SkipPrice[0].B;
                for (int i = 0; i < SkipPrice.Count; i++)
                {
                    if (sec >= SkipPrice[i].A * 60)
                    {
                        price = SkipPrice[i].B;
                    }
                }
                return price;
            }
            else
            {
                Debug.LogError("Missing Data\nin CraftingDataModels");
                // A missing table is logged and returns a fixed price of 999.
                return 999;
            }
        }
        
        protected override void ParseData(JsonData jsonData)
        {
            _craftingData = null;
            CraftingDataParser parser = new CraftingDataParser(jsonData["crafting"]);
            _craftingData = parser.GetCraftingData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            CraftingData quest = _craftingData[1];
            Debug.LogError(quest.Title);
            Debug.LogError(quest.Out);
            Debug.LogError(quest.Items.Count);

            Debug.LogError("count " + GetCount());
        }
    }
}

public class CraftingDataParser
{
    private JsonData craftJsonData;

    public CraftingDataParser(JsonData jsonData)
    {
        craftJsonData = jsonData;
    }

    public GameDataModel.CraftingData[] GetCraftingData()
    {
       
        // The array grows by one element per kept entry through Array.Resize, so it starts empty.
        var resultArray = new GameDataModel.CraftingData[0];

        CraftingJsonParserHelper parser = new CraftingJsonParserHelper(craftJsonData);
        if (!parser.isDataValid(craftJsonData))
        {
            return null;
        }

        foreach (string key in craftJsonData.Keys)
        {
            JsonData value = craftJsonData[key];
            parser = new CraftingJsonParserHelper(value);
            bool isEnabled = value["enabled"].ToString() == "1";
            // Only "enabled" is checked here; no type filter is applied to the crafting section.
            if (!isEnabled)
                continue;
            var data = new GameDataModel.CraftingData
            {
                ID = int.Parse(key),
                Building = parser.GetListIntFromJson("building"),
                Count = parser.GetIntFromJson("count"),
                Items = parser.GetDictIntFromJson("items"),
                Out = parser.GetIntFromJson("out"),
                Time = parser.GetIntFromJson("time"),
                Title = parser.GetStringFromJson("title"),
                Treasure = parser.GetStringFromJson("treasure"),
                Level = parser.GetIntFromJson("level"),
                SpeedUpForAd = parser.GetIntFromJson("speedUpForAd"),
                Price = parser.getPrice(int.Parse(key)),
            };

            Array.Resize(ref resultArray, resultArray.Length+1);
            resultArray[resultArray.Length - 1] = data;
        }
        // The result is re-sorted by ID, so lookups and the test method see recipes in ID order
        // regardless of key order in the JSON.
        return resultArray.OrderBy((i) =>
        {
            return i.ID;
        }).ToArray(); ;
    }
}

public class CraftingJsonParserHelper : JsonParserHelper
{
    public CraftingJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    /// <summary>
    /// "boost_price" holds parallel arrays: "m" for material IDs and "c" for counts, with the
    /// length taken from "m". If either key is missing, the absence is logged and an empty map is
    /// returned; the id is used only in the log.
    /// </summary>
    public DictInt_Int getPrice(int id)
    {
        DictInt_Int newData = new DictInt_Int();
        if (dataToSearch.Keys.Contains("boost_price"))
        {
            if (dataToSearch["boost_price"].Keys.Contains("m"))
            {
                for (int i = 0; i < dataToSearch["boost_price"]["m"].Count; i++)
                {
                    newData.Add(int.Parse(dataToSearch["boost_price"]["m"][i].ToString()), int.Parse(dataToSearch["boost_price"]["c"][i].ToString()));
                }
            }
            else
            {
                Debug.Log(id + " craft has invalid price");
            }
        }
        else
        {
            Debug.Log(id + " craft has no price");
        }
        return newData;
    }
}
