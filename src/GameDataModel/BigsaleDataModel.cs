/*
 * Holds the parsed big sales and answers lookups by sale ID. ParseData fills the array from the
 * root's "bigsale" section through BigsaleDataJsonParser. The other members scan that array
 * linearly, so they expect ParseData to have run and produced a non-null array.
 */
using UnityEngine;


namespace GameDataModel
{
    public class BigsaleDataModel : BaseModel
    {
        public BigsaleData[] _bigsaleData;
       
        public int GetCount()
        {
            return _bigsaleData.Length;
        }

        public bool Contains(string saleId)
        {
            for (int i = 0; i < _bigsaleData.Length; i++)
            {
                if (saleId == _bigsaleData[i].ID)
                {
                    return true;
                }
            }
            return false;
        }

        public BigsaleData GetBigsaleData(string saleId)
        {
            for (int i = 0; i < _bigsaleData.Length; i++)
            {
                if (saleId == _bigsaleData[i].ID)
                {
                    return _bigsaleData[i];
                }
            }
            Debug.LogError("Empty data with" + saleId);
            // A miss logs an error and returns a blank BigsaleData whose ID and items are null,
            // rather than returning null.
            return new BigsaleData();
        }

        public bool HaveAdditionakBonus(string saleId)
        {
            return false;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            BigsaleDataJsonParser dataBigsaleParser = new BigsaleDataJsonParser(jsonData["bigsale"]);
            _bigsaleData = dataBigsaleParser.GetBigsaleData();
        }
    
        /// <summary>
        /// Editor context-menu entry that looks up sale "1" and logs its item count.
        /// </summary>
        [ContextMenu("Test")]
        public void TestBigsaleData()
        {                 
            BigsaleData qd  = GetBigsaleData("1");
            int num = qd.items.Count;
            Debug.Log(num);
        }
    }
}
