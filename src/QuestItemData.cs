/*
 * Holds a quest's finish value and a map from mission keys to counts, plus a level.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class QuestItemData
    {
        public int finish;

        public Dictionary<int, int> missionAndCount;
        public int level;

        public QuestItemData(int finish, Dictionary<int, int> missionAndCount)
        {
            this.finish = finish;
            this.missionAndCount = missionAndCount;
        }
        /// <summary>
        /// The two-argument constructor leaves level at its default of 0; this one sets it as well.
        /// </summary>
        public QuestItemData(int finish, Dictionary<int, int> missionAndCount, int level)
        {
            this.finish = finish;
            this.missionAndCount = missionAndCount;
            this.level = level;
        }
    }
