/*
 * Keeps treasure data keyed by resource name, rebuilt from the treasures node by
 * TreasureDataParser. Because the field is public, it can also be assigned directly.
 */
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class TreasureDataModel : BaseModel
    {
        public TreasureDataCollection _treasureData;

        public int GetCount()
        {
            return _treasureData.Count;
        }
        public TreasureData GetTreasureData(string treasureID)
        {
            if (_treasureData == null)
            {
                Debug.LogError("Error");
            }

            return _treasureData[treasureID];
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Reset before parsing. The field stays null when the parser's validation fails.
            _treasureData = null;
            TreasureDataParser uad = new TreasureDataParser(jsonData["treasures"]);
            _treasureData = uad.GetTreasureData();
        }

        /// <summary>
        /// Editor action that prints the resource_rock entry, its kick treasure's item count and
        /// first item ID, and the total count. It expects those keys and at least one item to
        /// exist.
        /// </summary>
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            TreasureData TD = _treasureData["resource_rock"];
            Debug.LogError(TD.ID);
            Debug.LogError(TD.Treasures["kick"].ToString());
            Debug.LogError(TD.Treasures["kick"].Items.Count);
            Debug.LogError(TD.Treasures["kick"].Items[0].Id);
            Debug.LogError("count " + GetCount());
        }

    }
}
