/*
 * Serializable zoner entry filled by ZonerDataParser. ZoneSid comes from the zone field, and Devel
 * comes from the helper's devel lookup.
 */
using GameDataModel;
using LitJson;
using System;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class ZonerData : UnitDataObj
    {
        public int Base;
        public string Shake;
        public int Skip;
        public int Time;
        public string Treasure;
        public string View;
        public int Visible;
        public int ZoneSid;
        public DevelData Devel;
    }
}
