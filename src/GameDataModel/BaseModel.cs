using LitJson;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// Base of the game-data models: each reads its part of the app data in ParseData.
    /// </summary>
    public class BaseModel : ScriptableObject
    {
        /// <summary>
        /// Hands the whole app data to the model, which keeps what its ParseData reads.
        /// </summary>
        public void UpdateData(JsonData jsonData)
        {
            ParseData(jsonData);
        }

        protected virtual void ParseData(JsonData jsonData)
        {
        }
    }
}
