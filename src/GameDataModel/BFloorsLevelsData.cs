/*
 * Serializable records for a list of BFloorsLevels entries. Each entry carries a name, a cCount,
 * two treasure strings and a skip map.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class BFloorsLevelsData
    {
        public List<BFloorsLevels> BFloorsLevelsList;
    }

    [Serializable]
    public class BFloorsLevels
    {
        public string name;
        public int cCount;
        public string treasure;
        public DictInt_Int skip;
        public string eTreasure;
    }
}
