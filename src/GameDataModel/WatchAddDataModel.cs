/*
 * Keeps advertising reward entries keyed by ID, rebuilt from the storage node by
 * WatchAddDataParser.
 */
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class WatchAddDataModel : BaseModel
    {
        public WatchAddDataCollection _watchAddDatas;

        /// <summary>
        /// Indexes the collection directly, with no logging; use Contains to test an ID beforehand.
        /// </summary>
        public WatchAddData GetData(int ID)
        {
            return _watchAddDatas[ID];
        }

        public bool Contains(int ID)
        {
            return _watchAddDatas.ContainsKey(ID) ? true : false;
        }

        protected override void ParseData(JsonData jsonData)
        {
            _watchAddDatas = null;
            WatchAddDataParser urd = new WatchAddDataParser(jsonData["storage"]);
            _watchAddDatas = urd.GetWatchAddData();
        }
    }
}
