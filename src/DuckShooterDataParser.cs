/*
 * Builds one DuckShooterData from the "minigames" JSON, whose top-level keys are integer minigame
 * IDs. Every enabled entry overwrites all fields and creates fresh lists, so if several entries
 * are enabled the last one read wins; with none enabled the object comes back with default fields
 * and null lists. Scalar fields go through the helper rebound to the entry, while levels,
 * boosters, rewards and help are read straight from the JsonData. Returns null only when the
 * helper rejects the root.
 */
using GameDataModel;
using LitJson;

public class DuckShooterDataParser
{
    private JsonData duckShooterJsonData;


    public DuckShooterDataParser(JsonData jsonData)
    {
        duckShooterJsonData = jsonData;
    }

    public DuckShooterData GetDuckShooterData()
    {
        // Created before the loop so that a root with no enabled entry still yields a non-null
        // object.
        DuckShooterData duckShooterData = new DuckShooterData();

        DuckShooterJsonParserHelper helper = new DuckShooterJsonParserHelper(duckShooterJsonData);

        if (!helper.isDataValid(duckShooterJsonData))
            return null;

        foreach (var socialPlatformname in duckShooterJsonData.Keys)
        {
            var data = duckShooterJsonData[socialPlatformname];
            helper = new DuckShooterJsonParserHelper(data);
            // Compares the text to "True", not to "1" as the storage parsers do.
            bool isActive = data["enabled"].ToString() == "True" ? true : false;

            if (!isActive)
                continue;
            
            duckShooterData.Id = int.Parse(socialPlatformname);
            duckShooterData.Title = helper.GetStringFromJson("title");
            duckShooterData.Description = helper.GetStringFromJson("description");
            duckShooterData.Type = helper.GetStringFromJson("type");
            duckShooterData.StartLifes = helper.GetIntFromJson("startLifes");
            // Only the first SID of lifePrice.m is kept; the counts in lifePrice.c are not read.
            duckShooterData.PlayingMaterialSid = int.Parse(data["lifePrice"]["m"][0].ToString());
            duckShooterData.LifeSid = int.Parse(data["sLife"][0].ToString());
            duckShooterData.Worlds = new System.Collections.Generic.List<int>();
            for (int i = 0; i < data["worlds"].Count; i++)
            {
                duckShooterData.Worlds.Add(int.Parse(data["worlds"][i].ToString()));
            }

            duckShooterData.Icon = helper.GetStringFromJson("icon");
            duckShooterData.Level = helper.GetIntFromJson("level");
            duckShooterData.DuckShooterLevel = new System.Collections.Generic.List<DuckShooterLevels>();
            duckShooterData.DuckShooterBoosters = new System.Collections.Generic.List<DuckShooterBoosters>();
            duckShooterData.DuckShooterRewards = new System.Collections.Generic.List<DuckShooterRewards>();
            duckShooterData.DuckShooterHelp = new System.Collections.Generic.List<DuckShooterHelp>();

            foreach (var level in data["levels"].Keys)
            {
                var levData = data["levels"][level];
                // The helper now points at the level object, so the Get calls below read level
                // fields; later blocks read data directly, so it is not rebound afterwards.
                helper = new DuckShooterJsonParserHelper(levData);

                DuckShooterLevels levContainer = new DuckShooterLevels();
                // LevelId keeps the key, not the position, and the key must be an integer string.
                levContainer.LevelId = int.Parse(level);
                levContainer.Time = helper.GetIntFromJson("time");
                levContainer.PointsCount = helper.GetIntFromJson("pointsCount");
                levContainer.Speed = helper.GetStringFromJson("lSpeed");
                levContainer.StoneCount = helper.GetIntFromJson("goodMaterials");
                levContainer.Reward = new System.Collections.Generic.List<DuckShooterLevelsReward>();
                // "m" sets the count and "c" is read at the same index, so "c" must be at least as
                // long; for example, m [5,7] with c [2,1] yields Sid 5 Count 2 and Sid 7 Count 1.
                for (int i = 0; i < data["levels"][level]["reward"]["m"].Count; i++)
                {
                    DuckShooterLevelsReward levelReward = new DuckShooterLevelsReward();
                    levelReward.Sid = int.Parse(data["levels"][level]["reward"]["m"][i].ToString());
                    levelReward.Count = int.Parse(data["levels"][level]["reward"]["c"][i].ToString());
                    levContainer.Reward.Add(levelReward);
                }

                levContainer.ShootableObjects = new System.Collections.Generic.List<DuckShooterLevelsShootableObjects>();
                // Same pairing as the rewards: material.m gives each shootable object's SID and
                // material.c gives its count.
                for (int i = 0; i < data["levels"][level]["material"]["m"].Count; i++)
                {
                    DuckShooterLevelsShootableObjects levelShootable = new DuckShooterLevelsShootableObjects();
                    levelShootable.Sid = int.Parse(data["levels"][level]["material"]["m"][i].ToString());
                    levelShootable.Count = int.Parse(data["levels"][level]["material"]["c"][i].ToString());
                    levContainer.ShootableObjects.Add(levelShootable);
                }

                duckShooterData.DuckShooterLevel.Add(levContainer);
            }

            for (int i = 0; i < data["boostList"].Count; i++)
            {
                DuckShooterBoosters boost = new DuckShooterBoosters();
                boost.Sid = int.Parse(data["boostList"][i].ToString());
                duckShooterData.DuckShooterBoosters.Add(boost);
            }

            // treasure, score and icon are parallel arrays indexed by i, and treasure sets the
            // length; RewardId is just the position.
            for (int i = 0; i < data["reward"]["treasure"].Count; i++)
            {
                DuckShooterRewards duckShooterReward = new DuckShooterRewards();
                duckShooterReward.RewardId = i;
                duckShooterReward.Treasure = data["reward"]["treasure"][i].ToString();
                duckShooterReward.Score = int.Parse(data["reward"]["score"][i].ToString());
                duckShooterReward.Sprite = data["reward"]["icon"][i].ToString();
                duckShooterData.DuckShooterRewards.Add(duckShooterReward);
            }

            // Each help element is an object with "text" and "BSView"; HelpId is its position in
            // the array.
            for (int i = 0; i < data["help"].Count; i++)
            {
                DuckShooterHelp duckShooterHelp = new DuckShooterHelp();
                duckShooterHelp.HelpId = i;
                duckShooterHelp.Description = data["help"][i]["text"].ToString();
                duckShooterHelp.Sprite = data["help"][i]["BSView"].ToString();
                duckShooterData.DuckShooterHelp.Add(duckShooterHelp);
            }
        }

        return duckShooterData;
    }
}
