/*
 * Serializable barter unit from BarterUnitParser, carrying treasure, shake and Devel.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BarterUnitData : UnitDataObj
    {
        public int Base;
        public string Treasure;
        public string Shake;
        public DevelData Devel;
    }
}
