/*
 * Serializable record of one Animal entry from storage, filled by AnimalDataParser. Price is an
 * int-keyed map, and Devel comes from GetDevelFromJson.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class AnimalData : UnitDataObj
    {
        public int Base;
        public int BType;
        public int Count;
        public int Duration;
        public int Level;
        public int Market;
        public string PreView;
        public DictInt_Int Price;
        public int Skip;
        public int SpeedUp;
        public string Treasure;
        public string View;
        public int Visible;
        public DevelData Devel;
    }
}
