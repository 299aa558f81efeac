/*
 * Serializable record for one money entry, filled by MoneyDataParser from one key of the "money"
 * section.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class MoneyData
    {
        public string ID;
        public int DateTo;
        public int DateFrom;
        public string Social;
        public List<int> Level;
        public int CLevel;
        public int Duration;
        public bool Enabled;
    }
}
