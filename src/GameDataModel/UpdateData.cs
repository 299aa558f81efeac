/*
 * Serializable update entry. Social holds the platform names listed as keys of the entry's social
 * object, and Quest comes from the quests field.
 */
using System;
using System.Collections.Generic;
using GameDataModel;

namespace GameDataModel
{

    [Serializable]
    public class UpdateData
    {
        public string ID;
        public string Description;
        public DictInt_Int Items;
        public int Order;
        public string Parent;
        public string Pos;
        public string Preview;
        public int Quest;
        public List<string> Social;
        public string Title;
    }
}
