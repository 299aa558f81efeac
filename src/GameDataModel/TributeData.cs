/*
 * Serializable tribute entry. TributeDataParser fills its ID, Devel, Price, CountOnMap, Time and
 * Treasure.
 */
using GameDataModel;
using LitJson;
using System;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class TributeData : UnitDataObj
    {
        public DevelData Devel;
        public int Level;
        public DictInt_Int Price;
        public int CountOnMap;
        public int Time;
        public string Treasure;
    }
}
