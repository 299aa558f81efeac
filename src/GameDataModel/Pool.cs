/*
 * Serializable group of PoolMaterial entries; WatchAddDataParser builds one for each reward item.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class Pool
    {
        public List <PoolMaterial> poolMaterials = new List<PoolMaterial> ();
    }
}
