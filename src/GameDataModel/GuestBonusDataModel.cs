/*
 * Keeps the guest bonus list parsed from the storage section, which the parser returns already
 * sorted by Order. Lookups by order or by sid scan the whole list each time.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace GameDataModel
{
    [System.Serializable]
    public class GuestBonusData
    {
        public int Sid;
        public int Order;
        public DictInt_Int Outs;
        public int ActionsCount;
    }

    public class GuestBonusDataModel : BaseModel
    {
        /// <summary>
        /// Stays null until ParseData runs, and is null when the parser rejects its input.
        /// GetAllBonuses returns this same list instance, so any change a caller makes to it shows
        /// here.
        /// </summary>
        public List<GuestBonusData> _guestBonusData;

        public int GetCount()
        {
            return _guestBonusData.Count;
        }

        public List<GuestBonusData> GetAllBonuses()
        {
            return _guestBonusData;
        }

        public GuestBonusData GetGBbyOrder(int order)
        {
            GuestBonusData gb = null;
            if (_guestBonusData == null)
            {
                Debug.LogError("Error");
            }
            // The loop does not stop at a match, so when several entries share an order the last
            // one in the list is returned; if none match, null is returned.
            foreach (GuestBonusData guestBonusData in _guestBonusData)
            {
                if (guestBonusData.Order == order)
                {
                    gb = guestBonusData;
                }
            }

            return gb;
        }

        public GuestBonusData GetGBbySid(int sid)
        {
            GuestBonusData gb = null;
            if (_guestBonusData == null)
            {
                Debug.LogError("Error");
            }

            // Returns the last entry whose sid matches, or null when none does.
            foreach (GuestBonusData guestBonusData in _guestBonusData)
            {
                if (guestBonusData.Sid == sid)
                {
                    gb = guestBonusData;
                }
            }

            return gb;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // It is cleared first, so a parse that throws leaves null rather than the previous
            // list.
            _guestBonusData = null;
            GuestBonusDataParser parser = new GuestBonusDataParser(jsonData["storage"]);
            _guestBonusData = parser.GetGuestBonuses();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (GuestBonusData i in _guestBonusData)
            {
                Debug.LogWarning("sid " + i.Sid);
            }
        }
    }
}
