/*
 * Keeps invader definitions in a dictionary keyed by integer ID, filled by ParseData through
 * InvaderDataParser from the JSON "storage" node, and offers count, lookup and membership checks
 * over it.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

namespace GameDataModel
{

    [System.Serializable]
    public class InvaderData : UnitDataObj
    {
        public int Id;
        public DevelData Devel;
        public int Level;
        public int CountOnMap;
        public int Time;
        public List<string> treasures;
        public int Market;
        public int Duration;
    };
}


/// <summary>
/// Declared outside the namespace, so code refers to this collection type without the GameDataModel
/// prefix.
/// </summary>
[System.Serializable]
public class InvaderDataCollection : SerializableDictionary<int, GameDataModel.InvaderData>
{ }


namespace GameDataModel
{
    public class InvaderDataModel : BaseModel
    {
        public InvaderDataCollection invaderData;
        public int GetCount()
        {
            return invaderData.Count;
        }
        public bool Contains(int ID)
        {
            if (invaderData.ContainsKey(ID))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Looks the ID up directly in the dictionary; the null check only logs before that lookup.
        /// </summary>
        public InvaderData GetInvader(int ID)
        {
            if (invaderData == null)
                Debug.LogError("Error");
            return invaderData[ID];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // Cleared first so that an exception inside the parser leaves the field null instead
            // of holding the old data; the parser itself returns null when the storage node fails
            // its validity check.
            invaderData = null;
            InvaderDataParser parser = new InvaderDataParser(jsonData["storage"]);
            invaderData = parser.GetInvaderData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (KeyValuePair<int, InvaderData> i in invaderData)
            {
                Debug.LogWarning(i.Key + " " + i.Value.Market);
            }
        }
    }
}
