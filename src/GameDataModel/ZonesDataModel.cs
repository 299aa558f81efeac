/*
 * ScriptableObject that holds zones by ID in a public serialized field. Unlike the BaseModel
 * classes it has no ParseData step, and UpdateObject does nothing.
 */
using UnityEngine;

namespace GameDataModel
{
    public class ZonesDataModel : ScriptableObject, IUpdatebleScriptableObject
    {
        public ZonesDataCollection _zonesData;

        public int GetCount()
        {
            return _zonesData.Count;
        }

        /// <summary>
        /// Key test only; it reads no zone data.
        /// </summary>
        public bool Contains(int zoneID)
        {
            if (_zonesData.ContainsKey(zoneID))
            {
                return true;
            }

            return false;
        }
        public ZonesData GetZone(int ID)
        {
            if (_zonesData == null)
            {
                Debug.LogError("Error");
            }

            return _zonesData[ID];
        }
        public void UpdateObject()
        {
        }
    }
    
}
