/*
 * Collects the minigame materials from the storage JSON, keeping entries whose "type" is
 * "MinigameMaterial" and whose "enabled" is not "0". Each kept entry becomes a
 * DuckShooterMaterial, with its integer key as Sid and "pointsPrice" as ScoreCount. Returns null
 * if the helper rejects the root, otherwise a list that may be empty.
 */
using System.Collections.Generic;
using GameDataModel;
using LitJson;

public class DuckShooterMaterialDataParser
{
    private JsonData duckShooterJsonData;

    public DuckShooterMaterialDataParser(JsonData jsonData)
    {
        duckShooterJsonData = jsonData;
    }

    public List<DuckShooterMaterial> GetDuckShooterMaterialData()
    {
        DuckShooterJsonParserHelper helper = new DuckShooterJsonParserHelper(duckShooterJsonData);

        if (!helper.isDataValid(duckShooterJsonData))
            return null;

        List<DuckShooterMaterial> duckShooterMaterials = new List<DuckShooterMaterial>();

        foreach (var socialPlatformname in duckShooterJsonData.Keys)
        {
            var data = duckShooterJsonData[socialPlatformname];
            helper = new DuckShooterJsonParserHelper(data);

            DuckShooterMaterial duckShooterMaterial = new DuckShooterMaterial();
            bool isItMaterial = data["type"].ToString() == "MinigameMaterial";

            if (data["enabled"].ToString()== "0" || !isItMaterial)
                continue;
            
            // int.Parse throws on a non-integer key, and the exception ends the whole parse.
            duckShooterMaterial.Sid = int.Parse(socialPlatformname);
            duckShooterMaterial.ScoreCount = helper.GetIntFromJson("pointsPrice");
            duckShooterMaterial.Title = helper.GetStringFromJson("title");

            duckShooterMaterials.Add(duckShooterMaterial);
        }

        return duckShooterMaterials;
    }
}
