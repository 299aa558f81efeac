using System;
using System.Collections.Generic;

namespace GameDataModel
{
    /// <summary>
    /// Steps of a return-reward track: Obj holds the rewards of each step, Req its wait and icon.
    /// </summary>
    [Serializable]
    public class RetentionDevelData
    {
        public List<DictInt_Int> Obj;
        public List<RetentionRequire> Req;
    }

    /// <summary>
    /// Mapped from its JSON by name: t is the time in seconds, open the icon name.
    /// </summary>
    [Serializable]
    public class RetentionRequire
    {
        public int t;
        public string open;
    }
}
