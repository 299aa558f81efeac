/*
 * Serializable drop settings for one material, which WatchAddDataParser fills from a reward entry.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class PoolMaterial
    {
        public int SID;
        public int MaxDropPerDayAmount;
        public int MaxOnceDrop;
        public int MinOnceDrop;
        public int PercentDropChance;

        /// <summary>
        /// Every parameter defaults to zero, so new PoolMaterial() gives an all-zero entry. The
        /// parameters share the fields' names, which is why the assignments use this.
        /// </summary>
        public PoolMaterial (int SID = 0, int MaxDropPerDayAmount = 0, int MaxOnceDrop = 0, int MinOnceDrop = 0, int PercentDropChance = 0)
        {
            this.SID = SID;
            this.MaxDropPerDayAmount = MaxDropPerDayAmount;
            this.MaxOnceDrop = MaxOnceDrop;
            this.MinOnceDrop = MinOnceDrop;
            this.PercentDropChance = PercentDropChance;
        }
    }
}
