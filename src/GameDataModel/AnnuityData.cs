/*
 * Serializable record of one annuity offer as built by AnnuityDataParser. It adds helpers for
 * reading its bonuses and for checking whether the offer is active.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class AnnuityData
    {
        public int id;
        public AnnuityPos position;
        public string title;
        public string description;
        public float price;

        public DictInt_Int bonus;
        public DictInt_Int dailyBonus;

        public int profit;
        public int days;

        public bool discountActive;
        public int discount;
        public AnnuityDiscountType discountType;

        /// <summary>
        /// Both bonus getters read key 3 of their map and throw KeyNotFoundException when that key
        /// is absent.
        /// </summary>
        public int GetBonus()
        {
            return bonus[3];
        }
        public int GetDailyBonus()
        {
            return dailyBonus[3];
        }
        /// <summary>
        /// An offer counts as active when AnnuityManager's activeActions contains this id.
        /// </summary>
        public bool IsAcitve
        {
            get
            {
                return AnnuityManager.instance.activeActions.ContainsKey(id);
            }
        }
    }
}
