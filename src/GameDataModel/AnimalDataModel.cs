/*
 * Holds the animal collection parsed from the "storage" node and answers count, membership and
 * lookup by ID.
 */
using GameDataModel;
using UnityEngine;

namespace GameDataModel
{
    public class AnimalDataModel : BaseModel
    {
        public AnimalDataCollection _animalData;

        public int GetCount()
        {
            return _animalData.Count;
        }

        public bool Contains(int ID)
        {
            if (_animalData.ContainsKey(ID))
                return true;
            return false;
        }
        public AnimalData GetAnimal(int ID)
        {
            // A null collection is only logged; the indexer below then throws, as it also does for
            // an ID that is not present.
            if (_animalData == null)
                Debug.LogError("Error");

            return _animalData[ID];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // Clearing the field first leaves it null if parsing throws, and it also ends up null
            // when the parser rejects the root.
            _animalData = null;
            var animalParser = new AnimalDataParser(jsonData["storage"]);
            _animalData = animalParser.GetAnimalsData();
        }

        /// <summary>
        /// Editor context-menu action that prints each animal's key and Market value as warnings.
        /// </summary>
        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (var item in _animalData)
            {
                Debug.LogWarning(item.Key + " " + item.Value.Market);
            }
        }
    }
}
