/*
 * Collects the minigame bonus items from the storage JSON. Each top-level key is an item SID, and
 * only entries whose "type" is "MinigameBonus" and whose "enabled" is not "0" become
 * DuckShooterBonus records. Returns null if the helper rejects the root, otherwise a list that may
 * be empty.
 */
using System.Collections.Generic;
using System.Globalization;
using GameDataModel;
using LitJson;

public class DuckShooterBonusDataParser
{
    private JsonData duckShooterJsonData;
    
    public DuckShooterBonusDataParser(JsonData jsonData)
    {
        duckShooterJsonData = jsonData;
    }
    
    public List<DuckShooterBonus> GetDuckShooterBonusData()
    {
        DuckShooterJsonParserHelper helper = new DuckShooterJsonParserHelper(duckShooterJsonData);
        
        if (!helper.isDataValid(duckShooterJsonData))
            return null;

        List<DuckShooterBonus> duckShooterBonus = new List<DuckShooterBonus>();

        foreach (var socialPlatformname in duckShooterJsonData.Keys)
        {
            
            var data = duckShooterJsonData[socialPlatformname];
            helper = new DuckShooterJsonParserHelper(data);
            bool isItBonus = data["type"].ToString() == "MinigameBonus";

            // Any enabled value other than "0" passes, which is looser than the "1" check used by
            // the plant and prestige parsers.
            if (data["enabled"].ToString()== "0" || !isItBonus)
                continue;
            
            DuckShooterBonus duckShooterBonu = new DuckShooterBonus();

            // The key must be an integer string, since int.Parse throws otherwise.
            duckShooterBonu.Sid = int.Parse(socialPlatformname);
            // The string goes through float.Parse with the invariant culture, e.g. "2.5" reads as 2.5
            // whatever the device culture.
            duckShooterBonu.Time = float.Parse(helper.GetStringFromJson("time"), CultureInfo.InvariantCulture);
            duckShooterBonu.Sprite = helper.GetStringFromJson("preview");
            duckShooterBonu.Effect = helper.GetIntFromJson("effect");
            duckShooterBonu.Title = helper.GetStringFromJson("title");
            
            duckShooterBonus.Add(duckShooterBonu);
        }

        return duckShooterBonus;
    }
}
