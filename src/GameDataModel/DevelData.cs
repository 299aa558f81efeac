using System;
using System.Collections.Generic;

namespace GameDataModel
{
    /// <summary>
    /// Construction and upgrade steps of a unit from its "devel" block; Obj, Req and Rew hold one
    /// entry per step in order, Craft is keyed by step number.
    /// </summary>
    [Serializable]
    public class DevelData
    {
        public List<DictInt_Int> Obj = new List<DictInt_Int>();
        public List<Require> Req = new List<Require>();
        public List<DictInt_Int> Rew = new List<DictInt_Int>();
        public DictInt_DictIntInt Craft = new DictInt_DictIntInt();
    }

    /// <summary>
    /// Requirement of one step, mapped from its JSON by name: t is the time in seconds, c the
    /// capacity, tr the treasure.
    /// </summary>
    [Serializable]
    public class Require
    {
        public int t;
        public int c;
        public string tr;
    }
}
