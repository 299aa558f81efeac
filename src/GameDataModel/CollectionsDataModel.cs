/*
 * Holds collection definitions from the "storage" section. CollectionDataParser makes two passes
 * over the same JSON. The first, FormMaterialCol, groups "Material" entries by the collection ID
 * they name. The second builds a CollectionData for each enabled "Collection" entry and attaches
 * its material list and search parameters. CollectionDataModel exposes the result by ID.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class ChapterData
    {
        public int ID;
        public string Title;
        public string Description;
        public string Preview;
        public int PersonageID;
    }
}

namespace GameDataModel
{
    [Serializable]
    public class CollectionData
    {
        public int ID;
        public string Description;
        public string Preview;
        public DictInt_Int Reward;
        public string Title;
        public int Visible;

        public List<int> Materials;
        public List<SearchParameter> SearchParameters;
    }
}

namespace GameDataModel
{
    [Serializable]
    public class CollectionDataCollection : SerializableDictionary<int, CollectionData>
    {

    }
}

namespace GameDataModel
{
    public class CollectionDataModel : BaseModel
    {
        [SerializeField] private CollectionDataCollection _collectionData;

        public int GetCount()
        {
            return _collectionData.Count;
        }
        
        public bool Contains(int collectionID)
        {
            if (_collectionData.ContainsKey(collectionID))
            {
                return true;
            }
            return false;
        }

        public CollectionData GetCollection(int ID)
        {
            if (_collectionData == null)
            {
                Debug.LogError("Error");
            }
            return _collectionData[ID];
        }

        /// <summary>
        /// Returns the dictionary's live key collection, not a copy.
        /// </summary>
        public ICollection<int> GetCollectionList()
        {
            return _collectionData.Keys;
        }
        
        protected override void ParseData(JsonData jsonData)
        {
            // Set to null before parsing so an invalid or failed parse does not leave stale data
            // behind.
            _collectionData = null;
            CollectionDataParser parser = new CollectionDataParser(jsonData["storage"]);
            _collectionData = parser.GetCollectionData();
        }

        [ContextMenu("Test")]
        public void TestCollectionData()
        {
            CollectionData quest = _collectionData[188];
            Debug.LogError(quest.Title);
            Debug.LogError("count " + GetCount());
        }
    }
}

public class CollectionDataParser
{
    private JsonData collectionJsonData;

    public CollectionDataParser(JsonData jsonData)
    {
        collectionJsonData = jsonData;
    }

    public GameDataModel.CollectionDataCollection GetCollectionData()
    {
        var parsedCollectionData = new GameDataModel.CollectionDataCollection();
        CollectionJsonParserHelper parser = new CollectionJsonParserHelper(collectionJsonData);
        if (!parser.isDataValid(collectionJsonData)) 
        {
            return null;
        }

        // The material index is built once, before the loop, because materials and collections
        // share the same JSON object.
        var materialCol = FormMaterialCol();
        foreach (string key in collectionJsonData.Keys)
        {
            JsonData value = collectionJsonData[key];
            parser = new CollectionJsonParserHelper(value);
            bool isEnabled = value["enabled"].ToString() == "1";
            if (!isEnabled || value["type"].ToString() != "Collection")
                continue;

            var pData = new GameDataModel.CollectionData
            {
                ID = int.Parse(key),
                Description = parser.GetStringFromJson("description"),
                Preview = parser.GetStringFromJson("preview"),
                Reward = parser.GetDictIntFromJson("reward"),
                Title = parser.GetStringFromJson("title"),
                Visible = parser.GetIntFromJson("visible"),
                Materials = materialCol.ContainsKey(int.Parse(key)) ? materialCol[int.Parse(key)] : new List<int>(),
                SearchParameters = parser.GetSearchParameters(),
            };

            parsedCollectionData.Add(int.Parse(key), pData);
        }

        return parsedCollectionData;
    }

    /// <summary>
    /// Groups material IDs by the collection they name. Material entries are not filtered by
    /// "enabled", and those with an empty "collection" are skipped. For example, materials "501"
    /// and "502" both with collection "12" give {12: [501, 502]}.
    /// </summary>
    private Dictionary<int, List<int>> FormMaterialCol()
    {
        var dict = new Dictionary<int, List<int>>();
        foreach (var item in collectionJsonData.Keys)
        {
            if (collectionJsonData[item]["type"].ToString() != "Material" || 
                string.IsNullOrEmpty(collectionJsonData[item]["collection"].ToString()))
                continue;

            if (dict.ContainsKey(int.Parse(collectionJsonData[item]["collection"].ToString())))
            {
                if (dict[int.Parse(collectionJsonData[item]["collection"].ToString())] == null)
                {
                    dict[int.Parse(collectionJsonData[item]["collection"].ToString())] = new List<int>();
                }
                dict[int.Parse(collectionJsonData[item]["collection"].ToString())].Add(int.Parse(item));
            }
            else
            {
                // This is the first material seen for this collection, so its list is created
                // before the ID is added.
                dict.Add(int.Parse(collectionJsonData[item]["collection"].ToString()), new List<int>());
                dict[int.Parse(collectionJsonData[item]["collection"].ToString())].Add(int.Parse(item));
            }
        }
        return dict;
    }
}
