/*
 * Turns the rating section of the JSON into one GameRatingData. Plain fields come through
 * GameRatingJsonParserHelper, while nested times and the balance material are read straight from
 * LitJson. Worlds, the reward levels of each track and the exchange pairs are then built by index.
 * Every key of the section writes into the same object, so with several ratings the result holds
 * the values from the last key enumerated.
 */
using GameDataModel;
using LitJson;
using System.Linq;
using UnityEngine;

public class GameRatingDataParser
{
    private JsonData gameRatingJsonData;

    public GameRatingDataParser(JsonData jsonData)
    {
        gameRatingJsonData = jsonData;
    }

    public GameRatingData GetGameRatingData()
    {
        GameRatingData tGameRatingData = new GameRatingData();

        GameRatingJsonParserHelper parser = new GameRatingJsonParserHelper(gameRatingJsonData);
        // An invalid root gives null, not an empty object.
        if (!parser.isDataValid(gameRatingJsonData))
            return null;

        foreach (string key in gameRatingJsonData.Keys)
        {
            JsonData itemData = gameRatingJsonData[key];
            parser = new GameRatingJsonParserHelper(itemData);

            // The Id comes from the key, which must parse as an int.
            tGameRatingData.Id = int.Parse(key);
            tGameRatingData.Title = parser.GetStringFromJson("title");
            tGameRatingData.Description = parser.GetStringFromJson("description");
            tGameRatingData.Level = parser.GetIntFromJson("level");
            tGameRatingData.Icon = parser.GetStringFromJson("icon");
            tGameRatingData.RatingMaterialSid = parser.GetIntFromJson("scoreMaterial");
            // These nested values are read directly with int.Parse, outside any try, so
            // non-numeric text here ends the whole parse with an exception.
            tGameRatingData.BalanceMaterialSid = int.Parse(itemData["balanceCriteria"]["material"].ToString());
            tGameRatingData.StartTime = int.Parse(itemData["androidTime"]["begin"].ToString());
            tGameRatingData.EndTime = int.Parse(itemData["androidTime"]["end"].ToString());
            tGameRatingData.Worlds = new DictInt_Int();
            for (int i = 0; i < itemData["worlds"].Count; i++)
            {
                // Worlds is keyed by array position: worlds [3, 5] gives {0: 3, 1: 5}.
                tGameRatingData.Worlds.Add(i, int.Parse(itemData["worlds"][i].ToString()));
            }
            tGameRatingData.Rewards = new System.Collections.Generic.List<GameRatingRewardData>();
            for (int i = 0; i < itemData["reward"].Count; i++)
            {
                JsonData rewardData = itemData["reward"][i];
                parser = new GameRatingJsonParserHelper(rewardData);
                GameRatingRewardData rewardListItem = new GameRatingRewardData();
                // The Id of a reward track is its position in the reward array.
                rewardListItem.Id = i;
                rewardListItem.RewardByLevel = new System.Collections.Generic.List<GameRatingRewardByLevelData>();
                for (int j = 0; j < itemData["reward"][i].Count; j++) {
                    GameRatingRewardByLevelData tempLevel = new GameRatingRewardByLevelData();
                    // Levels are one-based: the first element of reward[i] becomes level 1, the
                    // second level 2.
                    tempLevel.Level = j + 1;
                    tempLevel.Treasure = rewardData[j]["treasure"].ToString();
                    tempLevel.Icon = rewardData[j]["icon"].ToString();
                    rewardListItem.RewardByLevel.Add(tempLevel);
                }
                tGameRatingData.Rewards.Add(rewardListItem);
            }
            tGameRatingData.ExchangeMaterials = new System.Collections.Generic.List<GameRatingExchangeMaterialData>();
            // Errors in the exchange pairs are caught and logged. Pairs added before the failing
            // one stay in the list, and the rest are dropped.
            try
            {
                // The loop count comes from "from", so "to" needs at least as many elements; a
                // shorter "to" throws inside the try.
                for (int i = 0; i < itemData["exchangeMaterials"]["from"].Count; i++)
                {
                    JsonData exchangeMaterialsData = itemData["exchangeMaterials"];
                    parser = new GameRatingJsonParserHelper(exchangeMaterialsData);
                    GameRatingExchangeMaterialData exchangeMaterialsListItem = new GameRatingExchangeMaterialData();
                    exchangeMaterialsListItem.Id = i;
                    // Each from/to element is an object with one entry: {"27": 5} gives sid 27
                    // from its first key and count 5 from index 0.
                    exchangeMaterialsListItem.FromSid = int.Parse(exchangeMaterialsData["from"][i].Keys.FirstOrDefault().ToString());
                    exchangeMaterialsListItem.FromCount = int.Parse(exchangeMaterialsData["from"][i][0].ToString());
                    exchangeMaterialsListItem.ToSid = int.Parse(exchangeMaterialsData["to"][i].Keys.FirstOrDefault().ToString());
                    exchangeMaterialsListItem.ToCount = int.Parse(exchangeMaterialsData["to"][i][0].ToString());
                    tGameRatingData.ExchangeMaterials.Add(exchangeMaterialsListItem);
                }
            }
            catch
            {
                Debug.Log("Some exchangeMaterials has wrong value");
            }
        }
        return tGameRatingData;
    }
}
