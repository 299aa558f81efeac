/*
 * Builds the list of spawner configurations from the "spawner" JSON section, one per entry in key
 * order, disabled entries included. Scalar settings come through a helper bound to the entry. The
 * world list, sid list, optional quest list and spawner type are read straight from the entry's
 * JSON.
 */
using GameDataModel;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

public class SpawnerDataParser
{
    private JsonData spawnerJsonData;

    public SpawnerDataParser (JsonData jsonData)
    {
        this.spawnerJsonData = jsonData;
    }

    public List<ConcreteSpawnerData> GetSpawner ()
    {
        var spawnerData = new List<ConcreteSpawnerData> ();
        SpawnerJsonParserHelper spawnerJsonHelper = new SpawnerJsonParserHelper (this.spawnerJsonData);   
        // An invalid section gives null, which the model stores as its spawner list.
        if (!spawnerJsonHelper.isDataValid (this.spawnerJsonData)) {
            return null;
        }

        foreach (string currentKey in spawnerJsonData.Keys) {
            JsonData currentData = spawnerJsonData [currentKey];
            spawnerJsonHelper = new SpawnerJsonParserHelper (currentData);
            var newSpawner = new ConcreteSpawnerData ();

            // Compares the parsed integer's text with "1", so only a value of exactly 1 sets the
            // flag.
            newSpawner.isCanSpawnEquals = spawnerJsonHelper.GetIntFromJson ("canCompare").ToString () == "1" ? true : false;
            newSpawner.maxCountToSpawn = spawnerJsonHelper.GetIntFromJson ("maxCount");
            newSpawner.startLevel = spawnerJsonHelper.GetIntFromJson ("sLvl");
            // Any positive value counts as enabled; for example, 2 gives true.
            newSpawner.enabled = spawnerJsonHelper.GetIntFromJson ("enabled") > 0;
            newSpawner.id = int.Parse (currentKey);


            // If either date read throws, both dates become 0, so a readable "bdate" is discarded
            // when "edate" fails.
            try {
                newSpawner.startSpawnTime = spawnerJsonHelper.GetIntFromJson("bdate");
                newSpawner.endSpawnTime = spawnerJsonHelper.GetIntFromJson("edate");
            } catch
            {
                newSpawner.startSpawnTime = 0;
                newSpawner.endSpawnTime = 0;
            }

            // When "serialSpawn" is absent, isConsistentSpawner stays false.
            if (currentData.Keys.Contains ("serialSpawn")) {
                newSpawner.isConsistentSpawner = spawnerJsonHelper.GetIntFromJson ("serialSpawn").ToString () == "1";
            }

            newSpawner.worldsToSpawn = new List<string> ();
            for (int counter = 0; counter < currentData["worldList"].Count; counter++) {
                newSpawner.worldsToSpawn.Add (currentData ["worldList"] [counter].ToString ());
            }

            newSpawner.sidsToSpawn = new List<int> ();
            // Each sid entry must hold integer text, otherwise int.Parse throws and ends the
            // parse.
            for (int counter = 0; counter < currentData["sidList"].Count; counter++) {
                newSpawner.sidsToSpawn.Add (int.Parse (currentData ["sidList"] [counter].ToString ()));
            }

            if (currentData.Keys.Contains ("disappearAfter")) {
                newSpawner.validQuestsID = new List<int> ();
                for (int counter = 0; counter < currentData["disappearAfter"].Count; counter++) {
                    newSpawner.validQuestsID.Add (int.Parse (currentData ["disappearAfter"] [counter].ToString ()));
                }
            }

            // The integer is cast without a range check, so a number that matches no named
            // SpawnerType member is still stored.
            newSpawner.spawnerType = (SpawnerType)int.Parse (currentData ["spawnerType"].ToString ());

            spawnerData.Add (newSpawner);
        }
        return spawnerData;
    }
}

public class SpawnerJsonParserHelper : JsonParserHelper
{
    public SpawnerJsonParserHelper (JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
