/*
 * Keeps the money entries parsed from the root's "money" section in a serialized dictionary and
 * looks them up by their JSON key.
 */
using UnityEngine;

namespace GameDataModel
{
    public class MoneyDataModels : BaseModel
    {
        [SerializeField] private MoneyDataCollection _moneyData;

        public int GetCount()
        {
            return _moneyData.Count;
        }

        public MoneyData GetMoney(string socialPlatformname)
        {
            if (_moneyData == null)
                Debug.LogError("Error");

            // The key is a top-level key of the "money" object, looked up through the dictionary
            // indexer.
            return _moneyData[socialPlatformname];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _moneyData = null;
            MoneyDataParser dataMoneyParser = new MoneyDataParser(jsonData["money"]);
            _moneyData = dataMoneyParser.GetMoneyData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {                 
            // Editor test that reads the "DM" entry and logs some of its fields.
            MoneyData mn = _moneyData["DM"];       
            Debug.LogError(mn.DateFrom);
            Debug.LogError(mn.Level.Count);
            Debug.LogError("count " + GetCount());
        }
    }
}
