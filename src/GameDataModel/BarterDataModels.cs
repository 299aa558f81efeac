/*
 * Holds the barter collection parsed from the "barter" node and returns entries by ID.
 */
using UnityEngine;

namespace GameDataModel
{
    public class BarterDataModels : BaseModel
    {
        public BarterDataCollection _barterData;

        public int GetCount()
        {
            return _barterData.Count;
        }

        public BarterData GetBarter(int ID)
        {
            // A null collection is only logged; the indexer then throws, as it also does for an
            // unknown ID.
            if (_barterData == null)
                Debug.LogError("Error");

            return _barterData[ID];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _barterData = null;
            var barterParser = new BarterDataParser(jsonData["barter"]);
            _barterData = barterParser.GetBarterData();
        }

        /// <summary>
        /// Editor context-menu action that prints every barter key as a warning.
        /// </summary>
        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (var item in _barterData)
            {
                Debug.LogWarning(item.Key);
            }
        }
    }
}
