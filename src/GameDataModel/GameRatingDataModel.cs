using LitJson;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// Data for a single rating event; each comment gives the server field name it is read from.
    /// </summary>
    [System.Serializable]
    public class GameRatingData
    {
        // Название с сервера - rating
        public int Id;
        // Название с сервера - title
        public string Title;
        // Название с сервера - description
        public string Description;
        // Название с сервера - level
        public int Level;
        // Название с сервера - worlds
        public DictInt_Int Worlds;
        // Название с сервера - icon
        public string Icon;
        // Название с сервера - scoreMaterial
        public int RatingMaterialSid;
        // Название с сервера - balanceCriteria.material
        public int BalanceMaterialSid;
        // Начало - androidTime.begin
        public int StartTime;
        // Конец рейтинга - androidTime.end
        public int EndTime;
        // Rewards - reward
        public System.Collections.Generic.List<GameRatingRewardData> Rewards;
        // ExchangeMaterials - exchangeMaterials
        public System.Collections.Generic.List<GameRatingExchangeMaterialData> ExchangeMaterials;
    }

    [System.Serializable]
    public class GameRatingExchangeMaterialData
    {
        /// <summary>
        /// Position of the pair in the exchangeMaterials lists.
        /// </summary>
        public int Id;
        // from - from
        public int FromSid;
        // count - from -> count
        public int FromCount;
        // to - to
        public int ToSid;
        // count - to -> count
        public int ToCount;
    }

    [System.Serializable]
    public class GameRatingRewardData
    {
        // Инкремент
        public int Id;
        /// <summary>
        /// One list per reward slot, each ordered by level starting at 1.
        /// </summary>
        public System.Collections.Generic.List<GameRatingRewardByLevelData> RewardByLevel;
    }

    [System.Serializable]
    public class GameRatingRewardByLevelData
    {
        // Инкремент
        public int Level;
        // Орем - icon
        public string Icon;
        // Орем - treasure
        public string Treasure;
    }

    public class GameRatingDataModel : BaseModel
    {
        [SerializeField]
        public GameRatingData gameRatingData;

        /// <summary>
        /// Reads the "rating" node; gameRatingData stays null if the parser rejects it.
        /// </summary>
        protected override void ParseData(JsonData jsonData)
        {
            gameRatingData = null;
            GameRatingDataParser parser = new GameRatingDataParser(jsonData["rating"]);
            gameRatingData = parser.GetGameRatingData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {

            // Throws if parsing has not run or returned null.
            Debug.LogError($"id {gameRatingData.Id}");
        }
    }
}
