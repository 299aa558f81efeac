/*
 * Serializable walk-golden entry filled field by field by WalkGoldenDataParser. SpeedUp comes from
 * the speedup field, and Visible is kept as an integer.
 */
using GameDataModel;
using LitJson;
using System;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class WalkGoldenData : UnitDataObj
    {
        public int Base;
        public int Capacity;
        public int Experience;
        public int Level;
        public string Preview;
        public DictInt_Int Price;
        public string Shake;
        public int Skip;
        public int Time;
        public string Treasure;
        public string View;
        public int Visible;
        public int SpeedUp;

      }
}
