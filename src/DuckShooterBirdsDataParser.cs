using System.Collections.Generic;
using System.Globalization;
using GameDataModel;
using LitJson;

/// <summary>
/// Builds the bird list from storage, keeping only entries whose type is "MinigameBirds".
/// </summary>
public class DuckShooterBirdsDataParser
{
    private JsonData duckShooterJsonData;
    
    public DuckShooterBirdsDataParser(JsonData jsonData)
    {
        duckShooterJsonData = jsonData;
    }
    
    public List<DuckShooterBirds> GetDuckShooterBirdsData()
    {
        DuckShooterJsonParserHelper helper = new DuckShooterJsonParserHelper(duckShooterJsonData);
        
        // A whole section that fails validation gives null rather than an empty list.
        if (!helper.isDataValid(duckShooterJsonData))
            return null;

        List<DuckShooterBirds> duckShooterBirds = new List<DuckShooterBirds>();

        foreach (var socialPlatformname in duckShooterJsonData.Keys)
        {
            
            var data = duckShooterJsonData[socialPlatformname];
            helper = new DuckShooterJsonParserHelper(data);
            // Both "type" and "enabled" are read directly, so every storage entry must carry both
            // keys.
            bool isItBirds = data["type"].ToString() == "MinigameBirds";

            // Only the exact string "0" counts as disabled. Any other value keeps the entry.
            if (data["enabled"].ToString()== "0" || !isItBirds)
                continue;
            
            DuckShooterBirds duckShooterBird = new DuckShooterBirds();

            // Storage keys must be numeric, or int.Parse throws and the whole parse stops.
            duckShooterBird.Sid = int.Parse(socialPlatformname);
            duckShooterBird.ScoreCount = helper.GetIntFromJson("pointsPrice");
            // The data is read with the invariant culture, e.g. "1.5" reads as 1.5 on any device.
            duckShooterBird.Speed = float.Parse(helper.GetStringFromJson("fallingSpeed"), CultureInfo.InvariantCulture);
            
            duckShooterBirds.Add(duckShooterBird);
        }

        return duckShooterBirds;
    }
}
