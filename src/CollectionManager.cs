/*
 * Counts how many complete sets of each material collection the player holds and reports the total
 * to the top panel. At Start, FillCollectionsData builds one holder per collection from the game
 * data, plus a material-to-collection map. It then seeds the holders from the current stock. While
 * enabled, stock additions arrive through StockAddEvent and update the matching holder. Every
 * change ends in UpdateMark, which sums complete sets across all collections.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

public class CollectionManager : MonoBehaviour
{
    private class CollectionHolder
    {
        /// <summary>
        /// Per-material count for one collection, seeded with 0 for each material it lists.
        /// </summary>
        private Dictionary<int, int> materialsSidAndCount;
        private int count;

        public CollectionHolder(List<int> materials)
        {
            materialsSidAndCount = new Dictionary<int, int>();
            foreach (int materialSid in materials)
            {
                // A material listed twice in one collection throws here.
                materialsSidAndCount.Add(materialSid, 0);
            }
            count = 0;
        }

        public void AddMaterial(int sid, int count)
        {
            if (materialsSidAndCount.ContainsKey(sid))
            {
                materialsSidAndCount[sid] += count;
            }
            else
            {
                materialsSidAndCount.Add(sid, count);
            }
        }

        public int GetCount()
        {
            // A collection with fewer than 5 tracked materials never counts as complete.
            if(materialsSidAndCount.Count < 5)
            {
                return 0;
            }

            // The number of full sets is the smallest material count; for example counts of 2, 1,
            // 3, 1 and 4 give 1. The result is also capped at 999.
            int minCount = 999;
            foreach (KeyValuePair<int, int> each in materialsSidAndCount)
            {
                if (minCount > each.Value)
                {
                    minCount = each.Value;
                }
            }
            return minCount;
        }

        /// <summary>
        /// Every tracked material is reduced by the same amount; nothing stops counts from going
        /// below zero.
        /// </summary>
        public void RemoveCollection(int count)
        {
            // The keys are copied first because changing dictionary values while enumerating the
            // dictionary itself would throw.
            List<int> keys = new List<int>(materialsSidAndCount.Keys);
            foreach(int key in keys)
            {
                materialsSidAndCount[key] -= count;
            }
        }

        public void RemoveOneCollection()
        {
            List<int> keys = new List<int>(materialsSidAndCount.Keys);
            foreach(int key in keys)
            {
                materialsSidAndCount[key]--;
            }
        }
    }

    private Dictionary<int, CollectionHolder> allCollections = new Dictionary<int, CollectionHolder>();
    private int collectedCollectionsCount;
    private Dictionary<int, int> materialAndItCollection;
    private static CollectionManager _instance;
    /// <summary>
    /// Lazily finds the scene instance on first access and caches it.
    /// </summary>
    public static CollectionManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CollectionManager>();
            }
            return _instance;
        }
    }

    private void Start()
    {
        FillCollectionsData();
        UpdateMark();
    }

    private void FillCollectionsData()
    {
        CollectionDataModel model = GameData.GetModel<CollectionDataModel>();

        materialAndItCollection = new Dictionary<int, int>();

        foreach (int collectionSid in model.GetCollectionList())
        {
            allCollections.Add(collectionSid, new CollectionHolder(model.GetCollection(collectionSid).Materials));
            foreach (int materialSid in model.GetCollection(collectionSid).Materials)
            {
                // Each material may belong to only one collection; a second listing throws on Add.
                materialAndItCollection.Add(materialSid, collectionSid);
            }
        }

        // Existing stock is replayed so counts start from what the player already owns.
        foreach(KeyValuePair<int, int> each in Stock.instance.GetStock(false))
        {
            UpdateCollection(each.Key, each.Value);
        }
    }

    void UpdateCollectionEvent(StockAddEventArgs item)
    {
        UpdateCollection(item.SID, item.Count);
        UpdateMark();
    }

    public Dictionary<int, int> GetAllCollectionsMaterials()
    {
        return materialAndItCollection;
    }

    public void RemoveCollection(int sid, int count)
    {
        // The sid is a collection sid and must be a key of allCollections, or the lookup throws.
        allCollections[sid].RemoveCollection(count);
        UpdateMark();
    }

    public void RemoveOneCollection(int sid)
    {
        allCollections[sid].RemoveOneCollection();
        UpdateMark();
    }

    public void UpdateMark()
    {
        int val = 0;
        foreach (KeyValuePair<int, CollectionHolder> each in allCollections)
        {
            val += each.Value.GetCount();
        }

        if (collectedCollectionsCount != val)
        {
            collectedCollectionsCount = val;
        }

        // The panel is refreshed on every call, even when the total has not changed.
        TopPanelBridge.UIPanel.CheckCollectionsCounter(collectedCollectionsCount);
    }

    private void UpdateCollection(int sid, int count)
    {
        // Stock for materials outside any collection is ignored.
        if (materialAndItCollection.ContainsKey(sid))
        {
            int collection = materialAndItCollection[sid];
            allCollections[collection].AddMaterial(sid, count);
        }
    }

    private void OnEnable()
    {
        Stock.instance.StockAddEvent += UpdateCollectionEvent;
    }

    private void OnDisable()
    {
        Stock.instance.StockAddEvent -= UpdateCollectionEvent;
    }
}
