/*
 * Loads the minigame data: the config comes from the root's "minigames" section, and the
 * materials, bonuses and birds come from "storage", each through its own parser. ParseData nulls
 * all four fields first, so if a parser throws, every field not yet assigned stays null instead of
 * keeping earlier data. A parser may also return null when its input fails validation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDataModel
{
    public class DuckShooterDataModel : BaseModel
    {
        public DuckShooterData duckShooterData;
        public List<DuckShooterMaterial> duckShooterMaterialData;
        public List<DuckShooterBonus> duckShooterBonusData;
        public List<DuckShooterBirds> duckShooterBirdsData;

        public int GetDuckShooterMaterialID(int sid)
        {
            // Returns the material's position in the list, not its Sid.
            for (int ind = 0; ind < duckShooterMaterialData.Count; ind++)
            {
                if (duckShooterMaterialData[ind].Sid == sid)
                    return ind;
            }

            // A miss returns 0, the same value as a match at the first index.
            return 0;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            duckShooterData = null;
            duckShooterMaterialData = null;
            duckShooterBonusData = null;
            duckShooterBirdsData = null;

            DuckShooterDataParser dataParser = new DuckShooterDataParser(jsonData["minigames"]);
            DuckShooterMaterialDataParser duckShooterMaterialParser = new DuckShooterMaterialDataParser(jsonData["storage"]);
            DuckShooterBonusDataParser duckShooterBonusParser = new DuckShooterBonusDataParser(jsonData["storage"]);
            DuckShooterBirdsDataParser duckShooterBirdsParser = new DuckShooterBirdsDataParser(jsonData["storage"]);

            duckShooterData = dataParser.GetDuckShooterData();
            duckShooterMaterialData = duckShooterMaterialParser.GetDuckShooterMaterialData();
            duckShooterBonusData = duckShooterBonusParser.GetDuckShooterBonusData();
            duckShooterBirdsData = duckShooterBirdsParser.GetDuckShooterBirdsData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            Debug.LogError("id " + duckShooterData.Id);
        }
    }
}
