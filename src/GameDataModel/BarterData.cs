/*
 * Serializable barter record from BarterDataParser; Items and Outs are int-to-int maps.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BarterData : UnitDataObj
    {
        public int Time;
        public DictInt_Int Items;
        public string Treasure;
        public int Level;
        public DictInt_Int Outs;
        public string Building;
    }
}
