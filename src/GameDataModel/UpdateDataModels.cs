/*
 * Stores the parsed update entries by string ID. For each of the DM, Android and iOS lists it also
 * stores the current update ID and its time. ParseData fills everything in one pass from a single
 * parser. The getters then choose a platform by name and fall back to the DM values.
 */
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class UpdateDataModels : BaseModel
    {
        [SerializeField]
        private UpdateDataCollection _updateData;
        /// <summary>
        /// Copied from the parser at parse time; GetCurrentUpdateId and GetCurrentUpdateTime read
        /// these six fields.
        /// </summary>
        public string currentUpdateDM;
        public int timeUpdateDM;
        public string currentUpdateAndroid;
        public int timeUpdateAndroid;
        public string currentUpdateIOS;
        public int timeUpdateIOS;

        public int GetCount()
        {
            return _updateData.Count;
        }
        /// <summary>
        /// Matches exact, case-sensitive names. "Android" and "iOS" select their own ID, and any
        /// other value, null included, falls back to the DM ID, so "android" returns
        /// currentUpdateDM.
        /// </summary>
        public string GetCurrentUpdateId(string social)
        {
            string update = currentUpdateDM;
            switch (social)
            {
                case "Android": update = currentUpdateAndroid; break;
                case "iOS": update = currentUpdateIOS; break;
            }
            return update;
        }
        /// <summary>
        /// Uses the same platform selection as GetCurrentUpdateId, applied to the stored times.
        /// </summary>
        public int GetCurrentUpdateTime(string social)
        {
            int update = timeUpdateDM;
            switch (social)
            {
                case "Android": update = timeUpdateAndroid; break;
                case "iOS": update = timeUpdateIOS; break;
            }
            return update;
        }
        public UpdateData GetUpdateData(string updateID)
        {
            if (_updateData == null)
            {
                Debug.LogError("Error");
            }

            return _updateData[updateID];
        }

        public bool Contains(string updateID)
        {
            if (_updateData.ContainsKey(updateID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the known id lists the Android platform.
        /// </summary>
        public bool IsUpdateEnable(string updateID)
        {
            // For parsed entries Social is never null, because GetSocial returns an empty list
            // when the social object is missing.
            if (_updateData.ContainsKey(updateID))
            {
                return _updateData[updateID].Social.Contains("Android");
            }

            return false;
        }
        protected override void ParseData(JsonData jsonData)
        {
            _updateData = null;
            // Gets the whole JSON rather than a child node, because the parser reads both the
            // updates node and the updatelist node.
            UpdateDataParser urd = new UpdateDataParser(jsonData);
            _updateData = urd.GetUpdateData();
            currentUpdateDM = urd.GetCurrentUpdateID("DM");
            currentUpdateAndroid = urd.GetCurrentUpdateID("Android");
            currentUpdateIOS = urd.GetCurrentUpdateID("iOS");
            timeUpdateDM = urd.GetCurrentUpdateTime("DM");
            timeUpdateAndroid = urd.GetCurrentUpdateTime("Android");
            timeUpdateIOS = urd.GetCurrentUpdateTime("iOS");
        }

        /// <summary>
        /// Editor action that prints the title and preview of one fixed entry, plus the count.
        /// </summary>
        [ContextMenu("Test")]
        public void TestData()
        {
            UpdateData qd = _updateData["u587cb5d3b5673"];
            Debug.LogError(qd.Title);
            Debug.LogError(qd.Preview);
            Debug.LogError("count " + GetCount());
        }

    }
}
