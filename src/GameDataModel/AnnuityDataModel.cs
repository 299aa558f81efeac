/*
 * Keeps the annuity list parsed from the "annuity" node and finds offers by screen position or by
 * id. GetLeft and GetRight both go through GetByPos, which scans the whole list on every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;
using LitJson;

namespace GameDataModel
{
    [Serializable]
    public class AnnuityDataModel : BaseModel
    {
        [SerializeField]
        List<AnnuityData> annuList;

        protected override void ParseData(JsonData jsonData)
        {
            var annuParser = new AnnuityDataParser(jsonData["annuity"]);
            annuList = annuParser.GetAnnuityList();
        }

        public List<AnnuityData> GetList()
        {
            return annuList;
        }

        public AnnuityData GetLeft()
        {
            return GetByPos(AnnuityPos.Left);
        }

        public AnnuityData GetRight()
        {
            return GetByPos(AnnuityPos.Right);
        }

        /// <summary>
        /// Scans every item so that more than one offer on the same position gets logged. The last
        /// match is returned, or null when none matches, and a null list throws.
        /// </summary>
        private AnnuityData GetByPos(AnnuityPos position)
        {
            AnnuityData ret = null;
            foreach (var item in annuList)
            {
                if (item.position == position)
                {
                    if (ret != null)
                        Debug.LogError("Несколько ануитетных акций претендует на одну позицию");

                    ret = item;
                }
            }
            return ret;
        }

        /// <summary>
        /// Получить аннуетный онбординг по айдишке
        /// </summary>
        /// <returns> Аннуетный онбординг </returns>
        public AnnuityData GetById(int id)
        {
            // Returns the first offer whose id matches; when none matches, it logs an error and
            // returns null.
            foreach (var annuiti in annuList)
            {
                if (annuiti.id == id)
                {
                    return annuiti;
                }
            }
            Debug.LogError("У пользователя активна акция, информация о которой отсутствует в модели");
            return null;
        }
    }
}
