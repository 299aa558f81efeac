/*
 * Describes a spawner's configuration and a model that stores every spawner SpawnerDataParser
 * builds from the "spawner" JSON section. Disabled spawners are included, with enabled set to
 * false.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class ConcreteSpawnerData
    {
        public bool enabled;
        public int id;
        public List<int> sidsToSpawn;
        public List<string> worldsToSpawn;
        public bool isCanSpawnEquals;
        public int maxCountToSpawn;
        public int startLevel;
        /// <summary>
        /// Stays null when the source entry has no "disappearAfter" list, so readers must handle
        /// null.
        /// </summary>
        public List<int> validQuestsID;
        public bool isConsistentSpawner;
        public SpawnerType spawnerType;

        public int startSpawnTime;
        public int endSpawnTime;
    }

    [Serializable]
    public class SpawnerDataModel : BaseModel
    {
        public List<ConcreteSpawnerData> spawners;

        public SpawnerDataModel ()
        {
        }

        protected override void ParseData (LitJson.JsonData jsonData)
        {
            SpawnerDataParser spawnerParser = new SpawnerDataParser (jsonData ["spawner"]);
            this.spawners = spawnerParser.GetSpawner ();
        }
    }
}
