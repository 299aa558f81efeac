/*
 * Keeps the bank offers parsed from the "storage" node, already sorted by descending price, and
 * looks them up by Sid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;
using LitJson;

namespace GameDataModel
{
    public class BankItemDataModel : BaseModel
    {
        public List<BankItemData> _BankItemData;

        public int GetCount()
        {
            return _BankItemData.Count;
        }

        public BankItemData GetBankItem(int ID)
        {
            // A null list is only logged; the foreach below then throws NullReferenceException.
            if (_BankItemData == null)
                Debug.LogError("Error");

            foreach (var item in _BankItemData) {
                if (ID == item.Sid)
                {
                    return item;
                }
            }

            // An unknown Sid gets an empty BankItemData rather than null, so callers can read its
            // fields without checking for null.
            return new BankItemData();
        }

        protected override void ParseData(JsonData jsonData)
        {
            _BankItemData = null;
            var bankItemParser = new BankItemDataParser(jsonData["storage"]);
            _BankItemData = bankItemParser.GetBankItemData();
        }

        /// <summary>
        /// Editor context-menu check that logs fields of the item at index 6, which needs at least
        /// seven parsed items.
        /// </summary>
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            var item = _BankItemData[6];
            Debug.LogError(item.Type[107]);
            Debug.LogError(item.Description);
            Debug.LogError("count " + GetCount());
        }
    }
}
