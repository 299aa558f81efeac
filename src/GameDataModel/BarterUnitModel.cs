/*
 * Holds the barter unit array parsed from the "storage" node, sorted by ID, and finds units by ID
 * with linear scans.
 */
using UnityEngine;

namespace GameDataModel
{
    public class BarterUnitModel : BaseModel
    {
        [SerializeField]
        private BarterUnitData[] _barterData;

        public int GetCount()
        {
            return _barterData.Length;
        }

        /// <summary>
        /// An unknown ID logs an error and returns an empty BarterUnitData, never null.
        /// </summary>
        public BarterUnitData GetBarter(int barterID)
        {
            for (int i = 0; i < _barterData.Length; i++)
            {
                if (barterID == _barterData[i].ID)
                    return _barterData[i];
            }
            Debug.LogError("Empty data with" + barterID);
            return new BarterUnitData();
        }

        /// <summary>
        /// Uses the same scan as GetBarter but reports a miss as false, without logging.
        /// </summary>
        public bool Contains(int barterID)
        {
            for (int i = 0; i < _barterData.Length; i++)
            {
                if (barterID == _barterData[i].ID)
                    return true;
            }
            return false;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // If the parser rejects the root, the array stays null, and GetCount, GetBarter and
            // Contains then throw.
            _barterData = null;
            var barterParser = new BarterUnitParser(jsonData["storage"]);
            _barterData = barterParser.GetBarterUnitData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (var item in _barterData)
            {
                Debug.LogWarning(item.ID);
            }
        }
    }
}
