/*
 * Returns a new map of stock item counts, leaving out currency items and items listed among the
 * materials of any collection unless the flags say otherwise.
 */
using System.Collections.Generic;
using SaveManagerNamespace;

    public class StockHelper
    {
        public Dictionary<int, int> FilterStock(bool excludeCurrency = true, bool excludeCollections = true)
        {
            Dictionary<int, int> allStockMaterials = Stock.instance.GetStock(false);
            Dictionary<int, int> filteredStock =  new Dictionary<int, int>();
            foreach (var keyValuePair in allStockMaterials)
            {
                if (excludeCurrency && Stock.IsCurrency(keyValuePair.Key))
                {
                    continue;
                }

                // The collection material table is fetched again for every stock item.
                if (excludeCollections && CollectionManager.instance.GetAllCollectionsMaterials().ContainsKey(keyValuePair.Key))
                {
                    continue;
                }
                filteredStock.Add(keyValuePair.Key,keyValuePair.Value);
            }

            return filteredStock;
        }
    }
