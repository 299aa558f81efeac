/*
 * Serializable land travel entry. timeStart and timeEnd come from the begin and end of the entry's
 * androidTime object, and are 0 when absent.
 */
using GameDataModel;
using LitJson;
using System;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class TravelData : UnitDataObj
    {
        public int sid;
        public int Level;
        public GameDataModel.LandType LandType;
        public DictInt_Int Charge;
        public int timeStart;
        public int timeEnd;
        public string title;
        public string description;
    }
}
