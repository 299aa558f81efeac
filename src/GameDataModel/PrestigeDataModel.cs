/*
 * Maps item SIDs to their prestige value, built by PrestigeDataParser from the root's "storage"
 * section. After parsing it logs the entry count and the sum of all values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameDataModel
{
  [Serializable]
  public class PrestigeDataModel : BaseModel
  {
    [SerializeField] private DictInt_Int _list;

    public Dictionary<int, int> GetList() {
      return _list.AsDictionary;
    }


    protected override void ParseData(LitJson.JsonData jsonData)
    {
      var parser = new PrestigeDataParser(jsonData["storage"]);
      _list = parser.GetList();
      Debug.Log("\t\t\ttotal: " + _list.Count + "\n");
			Debug.Log("\t\t\tprestige sum: " + _list.Values.Aggregate((sum, val) => sum + val) + "\n");
    }

    public int PrestigeOf(int sid)
    {
      if (_list.ContainsKey(sid)) {
        return _list[sid];
      }
      // The parser dropped SIDs without a positive prestige, so they read as 0 here.
      return 0;
    }
  }
}
