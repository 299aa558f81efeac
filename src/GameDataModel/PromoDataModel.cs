/*
 * Holds the promo actions that PromoDataJsonParser parsed from the root's "actions" section,
 * sorted by ID, and answers lookups by action ID with a linear scan.
 */
using UnityEngine;

namespace GameDataModel
{
    public class PromoDataModel : BaseModel
    {
        public ActionData[] _salesData;
        public int GetCount()
        {
            return _salesData.Length;
        }

        public bool Contains(string saleId)
        {
            for (int i = 0; i < _salesData.Length; i++)
            {
                if (saleId == _salesData[i].ID)
                {
                    return true;
                }
            }
            return false;
        }

        public ActionData GetSaleData(string saleId)
        {
            for (int i = 0; i < _salesData.Length; i++)
            {
                if (saleId == _salesData[i].ID)
                {
                    return _salesData[i];
                }
            }
            Debug.LogError("Empty data with " + saleId);
            // A miss logs an error and returns a blank ActionData with null ID and dictionaries,
            // rather than returning null.
            return new ActionData();
        }

        public bool HaveAdditionalBonus(string saleId)
        {
            return false;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            PromoDataJsonParser dataPromoParser = new PromoDataJsonParser(jsonData["actions"]);
            _salesData = dataPromoParser.GetActionsData();
        }
    }
}
