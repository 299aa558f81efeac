/*
 * Serializable plant record filled by PlantDataParser. Its ID is inherited from UnitDataObj, and
 * its dictionaries map integer keys to integer values.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class PlantData : UnitDataObj
    {
        public int Level;
        public int LevelTime;
        public int Order;
        public DictInt_Int Outs;
        public string Preview;
        public DictInt_Int Price;
        public DictInt_Int Require;
        public string Speedup;
        public string View;
        public int Visible;
    }
}
