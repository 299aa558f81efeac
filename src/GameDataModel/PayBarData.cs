/*
 * Serializable pay bar with id, order, limit and a list of borders. Each border pairs a paid
 * amount with its reward map.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class PayBarData
    {
        public int id;
        public int order;
        public int limit;
        public List<PayBorderData> borders;
    }

    [Serializable]
    public class PayBorderData
    {
        public int payed;
        public DictInt_Int rewards;
    }
}
