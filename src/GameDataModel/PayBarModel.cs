/*
 * Fills payBars from the "paybar" node with PayBarParser and returns the list as is. The list is
 * null when the parser rejects the root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;
using LitJson;

namespace GameDataModel
{
    [Serializable]
    public class PayBarModel : BaseModel
    {
        [SerializeField]
        List<PayBarData> payBars;

        protected override void ParseData(JsonData jsonData)
        {
            var parser = new PayBarParser(jsonData["paybar"]);
            payBars = parser.GetPayBars();
        }

        public List<PayBarData> GetList()
        {
            return payBars;
        }
    }
}
