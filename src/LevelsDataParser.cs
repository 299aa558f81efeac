/*
 * Builds a LevelsDataCollection from the levels JSON object, one record per key with no filtering;
 * the key becomes both the level number and the dictionary key, and energy is stored as
 * EnergyLimit.
 */
using GameDataModel;
using UnityEngine;

public class LevelsDataParser
{
    private LitJson.JsonData levelsJsonData;

    public LevelsDataParser(LitJson.JsonData jsonData)
    {
        levelsJsonData = jsonData;
    }

    public LevelsDataCollection GetLevelsData()
    {
        LevelsDataCollection levelsDataCollection = new LevelsDataCollection();
        LevelsParserHelper helper = new LevelsParserHelper(levelsJsonData);

        // Invalid input returns null, not an empty collection.
        if (!helper.isDataValid(levelsJsonData))
        {
            return null;
        }

        foreach (string key in levelsJsonData.Keys)
        {
            LitJson.JsonData value = levelsJsonData[key];
            // Rebinds the helper so field lookups read this level's node, not the root.
            helper = new LevelsParserHelper(value);

            LevelsData levelData = new LevelsData()
            {
                Level = int.Parse(key),
                Experience = helper.GetIntFromJson("experience"),
                Bonus = helper.GetDictIntFromJson("bonus"),
                EnergyLimit = helper.GetIntFromJson("energy"),
                Jam = helper.GetIntFromJson("jam")
            };

            levelsDataCollection.Add(int.Parse(key), levelData);
        }

        return levelsDataCollection;
    }
}
