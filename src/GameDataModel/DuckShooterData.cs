/*
 * Serializable records for the minigame config. DuckShooterData is the top-level record filled by
 * DuckShooterDataParser and holds lists of help pages, boosters, score rewards and levels. Each
 * level holds its own reward list and shootable-object list of SID and count pairs.
 * DuckShooterMaterial and DuckShooterBonus are filled from storage by their own parsers.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class DuckShooterData
    {
        public int Id;
        public string Title;
        public string Description;
        public string Type;
        public List<int> Worlds;
        public int Level;
        public string Icon;
        public List<DuckShooterHelp> DuckShooterHelp;
        public int StartLifes;
        public int PlayingMaterialSid;
        public int LifeSid;
        public List<DuckShooterBoosters> DuckShooterBoosters;
        public List<DuckShooterRewards> DuckShooterRewards;
        public List<DuckShooterLevels> DuckShooterLevel;
        /// <summary>
        /// DuckShooterDataParser does not set these, so they keep their defaults after parsing.
        /// </summary>
        public int startTime;
        public int endTime;
    }

    [Serializable]
    public class DuckShooterHelp
    {
        public int HelpId;
        public string Sprite;
        public string Description;
    }

    [Serializable]
    public class DuckShooterLevels
    {
        public int LevelId;
        public int Time;
        public int PointsCount;
        public List<DuckShooterLevelsReward> Reward;
        /// <summary>
        /// Kept as the raw "lSpeed" string; the parser does no conversion.
        /// </summary>
        public string Speed;
        public List<DuckShooterLevelsShootableObjects> ShootableObjects;
        /// <summary>
        /// Filled from the level's "goodMaterials" value.
        /// </summary>
        public int StoneCount;
    }

    [Serializable]
    public class DuckShooterRewards
    {
        public int RewardId;
        public string Treasure;
        public int Score;
        public string Sprite;
    }

    [Serializable]
    public class DuckShooterLevelsReward
    {
        public int Sid;
        public int Count;
    }

    [Serializable]
    public class DuckShooterLevelsShootableObjects
    {
        public int Sid;
        public int Count;
    }

    [Serializable]
    public class DuckShooterBoosters
    {
        public int Sid;
    }

    [Serializable]
    public class DuckShooterMaterial
    {
        public int Sid;
        public int ScoreCount;
        public string Title;
    }

    [Serializable]
    public class DuckShooterBonus
    {
        public int Sid;
        /// <summary>
        /// Parsed with the invariant culture from the "time" string.
        /// </summary>
        public float Time;
        public string Sprite;
        public int Effect;
        public string Title;
    }

    [Serializable]
    public class DuckShooterBirds
    {
        public int Sid;
        public int ScoreCount;
        public float Speed;
    }
}
