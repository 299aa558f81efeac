/*
 * Serializable advertising reward entry: an ID and one Pool per reward item.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class WatchAddData
    {
        public int ID;
        public List<Pool> currentPools = new List <Pool> ();
    }
}
