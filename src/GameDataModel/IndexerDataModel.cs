/*
 * Maps item ids to their GameDataType category, built from the storage section by
 * IndexerDataParser. GetSIDType returns default(GameDataType) both when the map is missing and
 * when an id is unknown. It logs an error in the first case and a plain message in the second.
 */
using CustomLogger;
using LitJson;
using UnityEngine;

/// <summary>
/// Declared outside the namespace, so other code can use it without the GameDataModel prefix.
/// </summary>
[System.Serializable]
public class IndexerDataCollection : SerializableDictionary<int, GameDataType> { }

namespace GameDataModel
{
    public class IndexerDataModel : BaseModel
    {
        public IndexerDataCollection _IndexerData;

        public int GetCount()
        {
            return _IndexerData.Count;
        }

        public GameDataType GetSIDType(int ID)
        {
            if (_IndexerData == null)
            {
                DebugLogger.Error(this, "Error");
                return default(GameDataType);
            }

            if (!_IndexerData.Keys.Contains(ID))
            {
                DebugLogger.Log(this, "Key not found: " + ID);
                
                // Callers cannot tell an unknown id from one whose category equals the enum's
                // default value.
                return default(GameDataType);
            }

            return _IndexerData[ID];
        }

        protected override void ParseData(JsonData jsonData)
        {
            _IndexerData = null;
            IndexerDataParser parser = new IndexerDataParser(jsonData["storage"]);
            _IndexerData = parser.GetIndexerData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            Debug.LogError(_IndexerData[9].ToString());
            Debug.LogError("count " + GetCount());
        }
    }
}
