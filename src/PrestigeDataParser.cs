/*
 * Builds a map from item SID to prestige out of the storage JSON. It keeps only entries whose
 * "enabled" is "1", whose type is Singledecor, Golden or Decor, and whose prestige is above zero.
 */
using System;
using System.Linq;
using GameDataModel;
using LitJson;
using UnityEngine;

public class PrestigeDataParser
  {
		private JsonData jsonData;
		
    public PrestigeDataParser (JsonData jsonData)
    {
			this.jsonData = jsonData;
    }

    public DictInt_Int GetList()
    {
      string[] allowedTypes = { "Singledecor", "Golden", "Decor" };

			DictInt_Int prestiges = new DictInt_Int();

			PrestigeParserHelper helper = new PrestigeParserHelper(jsonData);

			if (!helper.isDataValid(jsonData))
			return null;

			foreach (var idstr in jsonData.Keys)
			{
				var jdata = jsonData[idstr];
				helper = new PrestigeParserHelper(jdata);
				bool enabled = jdata["enabled"].ToString() == "1";

				if (!enabled || !allowedTypes.Contains(jdata["type"].ToString()))
					continue;

				int prestige = helper.GetIntFromJson("prestige");
				int id = int.Parse(idstr);
				// Zero or negative values are left out, so an item of an allowed type with
				// prestige 0 gets no entry.
				if (prestige > 0) {
					prestiges[id] = prestige;
				}
			}

			return prestiges;
    }
}
