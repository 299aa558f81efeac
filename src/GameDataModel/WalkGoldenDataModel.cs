/*
 * Keeps enabled walk-golden entries keyed by ID, rebuilt from the storage node by
 * WalkGoldenDataParser. The public field can also be assigned directly.
 */
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class WalkGoldenDataModel : BaseModel
    {
        public WalkGoldenDataCollection _wgData;

        public int GetCount()
        {
            return _wgData.Count;
        }
        public WalkGoldenData GetWalkGolden(int ID)
        {
            if (_wgData == null)
            {
                Debug.LogError("Error");
            }

            return _wgData[ID];
        }

        public bool Contains(int ID)
        {
            if (_wgData.ContainsKey(ID))
            {
                return true;
            }

            return false;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Reset before parsing. The field stays null when the parser's validation fails.
            _wgData = null;
            WalkGoldenDataParser urd = new WalkGoldenDataParser(jsonData["storage"]);
            _wgData = urd.GetWalkGoldenData();
        }

        /// <summary>
        /// Editor action that prints entry 798's view, its price under key 27 and the count; those
        /// keys must be present.
        /// </summary>
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            WalkGoldenData wgD = _wgData[798];
            Debug.LogError(wgD.View);
            Debug.LogError(wgD.Price[27]);
            Debug.LogError("count " + GetCount());
        }

    }
}
